/*
 * Request body carrying the single team id that GetTeamInfo posts.
 */
namespace CRMEntityDAL
{
    public class GetTeamInfoRequest
    {
		public long TeamID { get; set; }
	}
}
