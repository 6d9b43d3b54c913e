// Stand-in for the company's services: the data they keep, seeded from data.json and held in
// memory while the stand-in runs.
using System;
using System.Collections.Generic;
using AnalyticsDAL;
using CommonDTO;
using EvraVex;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class Store
    {
        public List<Team> Teams { get; set; } = new List<Team>();
        public List<User> Users { get; set; } = new List<User>();
        public List<VipCode> VipCodes { get; set; } = new List<VipCode>();
        public List<SmartLink> SmartLinks { get; set; } = new List<SmartLink>();
        public List<AppVersion> AppVersions { get; set; } = new List<AppVersion>();

        /// <summary>
        /// Analytics sessions made, with the app install that asked for each.
        /// </summary>
        public List<Session> Sessions { get; } = new List<Session>();

        /// <summary>
        /// Activities recorded, each as the app sent it.
        /// </summary>
        public List<JObject> Activities { get; } = new List<JObject>();
    }

    public class Team : TeamDTO
    {
        public List<AgentDetailDTO> Agents { get; set; } = new List<AgentDetailDTO>();
        public List<LoanOfficerDetailDTO> LoanOfficers { get; set; } = new List<LoanOfficerDetailDTO>();
        public List<AffinityDTO> Affinities { get; set; } = new List<AffinityDTO>();
    }

    public class User
    {
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public Guid EntityRoleGuid { get; set; }
        public List<long> EntityRoleIds { get; set; } = new List<long>();
        public List<long> TeamIds { get; set; } = new List<long>();
    }

    public class VipCode : VipCodeDTO
    {
        public long TeamID { get; set; }
    }

    public class SmartLink : SmartLinkDTO
    {
        public string Alias { get; set; }
        public long TeamID { get; set; }
    }

    /// <summary>
    /// A version of the app for one platform; UpdateRequired marks a version that every older
    /// one must update to.
    /// </summary>
    public class AppVersion : AppVersionResponse
    {
        public string Platform { get; set; }
    }

    public class Session
    {
        public Guid SessionGuid { get; set; }
        public Guid? UserAppGUID { get; set; }
    }
}
