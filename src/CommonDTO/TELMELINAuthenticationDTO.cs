using System;
using System.Collections.Generic;

namespace CommonDTO
{
    /// <summary>
    /// The signed-in user as the sign-in service returns it; EntityRoleIds holds one id per user
    /// account.
    /// </summary>
    public class TELMELINAuthenticationDTO
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public Guid EntityRoleGuid { get; set; }
        public List<long> EntityRoleIds { get; set; }

        public TELMELINAuthenticationDTO()
        {
        }
    }
}
