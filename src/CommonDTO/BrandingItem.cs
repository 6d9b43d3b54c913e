/*
 * A single string key/value pair, as held in BrandingDTO.BrandItems.
 */
namespace CommonDTO
{
    public class BrandingItem
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public BrandingItem()
        {
        }
    }
}
