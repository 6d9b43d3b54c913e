/*
 * Matching-team lookup result; PopulateMatchingTeamIds reads only ErrorCode and TeamIds, whose
 * count picks the sign-in outcome.
 */
using System.Collections.Generic;

using CommonDTO;

namespace CRMEntityDAL
{
    public class GetMatchingTeamIdsResponse
    {
		public int ErrorCode { get; set; }
		public string ErrorMessage { get; set; }

		public List<long> TeamIds { get; set; }
		public bool MatchOnSmartLink { get; set; }
		public bool MatchOnVipCode { get; set; }

	}
}
