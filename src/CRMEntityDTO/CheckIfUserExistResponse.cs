/*
 * User lookup result; UserExist is read only when ErrorCode is not positive.
 */
using System;

namespace CRMEntityDTO
{
    public class CheckIfUserExistResponse
    {
		public Exception Exception { get; set; }
		public int ErrorCode { get; set; }

		public string ErrorMessage { get; set; }

		public bool UserExist { get; set; }
	}
}
