/*
 * Carries a smart link lookup result: its team, link, agents, loan officers and affinities, with
 * ErrorCode zero on success and an ErrorMessage otherwise.
 */
using CommonDTO;
using System.Collections.Generic;

namespace EvraVex
{
    public class GetSmartLinkResponse
    {
        public TeamDTO Team { get; set; }
        public SmartLinkDTO SmartLink { get; set; }
        public List<AgentDetailDTO> Agents { get; set; }
        public List<LoanOfficerDetailDTO> LoanOfficers { get; set; }
        public List<AffinityDTO> Affinities { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
