// Stand-in for the company's web services (CRM entity, VIP code, smart link and analytics), which
// can't be had here: all four on one base address, answering the app's clients from the data in
// Store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AnalyticsDAL;
using CommonDTO;
using CRMEntityDAL;
using CRMEntityDTO;
using CRMEntityDTO.RequestResponse;
using EvraVex;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TELMELINVipCodeDTO;

namespace Backend
{
    public class CompanyServices
    {
        readonly WebApplication app;

        public Store Store { get; }

        /// <summary>
        /// The one base address of the four services, ending in "/".
        /// </summary>
        public string BaseAddress => app.Urls.First().TrimEnd('/') + "/";

        CompanyServices(WebApplication app, Store store)
        {
            this.app = app;
            Store = store;
        }

        /// <summary>
        /// Starts the services on the given address (port 0 takes a free port), with the data of
        /// data.json.
        /// </summary>
        public static async Task<CompanyServices> Start(string url)
        {
            Store store;
            using (var data = new StreamReader(typeof(CompanyServices).Assembly.GetManifestResourceStream("data.json")))
            {
                store = JsonConvert.DeserializeObject<Store>(data.ReadToEnd());
            }
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var services = new CompanyServices(builder.Build(), store);
            services.Map();
            await services.app.StartAsync();
            return services;
        }

        public Task Stop()
        {
            return app.StopAsync();
        }

        void Map()
        {
            Post<TELMELINAuthenticationRequest>("AuthenticateTELMELINUser", Authenticate);
            Post<GetMatchingTeamIdsRequest>("GetMatchingTeamIds", GetMatchingTeamIds);
            Post<GetTeamInfoRequest>("GetTeamInfo", request =>
            {
                var team = Store.Teams.FirstOrDefault(t => t.TeamID == request.TeamID);
                return team == null
                    ? new GetTeamInfoResponse { ErrorCode = 3, ErrorMessage = "Unknown team" }
                    : new GetTeamInfoResponse { Agents = team.Agents, LoanOfficers = team.LoanOfficers, Affinities = team.Affinities };
            });
            Post<CreateTELMELINUserRequest>("CreateTELMELINUser", CreateUser);
            Post<CheckIfUserExistRequest>("CheckIfUserExist", request => new CheckIfUserExistResponse { UserExist = FindUser(request.UserName) != null });
            Post<ForgotTELMELINPasswordRequest>("TELMELINForgotPassword", request =>
            {
                var user = FindUser(request.Email);
                if (user != null)
                {
                    Console.WriteLine("mail: password reset sent to " + user.Email);
                }
                return new ForgotTELMELINPasswordResponse { EmailSent = user != null };
            });
            Post<VipCodeRequest>("GetVipCode", GetVipCode);
            Post<SmartLinkRequest>("GetSmartLink", GetSmartLink);
            Post<JObject>("api/session/create", request =>
            {
                var session = new Session { SessionGuid = Guid.NewGuid(), UserAppGUID = request.Value<string>("UserAppGUID") is string id ? Guid.Parse(id) : (Guid?)null };
                Store.Sessions.Add(session);
                return new CreateSessionResponse { SessionGuid = session.SessionGuid, AppVersionId = request.Value<long>("AppVersionId") };
            });
            Post<JObject>("api/activity/create", request =>
            {
                Store.Activities.Add(request);
                return new HS_VipCodeEnteredActivityResponse();
            });
            Post<JObject>("api/appversion/get", GetAppVersion);
        }

        /// <summary>
        /// Maps a POST whose body and answer are JSON, as the app's clients write and read them.
        /// </summary>
        void Post<TRequest>(string path, Func<TRequest, object> answer)
        {
            app.MapPost(path, async (HttpContext context) =>
            {
                var request = JsonConvert.DeserializeObject<TRequest>(await new StreamReader(context.Request.Body).ReadToEndAsync());
                object response;
                lock (Store)
                {
                    response = answer(request);
                }
                context.Response.ContentType = "application/json";
                await context.Response.WriteAsync(JsonConvert.SerializeObject(response));
            });
        }

