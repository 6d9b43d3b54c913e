/*
 * Request body carrying the user name that CheckIfUserExist posts.
 */
namespace CRMEntityDTO
{
    public class CheckIfUserExistRequest
    {
		public string UserName { get; set; }
	}
}
