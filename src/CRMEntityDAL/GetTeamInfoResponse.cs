/*
 * Team lookup result whose three person lists SetValuesFromTeam searches for brandable entries;
 * each list may be null.
 */
using System.Collections.Generic;

using CommonDTO;

namespace CRMEntityDAL
{
    public class GetTeamInfoResponse
    {
		public int ErrorCode { get; set; }
		public string ErrorMessage { get; set; }

		public List<LoanOfficerDetailDTO> LoanOfficers { get; set; }
		public List<AffinityDTO> Affinities { get; set; }
		public List<AgentDetailDTO> Agents { get; set; }
	}


}
