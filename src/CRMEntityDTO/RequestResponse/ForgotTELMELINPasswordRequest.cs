/*
 * Password reset request body carrying the email and session GUID.
 */
using System;

namespace CRMEntityDTO.RequestResponse
{
    public class ForgotTELMELINPasswordRequest
    {
		public string Email { get; set; }
		public Guid? SessionGuid { get; internal set; }
	}


}