        static bool Same(string a, string b)
        {
            return a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the user goes by that user name or email.
        /// </summary>
        static bool Named(User user, string userNameOrEmail)
        {
            return Same(user.UserName, userNameOrEmail) || Same(user.Email, userNameOrEmail);
        }

        User FindUser(string userNameOrEmail)
        {
            return Store.Users.FirstOrDefault(u => Named(u, userNameOrEmail));
        }

        static TeamDTO Describe(Team team)
        {
            return team == null ? null : new TeamDTO { TeamID = team.TeamID, Name = team.Name, Status = team.Status };
        }

        TELMELINAuthenticationResponse Authenticate(TELMELINAuthenticationRequest request)
        {
            var user = Store.Users.FirstOrDefault(u => Named(u, request.UserName)
                && u.Password == request.Password
                && (request.EntityRoleId == 0 || u.EntityRoleIds.Contains(request.EntityRoleId)));
            if (user == null)
            {
                return new TELMELINAuthenticationResponse { ErrorCode = 1, ErrorMessage = "Invalid user name or password" };
            }
            return new TELMELINAuthenticationResponse
            {
                TELMELINAuthentication = new TELMELINAuthenticationDTO
                {
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    Email = user.Email,
                    EntityRoleGuid = user.EntityRoleGuid,
                    EntityRoleIds = user.EntityRoleIds
                },
                Team = Describe(Store.Teams.FirstOrDefault(t => user.TeamIds.Count > 0 && t.TeamID == user.TeamIds[0]))
            };
        }

        GetMatchingTeamIdsResponse GetMatchingTeamIds(GetMatchingTeamIdsRequest request)
        {
            var user = Store.Users.FirstOrDefault(u => u.EntityRoleIds.Contains(request.EntityRoleId));
            if (user == null)
            {
                return new GetMatchingTeamIdsResponse { ErrorCode = 2, ErrorMessage = "Unknown user" };
            }
            var link = Store.SmartLinks.FirstOrDefault(l => request.SmartLinkId > 0 && l.SmartLinkId == request.SmartLinkId && user.TeamIds.Contains(l.TeamID));
            if (link != null)
            {
                return new GetMatchingTeamIdsResponse { TeamIds = new List<long> { link.TeamID }, MatchOnSmartLink = true };
            }
            var code = Store.VipCodes.FirstOrDefault(c => Same(c.VipCodeStr, request.VipCodeStr) && user.TeamIds.Contains(c.TeamID));
            if (code != null)
            {
                return new GetMatchingTeamIdsResponse { TeamIds = new List<long> { code.TeamID }, MatchOnVipCode = true };
            }
            return new GetMatchingTeamIdsResponse { TeamIds = user.TeamIds.ToList() };
        }

        CreateTELMELINUserResponse CreateUser(CreateTELMELINUserRequest request)
        {
            if (Store.Users.Any(u => Same(u.Email, request.Email)))
            {
                return new CreateTELMELINUserResponse { ErrorCode = 15, ErrorMessage = "Email already registered" };
            }
            if (Store.Users.Any(u => Same(u.UserName, request.UserName)))
            {
                return new CreateTELMELINUserResponse { ErrorCode = 5, ErrorMessage = "User name taken" };
            }
            var user = new User
            {
                UserName = request.UserName,
                Email = request.Email,
                Password = request.Password,
                FirstName = request.FirstName,
                LastName = request.LastName,
                Phone = request.Phone,
                EntityRoleGuid = Guid.NewGuid(),
                EntityRoleIds = { Store.Users.SelectMany(u => u.EntityRoleIds).DefaultIfEmpty().Max() + 1 },
                TeamIds = Store.Teams.Where(t => t.TeamID == request.TeamID).Select(t => t.TeamID).ToList()
            };
            Store.Users.Add(user);
            return new CreateTELMELINUserResponse { EntityRoleID = user.EntityRoleIds[0], EntityRoleGuid = user.EntityRoleGuid };
        }

        GetVipCodeResponse GetVipCode(VipCodeRequest request)
        {
            var code = Store.VipCodes.FirstOrDefault(c => Same(c.VipCodeStr, request.VipCodeStr));
            var team = Store.Teams.FirstOrDefault(t => t.TeamID == code?.TeamID);
            if (team == null)
            {
                return new GetVipCodeResponse { ErrorCode = 4, ErrorMessage = "Unknown code" };
            }
            return new GetVipCodeResponse
            {
                Team = Describe(team),
                VipCode = new VipCodeDTO { VipCodeId = code.VipCodeId, VipCodeStr = code.VipCodeStr, RegistrationRequired = code.RegistrationRequired, PhoneRequired = code.PhoneRequired },
                Agents = team.Agents,
                LoanOfficers = team.LoanOfficers,
                Affinities = team.Affinities
            };
        }

        GetSmartLinkResponse GetSmartLink(SmartLinkRequest request)
        {
            var link = request.SmartLinkId > 0
                ? Store.SmartLinks.FirstOrDefault(l => l.SmartLinkId == request.SmartLinkId)
                : Store.SmartLinks.FirstOrDefault(l => Same(l.Alias, request.Alias));
            var team = Store.Teams.FirstOrDefault(t => t.TeamID == link?.TeamID);
            if (team == null)
            {
                return new GetSmartLinkResponse { ErrorCode = 6, ErrorMessage = "Unknown smart link" };
            }
            return new GetSmartLinkResponse
            {
                Team = Describe(team),
                SmartLink = new SmartLinkDTO { SmartLinkId = link.SmartLinkId, VipCodeId = link.VipCodeId, RegistrationRequired = link.RegistrationRequired, PhoneRequired = link.PhoneRequired, BranchIO_link_URL = link.BranchIO_link_URL },
                Agents = team.Agents,
                LoanOfficers = team.LoanOfficers,
                Affinities = team.Affinities
            };
        }

        AppVersionResponse GetAppVersion(JObject request)
        {
            var sent = request.Value<long>("AppVersionId");
            var versions = Store.AppVersions.Where(v => v.Platform == request.Value<string>("Platform")).OrderByDescending(v => v.AppVersionId).ToList();
            if (versions.Count == 0)
            {
                return new AppVersionResponse { AppVersionId = 0 };
            }
            var newest = versions[0];
            return new AppVersionResponse
            {
                AppVersionId = newest.AppVersionId,
                InsertDate = newest.InsertDate,
                Version = newest.Version,
                ReleaseMessage = newest.ReleaseMessage,
                ReleaseMessageTitle = newest.ReleaseMessageTitle,
                UpdateRequired = versions.Any(v => v.AppVersionId > sent && v.UpdateRequired)
            };
        }
    }
}
