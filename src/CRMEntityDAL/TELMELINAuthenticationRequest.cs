/*
 * Sign-in request body; EntityRoleId stays 0 unless a positive role id is already known.
 */
using System;

namespace CRMEntityDAL
{
    public class TELMELINAuthenticationRequest
    {
		public string UserName { get; set; }
		public string Password { get; set; }
		public Guid? SessionGuid { get; set; }
		public long EntityRoleId { get; set; }
	}

    
}
