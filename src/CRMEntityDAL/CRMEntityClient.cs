/*
 * Calls a CRM web service to sign users in, register them, check user names, request password
 * resets and look up teams, and copies the outcomes into the TELMELINAppViewModel passed in. Each
 * request method creates its own HttpClient, POSTs a JSON body to a path named after the operation
 * and returns the response object. It turns non-success statuses into ErrorCode 7002 and caught
 * exceptions into 7001. Wrapper methods await those calls, test the codes, and write error
 * messages, identity, team ids and branding images into the view model. A role id stored by
 * sign-in or registration is sent with later sign-in requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using CommonDTO;
using CRMEntityDTO;
using EvriTo.ViewModels;
using LanbeZo.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;


namespace CRMEntityDAL
{
    /// <summary>
    /// Holds no instance state: every member is static, and all data passed between steps lives in
    /// the TELMELINAppViewModel argument.
    /// </summary>
    public class CRMEntityClient
    {
		/// <summary>
		/// An agent with this role id adds no image in SetBranding, though SetValuesFromTeam still
		/// copies that agent's name and id into the view model.
		/// </summary>
		public const long UndefinedAgentEntityRoleId = 34594;

		/// <summary>
		/// Returns the deserialized service response. Failures come back in the returned object
		/// rather than being thrown: 7002 carries the HTTP status name, and 7001 carries the full
		/// exception text after the exception is sent to crash reporting. The other request methods
		/// below follow the same shape.
		/// </summary>
		public static async Task<TELMELINAuthenticationResponse> AuthenticateTELMELINUser(string userName, string password, TELMELINAppViewModel telmelinAppViewModel)
		{
			TELMELINAuthenticationResponse response = new TELMELINAuthenticationResponse();

			try
			{
				using (var client = new HttpClient())
				{
					// Standard URI rules resolve the relative path given to PostAsync against this
					// base. The configured URL therefore needs a trailing slash, or the operation
					// name replaces its last path segment instead of being appended.
					client.BaseAddress = new Uri(Settings.CRMEntityAPI_URL);
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

					var requestData = new TELMELINAuthenticationRequest
					{
						UserName = userName,
						Password = password,
						SessionGuid = telmelinAppViewModel.SessionGuid
					};

					// EntityRoleId stays at 0 unless the view model already holds a positive role
					// id. ProcessAuthenticateTELMELINUserResponse or RegisterTELMELINUser stores
					// one, so a fresh session sends 0.
					if(telmelinAppViewModel.UserEntityRoleId > 0)
					{
						requestData.EntityRoleId = telmelinAppViewModel.UserEntityRoleId;
					}

					StringContent dataContent = new StringContent(JsonConvert.SerializeObject(requestData), Encoding.UTF8, "application/json");

					HttpResponseMessage httpResponse = await client.PostAsync("AuthenticateTELMELINUser", dataContent);

					if (httpResponse.IsSuccessStatusCode)
					{
						// On a success status the body is deserialized whole, so ErrorCode and
						// every other field are whatever the server sent.
						response = JsonConvert.DeserializeObject<CRMEntityDAL.TELMELINAuthenticationResponse>(await httpResponse.Content.ReadAsStringAsync());
					}
					else
					{
						response = new CRMEntityDAL.TELMELINAuthenticationResponse()
						{
							ErrorCode = 7002,
							ErrorMessage = "Server error:" + httpResponse.StatusCode.ToString()
						};
					}
				}
			}
			catch (Exception ex)
			{
				// Covers connection failures from PostAsync, a malformed base URL and JSON parse
				// errors; each is reported to crash tracking before becoming the 7001 response.
				Crashes.TrackError(ex);
				response = new CRMEntityDAL.TELMELINAuthenticationResponse()
				{
					ErrorCode = 7001,
					ErrorMessage = "Client side error:" + ex.ToString()
				};
			}

			return response;
		}

		/// <summary>
		/// Returns true only when the call succeeds with exactly one role id. On false the reason
		/// is in SignInErrorMessage; on true the view model holds the user's identity.
		/// </summary>
		public static async Task<bool> CredentialsAreValid(string userName, string password, TELMELINAppViewModel telmelinAppViewModel)
		{
			TELMELINAuthenticationResponse authResponse = await AuthenticateTELMELINUser(userName, password, telmelinAppViewModel);

			return ProcessAuthenticateTELMELINUserResponse(password, telmelinAppViewModel, authResponse);
		}

		/// <summary>
		/// A role id list with one entry, for example [42], signs in and sets UserEntityRoleId to
		/// 42. An empty list, or two or more ids, fails with a message and leaves the identity
		/// fields untouched.
		/// </summary>
		private static bool ProcessAuthenticateTELMELINUserResponse(string password, TELMELINAppViewModel telmelinAppViewModel, TELMELINAuthenticationResponse authResponse)
		{
			if (authResponse.ErrorCode == 0)
			{
				// ErrorCode 0 is taken to mean TELMELINAuthentication is present; only its role id list
				// is checked, for null or empty.
				if (authResponse.TELMELINAuthentication.EntityRoleIds == null || authResponse.TELMELINAuthentication.EntityRoleIds.Count == 0)
				{
					telmelinAppViewModel.SignInErrorMessage = "Something went wrong. Please contact support.";
					return false;
				}
				else if (authResponse.TELMELINAuthentication.EntityRoleIds.Count > 1)
				{
					telmelinAppViewModel.SignInErrorMessage = "It looks like you have multiple user accounts. Please contact support.";
					return false;
				}

				telmelinAppViewModel.FirstName = authResponse.TELMELINAuthentication.FirstName;
				telmelinAppViewModel.LastName = authResponse.TELMELINAuthentication.LastName;
				telmelinAppViewModel.Email = authResponse.TELMELINAuthentication.Email;
				telmelinAppViewModel.Password = password;
				telmelinAppViewModel.EntityRoleGuid = authResponse.TELMELINAuthentication.EntityRoleGuid;
				telmelinAppViewModel.UserEntityRoleId = authResponse.TELMELINAuthentication.EntityRoleIds[0];
				return true;
			}
			else
			{ 
				// Any non-zero ErrorCode, including the client-side 7001 and 7002, gets this same
				// message.
				telmelinAppViewModel.SignInErrorMessage = "Invalid userName/password";
				return false;
			}
		}

		/// <summary>
		/// Once deserialized, any of the three person lists missing from the JSON stays null;
		/// SetValuesFromTeam checks each one before use.
		/// </summary>
		public static async Task<GetTeamInfoResponse> GetTeamInfo(long teamID)
		{
			GetTeamInfoResponse response = new GetTeamInfoResponse();

			try
			{
				using (var client = new HttpClient())
				{
					client.BaseAddress = new Uri(Settings.CRMEntityAPI_URL);
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

					StringContent dataContent = new StringContent(JsonConvert.SerializeObject(new GetTeamInfoRequest() { TeamID = teamID }), Encoding.UTF8, "application/json");

					HttpResponseMessage httpResponse = await client.PostAsync("GetTeamInfo", dataContent);

					if (httpResponse.IsSuccessStatusCode)
					{
						response = JsonConvert.DeserializeObject<CRMEntityDAL.GetTeamInfoResponse>(await httpResponse.Content.ReadAsStringAsync());
					}
					else
					{
						response = new CRMEntityDAL.GetTeamInfoResponse()
						{
							ErrorCode = 7002,
							ErrorMessage = "Server error:" + httpResponse.StatusCode.ToString()
						};
					}
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
				response = new  CRMEntityDAL.GetTeamInfoResponse()
				{
					ErrorCode = 7001,
					ErrorMessage = "Client side error:" + ex.ToString()
				};
			}

			return response;
		}

		public static async Task<GetMatchingTeamIdsResponse> GetMatchingTeamIds(long userEntityRoleId, string smartLinkIdStr, string vipCode)
		{
			GetMatchingTeamIdsResponse response = new GetMatchingTeamIdsResponse();

			try
			{
				using (var client = new HttpClient())
				{
					client.BaseAddress = new Uri(Settings.CRMEntityAPI_URL);
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					
					// The smart link id arrives as text and is parsed as a 32-bit int. "123" sends
					// 123, while null, empty, "abc" or an out-of-range value such as "3000000000"
					// all send 0.
					if(!Int32.TryParse(smartLinkIdStr, out int smartLinkId))
					{
						smartLinkId = 0;
					}

					StringContent dataContent = new StringContent(JsonConvert.SerializeObject(new GetMatchingTeamIdsRequest() { EntityRoleId = userEntityRoleId, SmartLinkId = smartLinkId, VipCodeStr = vipCode }), Encoding.UTF8, "application/json");

					HttpResponseMessage httpResponse = await client.PostAsync("GetMatchingTeamIds", dataContent);

					if (httpResponse.IsSuccessStatusCode)
					{
						response = JsonConvert.DeserializeObject<CRMEntityDAL.GetMatchingTeamIdsResponse>(await httpResponse.Content.ReadAsStringAsync());
					}
					else
					{
						response = new CRMEntityDAL.GetMatchingTeamIdsResponse()
						{
							ErrorCode = 7002,
							ErrorMessage = "Server error:" + httpResponse.StatusCode.ToString()
						};
					}
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
				response = new CRMEntityDAL.GetMatchingTeamIdsResponse()
				{
					ErrorCode = 7001,
					ErrorMessage = "Client side error:" + ex.ToString()
				};
			}

			return response;
		}

		/// <summary>
		/// Only an ErrorCode above 0 counts as failure here, so 7001 and 7002 from
		/// GetMatchingTeamIds land in the first branch. The number of team ids then picks the
		/// outcome.
		/// </summary>
		public static async Task PopulateMatchingTeamIds(long userEntityRoleId, string smartLinkId, string vipCode, TELMELINAppViewModel telmelinAppViewModel)
		{
			GetMatchingTeamIdsResponse matchingTeams = await CRMEntityClient.GetMatchingTeamIds(userEntityRoleId, smartLinkId, vipCode);

			if (matchingTeams.ErrorCode > 0)
			{
				telmelinAppViewModel.SignInErrorMessage = "Error retrieving your team. Please contact your Loan Officers or Real Estate Agent.";
				return;
			}
			else if (matchingTeams.TeamIds.Count == 0)
			{
				// With no teams, TeamIds and MultipleTeamsFound keep their earlier values.
				telmelinAppViewModel.SignInErrorMessage = "It looks like you don't have a team. Please contact support.";
				return;
			}
			else if (matchingTeams.TeamIds.Count == 1)
			{
				// A single match sets no message, so SignInErrorMessage keeps whatever value it
				// already had.
				telmelinAppViewModel.MultipleTeamsFound = false;
				telmelinAppViewModel.TeamIds = matchingTeams.TeamIds;
				return;
			}
			else if (matchingTeams.TeamIds.Count > 1)
			{
				telmelinAppViewModel.SignInErrorMessage = "It looks like you have multiple teams. Please contact support.";
				// The ids are stored even though an error message is set, and the flag marks this
				// case.
				telmelinAppViewModel.MultipleTeamsFound = true;
				telmelinAppViewModel.TeamIds = matchingTeams.TeamIds;
				return;
			}
		}

		/// <summary>
		/// On a team lookup error it returns before touching TeamId, branding or
		/// UserCameFromSmartLink. For each of the three roles the first IsBrandable entry wins. A
		/// null list or no brandable entry leaves that role's name and id fields at their earlier
		/// values and passes null to SetBranding.
		/// </summary>
		public static async Task SetValuesFromTeam(long teamID, TELMELINAppViewModel telmelinAppViewModel)
		{
			// Get info about this team
			var teamResponse = await GetTeamInfo(teamID);
			if(teamResponse.ErrorCode > 0)
			{
				telmelinAppViewModel.SignInErrorMessage = "Error getting your team information. Please try again later.";
				return;
			}

			// Find branded REA, LO and Affinity
			AgentDetailDTO mainREA = null;
			if (teamResponse.Agents != null)
			{ mainREA = teamResponse.Agents.Where(a => a.IsBrandable).FirstOrDefault(); 
				if(mainREA != null)
				{
					telmelinAppViewModel.RealEstateAgentFirstName = mainREA.FirstName;
					telmelinAppViewModel.RealEstateAgentLastName = mainREA.LastName;
					telmelinAppViewModel.RealEstateAgentEntityRoleId = mainREA.EntityRoleId;
				} }

			LoanOfficerDetailDTO mainLO = null;
			if (teamResponse.LoanOfficers != null)
			{
				mainLO = teamResponse.LoanOfficers.Where(a => a.IsBrandable).FirstOrDefault(); 
				if (mainLO != null)
				{
					telmelinAppViewModel.LoanOfficerFirstName = mainLO.FirstName;
					telmelinAppViewModel.LoanOfficerLastName = mainLO.LastName;
					telmelinAppViewModel.LoanOfficerEntityRoleId = mainLO.EntityRoleId;
				}
			}

			AffinityDTO mainAffinity = null;
			if (teamResponse.Affinities != null)
			{
				mainAffinity = teamResponse.Affinities.Where(a => a.IsBrandable).FirstOrDefault(); 
				if (mainAffinity != null)
				{
					telmelinAppViewModel.AffinityFirstName = mainAffinity.FirstName;
					telmelinAppViewModel.AffinityLastName = mainAffinity.LastName;
					telmelinAppViewModel.AffinityEntityRoleId = mainAffinity.EntityRoleId;
				}
			}

			// Reached only after a successful lookup; branding then runs however many roles were
			// found, even none.
			telmelinAppViewModel.TeamId = teamID;
			
			SetBranding(mainREA, mainLO, mainAffinity, telmelinAppViewModel);

			// Set on every successful lookup, whether or not any brandable person was found.
			telmelinAppViewModel.UserCameFromSmartLink = true;

		}


		/// <summary>
		/// Returns the service's ErrorCode, or 0 after storing the new role id and GUID. Code 5 and
		/// other positive codes set a sign-up message, while 15 clears the message and still
		/// returns 15. A code of 0 or below takes the success path.
		/// </summary>
		public static async Task<int> RegisterTELMELINUser(TELMELINAppViewModel telmelinAppViewModel)
        {
			var response = await CreateTELMELINUser(telmelinAppViewModel);

			if(response.ErrorCode == 5)
			{
				telmelinAppViewModel.SignUpErrorMessage = "User account already exists with this email, please try again.";
				return response.ErrorCode;
			}
			else if (response.ErrorCode == 15)
			{
				telmelinAppViewModel.SignUpErrorMessage = "";
				return response.ErrorCode;
			}
			else if (response.ErrorCode > 0)
			{
				telmelinAppViewModel.SignUpErrorMessage = "Failed to register user. Please try again.";
				return response.ErrorCode;
			}

			// Save the values returned from the web service call to use them on the sign in page
			telmelinAppViewModel.UserEntityRoleId = response.EntityRoleID;
			telmelinAppViewModel.EntityRoleGuid = response.EntityRoleGuid;

			return 0;
		}

        /// <summary>
        /// Emits the CreateTELMELINUser analytics event on every path, success or failure.
        /// </summary>
        public static async Task<CRMEntityDTO.CreateTELMELINUserResponse> CreateTELMELINUser(TELMELINAppViewModel telmelinAppViewModel)
        {
			CRMEntityDTO.CreateTELMELINUserResponse result = new CreateTELMELINUserResponse();

			try
			{
				using (var client = new HttpClient())
				{
					client.BaseAddress = new Uri(Settings.CRMEntityAPI_URL);
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

					// The request copies its fields straight from the view model at call time, and
					// ShareAppId is sent as ShareID.
					StringContent dataContent = new StringContent(JsonConvert.SerializeObject(new CreateTELMELINUserRequest()
					{
						FirstName = telmelinAppViewModel.FirstName,
						LastName = telmelinAppViewModel.LastName,
						Email = telmelinAppViewModel.Email,
						UserName = telmelinAppViewModel.UserName,
						Phone = telmelinAppViewModel.Phone,
						TeamID = telmelinAppViewModel.TeamId,
						Password = telmelinAppViewModel.Password,
						SessionGuid = telmelinAppViewModel.SessionGuid,
						VipCodeId = telmelinAppViewModel.VipCodeId,
						SmartLinkId = telmelinAppViewModel.SmartLinkId,
						ShareID = telmelinAppViewModel.ShareAppId
					}), Encoding.UTF8, "application/json");

					HttpResponseMessage httpResponse = await client.PostAsync("CreateTELMELINUser", dataContent);

					if (httpResponse.IsSuccessStatusCode)
					{
						result = JsonConvert.DeserializeObject<CreateTELMELINUserResponse>(await httpResponse.Content.ReadAsStringAsync());
					}
					else
					{
						result = new CRMEntityDTO.CreateTELMELINUserResponse()
						{
							ErrorCode = 7002,
							ErrorMessage = "Server error:" + httpResponse.StatusCode.ToString()
						};
					}
				}
			}
			catch (Exception ex)
			{
				// This failure is reported three ways: a crash record tagged with the user's app
				// GUID, an awaited ConnectivityInsights event, and the 7001 response returned
				// below.
				var props = new Dictionary<string, string>();
				props.Add("userAppGuid", telmelinAppViewModel.UserAppGUID.ToString());
					
				Crashes.TrackError(ex, props);

				await ConnectivityInsights.TrackEvents(telmelinAppViewModel.UserAppGUID.ToString(), "CreateTELMELINUser Exception");

				result = new CRMEntityDTO.CreateTELMELINUserResponse()
				{
					ErrorCode = 7001,
					ErrorMessage = "Client side error:" + ex.ToString()
				};
			}

			// The event reads EntityRoleID and EntityRoleGuid from result. The error results built
			// in this method set only ErrorCode and ErrorMessage, so on those paths both fields
			// are unset.
			var eventProps = new Dictionary<string, string>();
			eventProps.Add("userAppGuid", telmelinAppViewModel.UserAppGUID.ToString());
			eventProps.Add("EntityRoleId", result.EntityRoleID.ToString());
			eventProps.Add("EntityRoleGUID", result.EntityRoleGuid.ToString());
			Analytics.TrackEvent("CreateTELMELINUser", eventProps);


			return result;
		}

		/// <summary>
		/// Writes SignUpErrorMessage only on a lookup error or an existing user. When the name is
		/// free the message is left as it was, not cleared, and since nothing is returned, callers
		/// read the outcome from the view model.
		/// </summary>
		public static async Task UserExist(string userName, TELMELINAppViewModel telmelinAppViewModel)
		{
			CheckIfUserExistResponse response = await CheckIfUserExist(userName);

			if (response.ErrorCode > 0)
			{
				telmelinAppViewModel.SignUpErrorMessage = "Failed to determine if this user exist";
			}
			else if(response.UserExist)
			{
				telmelinAppViewModel.SignUpErrorMessage = "User exists, please login instead.";
			}
		}

		/// <summary>
		/// The client-built 7001 and 7002 responses leave UserExist false.
		/// </summary>
		public static async Task<CheckIfUserExistResponse> CheckIfUserExist(string userName)
		{
			CheckIfUserExistResponse response = new CheckIfUserExistResponse();

			try
			{
				using (var client = new HttpClient())
				{
					client.BaseAddress = new Uri(Settings.CRMEntityAPI_URL);
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

					StringContent dataContent = new StringContent(JsonConvert.SerializeObject(new CheckIfUserExistRequest() { UserName = userName }), Encoding.UTF8, "application/json");

					HttpResponseMessage httpResponse = await client.PostAsync("CheckIfUserExist", dataContent);

					if (httpResponse.IsSuccessStatusCode)
					{
						response = JsonConvert.DeserializeObject<CheckIfUserExistResponse>(await httpResponse.Content.ReadAsStringAsync());
					}
					else
					{
						response = new CRMEntityDTO.CheckIfUserExistResponse()
						{
							ErrorCode = 7002,
							ErrorMessage = "Server error:" + httpResponse.StatusCode.ToString()
						};
					}
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
				response = new CRMEntityDTO.CheckIfUserExistResponse()
				{
					ErrorCode = 7001,
					ErrorMessage = "Client side error:" + ex.ToString()
				};
			}

			return response;
		}

		/// <summary>
		/// Images are collected in the order real estate agent, loan officer, affinity, skipping
		/// null roles, so later slots shift up: with no agent, the loan officer's photo becomes the
		/// first image. A role whose PhotoURL is null or empty still takes a slot but shows blank.
		/// For example, an empty agent photo and a set loan officer photo gives First hidden and
		/// Second shown.
		/// </summary>
		private static void SetBranding(AgentDetailDTO mainREA, LoanOfficerDetailDTO mainLO, AffinityDTO mainAffinity, TELMELINAppViewModel telmelinAppViewModel)
		{
			// Assemble the list of images 
			List<string> imgList = new List<string>();
			if (mainREA != null && mainREA.EntityRoleId != UndefinedAgentEntityRoleId)
			{
				imgList.Add(mainREA.PhotoURL);
			}
			if (mainLO != null)
			{
				imgList.Add(mainLO.PhotoURL);
			}
			if (mainAffinity != null)
			{
				imgList.Add(mainAffinity.PhotoURL);
			}

			// Each slot gets its URL only if the list reaches that index and the entry is
			// non-empty, otherwise an empty string. The Show flags below use the same test, so a
			// URL and its flag always agree.
			telmelinAppViewModel.FirstBrandingImage = (imgList.Count >= 1 && !string.IsNullOrEmpty(imgList[0])) ? imgList[0] : "";
			telmelinAppViewModel.SecondBrandingImage = (imgList.Count >= 2 && !string.IsNullOrEmpty(imgList[1])) ? imgList[1] : "";
			telmelinAppViewModel.ThirdBrandingImage = (imgList.Count >= 3 && !string.IsNullOrEmpty(imgList[2])) ? imgList[2] : "";

			telmelinAppViewModel.ShowFirstBrandingImage = (imgList.Count >= 1 && !string.IsNullOrEmpty(imgList[0])) ? true : false;
			telmelinAppViewModel.ShowSecondBrandingImage = (imgList.Count >= 2 && !string.IsNullOrEmpty(imgList[1])) ? true : false;
			telmelinAppViewModel.ShowThirdBrandingImage = (imgList.Count >= 3 && !string.IsNullOrEmpty(imgList[2])) ? true : false;

		}

		/// <summary>
		/// Posts the email and session GUID to the TELMELINForgotPassword path, using the same
		/// 7001/7002 error scheme.
		/// </summary>
		public static async Task<CRMEntityDTO.RequestResponse.ForgotTELMELINPasswordResponse> ForgotTELMELINPassword(string email, TELMELINAppViewModel telmelinAppViewModel)
		{
			CRMEntityDTO.RequestResponse.ForgotTELMELINPasswordResponse response = new CRMEntityDTO.RequestResponse.ForgotTELMELINPasswordResponse();

			try
			{
				using (var client = new HttpClient())
				{
					client.BaseAddress = new Uri(Settings.CRMEntityAPI_URL);
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

					StringContent dataContent = new StringContent(JsonConvert.SerializeObject(
						new CRMEntityDTO.RequestResponse.ForgotTELMELINPasswordRequest() {
							Email = email,
							SessionGuid = telmelinAppViewModel.SessionGuid
						}), Encoding.UTF8, "application/json");

					HttpResponseMessage httpResponse = await client.PostAsync("TELMELINForgotPassword", dataContent);

					if (httpResponse.IsSuccessStatusCode)
					{
						response = JsonConvert.DeserializeObject<CRMEntityDTO.RequestResponse.ForgotTELMELINPasswordResponse>(await httpResponse.Content.ReadAsStringAsync());
					}
					else
					{
						response = new CRMEntityDTO.RequestResponse.ForgotTELMELINPasswordResponse()
						{
							ErrorCode = 7002,
							ErrorMessage = "Server error:" + httpResponse.StatusCode.ToString()
						};
					}
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
				response = new CRMEntityDTO.RequestResponse.ForgotTELMELINPasswordResponse()
				{
					ErrorCode = 7001,
					ErrorMessage = "Client side error:" + ex.ToString()
				};
			}

			return response;
		}

		/// <summary>
		/// True only when ErrorCode is 0 and the service reports EmailSent. Both failure cases set
		/// the same message, so the message does not distinguish them.
		/// </summary>
		public static async Task<bool> ForgotPassword(string email, TELMELINAppViewModel telmelinAppViewModel)
		{
			CRMEntityDTO.RequestResponse.ForgotTELMELINPasswordResponse response = await ForgotTELMELINPassword(email, telmelinAppViewModel);

			if (response.ErrorCode == 0)
			{
				if (!response.EmailSent)
				{
					telmelinAppViewModel.ForgotPasswordErrorMessage = "Something went wrong. Please try again later.";
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				telmelinAppViewModel.ForgotPasswordErrorMessage = "Something went wrong. Please try again later.";
				return false;
			}
		}
	}
}
