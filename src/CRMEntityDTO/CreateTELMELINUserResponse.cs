using System;

namespace CRMEntityDTO
{
    /// <summary>
    /// Error codes 5 and 15 are treated specially by RegisterTELMELINUser.
    /// </summary>
    public class CreateTELMELINUserResponse
    {
        public long EntityRoleID { get; set; }
        public Guid EntityRoleGuid { get; set; }
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
    }
}
