/*
 * Sign-up request body that CreateTELMELINUser fills from the view model, including password and
 * session GUID. SmartLinkId and ShareID travel as strings, unlike the numeric SmartLinkId in
 * GetMatchingTeamIdsRequest.
 */
using System;
using CommonDTO;

namespace CRMEntityDTO
{
    public class CreateTELMELINUserRequest
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public string Phone { get; set; }
        public long TeamID { get; set; }
        public long LoanOfficerEntityRoleID { get; set; }
        public long RealEstateAgentEntityRoleID { get; set; }
		public string Password { get; set; }
		public Guid? SessionGuid { get; internal set; }
		public long VipCodeId { get; internal set; }
		public string SmartLinkId { get; internal set; }
		public string ShareID { get; internal set; }
	}
}
