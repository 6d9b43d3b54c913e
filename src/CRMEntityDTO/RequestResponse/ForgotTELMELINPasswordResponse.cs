/*
 * Password reset result; ForgotPassword succeeds only on ErrorCode 0 with EmailSent true.
 */
namespace CRMEntityDTO.RequestResponse
{
    public class ForgotTELMELINPasswordResponse
    {
		public int ErrorCode { get; internal set; }
		public string ErrorMessage { get; internal set; }
		public bool EmailSent { get; set; }
	}
}
