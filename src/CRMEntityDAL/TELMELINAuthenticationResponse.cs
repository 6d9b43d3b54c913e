/*
 * Sign-in result. ProcessAuthenticateTELMELINUserResponse uses ErrorCode plus the identity and
 * role ids in TELMELINAuthentication, while the team, people and branding fields go unread by
 * CRMEntityClient.
 */
using System.Collections.Generic;

using CommonDTO;

namespace CRMEntityDAL
{
    public class TELMELINAuthenticationResponse
    {
		public TELMELINAuthenticationDTO TELMELINAuthentication { get; set; }
		public TeamDTO Team { get; set; }
		public List<LoanOfficerDetailDTO> LoanOfficers { get; set; }
		public List<AffinityDTO> Affinities { get; set; }
		public List<AgentDetailDTO> Agents { get; set; }
		public BrandingDTO Branding { get; set; }

		public int ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
		
	}

    
}
