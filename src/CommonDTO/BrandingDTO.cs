/*
 * Pairs branding key/value items with an error code and message in one object.
 */
using System.Collections.Generic;

namespace CommonDTO
{
    public class BrandingDTO
    {
        public string BrandType { get; set; }
        public long? EntityRoleID { get; set; }
        /// <summary>
        /// Stays null until assigned, because the constructor creates no list.
        /// </summary>
        public List<BrandingItem> BrandItems { get; set; }
        public string LogoFileName { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        public BrandingDTO()
        {
        }
    }
}
