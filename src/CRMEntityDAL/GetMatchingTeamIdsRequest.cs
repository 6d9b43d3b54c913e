/*
 * Request body that GetMatchingTeamIds serializes to look up a user's matching teams.
 */
namespace CRMEntityDAL
{
    public class GetMatchingTeamIdsRequest
    {
		public long EntityRoleId { get; set; }
		public long SmartLinkId { get; set; }
		public string VipCodeStr { get; set; }
	}
}
