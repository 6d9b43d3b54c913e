/*
 * Result of a VIP code lookup: the team, code settings, linked agents, loan officers and
 * affinities, and an error code where zero means success.
 */
using System.Collections.Generic;
using CommonDTO;

namespace TELMELINVipCodeDTO
{
    public class GetVipCodeResponse
    {
        public TeamDTO Team { get; set; }
        public VipCodeDTO VipCode { get; set; }
        public List<AgentDetailDTO> Agents { get; set; }
        public List<LoanOfficerDetailDTO> LoanOfficers { get; set; }
        public List<AffinityDTO> Affinities { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
