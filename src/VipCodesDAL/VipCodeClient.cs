/*
 * Looks up a VIP code over HTTP and copies the result into the app view model.
 * SetValuesFromVipCode trims the code held on the view model and passes it to GetVipCode, which
 * POSTs it as JSON and deserializes the reply. On success it copies the team, the code settings
 * and the names of the first brandable agent, loan officer and affinity, then calls SetBranding to
 * fill up to three image slots. Lookup failures are sent to crash tracking and become an "Invalid
 * Code" message instead of an exception. In both cases an activity is logged afterwards, recording
 * whether the code was accepted.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using CommonDTO;
using CRMEntityDAL;
using TELMELINVipCodeDTO;
using LanbeZo.Helpers;
using EvriTo.ViewModels;
using AnalyticsDAL;

namespace VipCodesDAL
{
    public class VipCodeClient
    {
        /// <summary>
        /// Returns a response instead of throwing: any exception becomes a response carrying
        /// GetVipCodeAPIError and the exception text. On a non-success status the
        /// default-constructed response comes back unchanged, with ErrorCode 0 and no Team.
        /// </summary>
        private static async Task<GetVipCodeResponse> GetVipCode(string vipCodeStr)
        {
            GetVipCodeResponse response = new GetVipCodeResponse();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // The relative path "GetVipCode" in the POST below resolves against this base
                    // address.
                    httpClient.BaseAddress = new Uri(Settings.VipCodeAPI_URL);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    VipCodeRequest request = new VipCodeRequest() { VipCodeStr = vipCodeStr };
                    StringContent stringContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                    var httpResponse = await httpClient.PostAsync("GetVipCode", stringContent);
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        response = JsonConvert.DeserializeObject<GetVipCodeResponse>(await httpResponse.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception ex)    
            {
                Crashes.TrackError(ex);
                // The exception's full text is embedded so the caller sees a non-zero ErrorCode
                // with details.
                response = new GetVipCodeResponse() { ErrorCode = (int) LanbeZo.Helpers.Constants.EnumAPIErrorCode.GetVipCodeAPIError, ErrorMessage = $"Client side error:{ex}" };
            }
            return response;
        }

        /// <summary>
        /// Fills the view model from the VIP code it already holds. A null VipCode makes Trim
        /// throw, and the catch turns that into the "Invalid Code" message.
        /// </summary>
        public static async Task SetValuesFromVipCode(TELMELINAppViewModel telmelinAppViewModel)
        {
            // Stays false unless the success branch runs to the end, so the activity logged below
            // also reports codes rejected in the catch.
            bool isVipCodeValid = false;
            try
            {

                // The trimmed value is written back, so the lookup, the analytics events and the
                // activity log all use the same string.
                telmelinAppViewModel.VipCode = telmelinAppViewModel.VipCode.Trim();
                GetVipCodeResponse response = await GetVipCode(telmelinAppViewModel.VipCode);

                // A code counts as valid only if there is no error and its team is not Deleted; a
                // deleted team's code takes the "Invalid Code" path.
                if (response.ErrorCode == 0 && response.Team.Status != (int)VipCodeRelationshipStatus.Deleted)
                {
                    AgentDetailDTO mainREA = null;
                    if (response.Agents != null)
                    {
                        // Only the first brandable agent is used. For agents [A not brandable, B
                        // brandable, C brandable], B is chosen. If none is brandable, the existing
                        // names stay as they are and are not cleared.
                        mainREA = response.Agents.Where(a => a.IsBrandable).FirstOrDefault();
                        if (mainREA != null)
                        {
                            telmelinAppViewModel.RealEstateAgentFirstName = mainREA.FirstName;
                            telmelinAppViewModel.RealEstateAgentLastName = mainREA.LastName;
                        }
                    }

                    LoanOfficerDetailDTO mainLO = null;
                    if (response.LoanOfficers != null)
                    {
                        mainLO = response.LoanOfficers.Where(a => a.IsBrandable).FirstOrDefault();
                        if (mainLO != null)
                        {
                            telmelinAppViewModel.LoanOfficerFirstName = mainLO.FirstName;
                            telmelinAppViewModel.LoanOfficerLastName = mainLO.LastName;
                        }
                    }

                    AffinityDTO mainAffinity = null;
                    if(response.Affinities != null)
                    {
                        mainAffinity = response.Affinities.Where(a => a.IsBrandable).FirstOrDefault();
                        if (mainAffinity != null)
                        {
                            telmelinAppViewModel.AffinityFirstName = mainAffinity.FirstName;
                            telmelinAppViewModel.AffinityLastName = mainAffinity.LastName;
                        }
                    }

                    telmelinAppViewModel.TeamId = response.Team.TeamID;
                    telmelinAppViewModel.RegistrationRequired = response.VipCode.RegistrationRequired;
                    // A null PhoneRequired is treated as false.
                    telmelinAppViewModel.PhoneNumberRequired = (response.VipCode.PhoneRequired != null ? response.VipCode.PhoneRequired.Value: false);
                    telmelinAppViewModel.VipCodeId = response.VipCode.VipCodeId;

                    // The same three chosen entities, possibly null, decide which branding images
                    // are shown.
                    SetBranding(mainREA, mainLO, mainAffinity, telmelinAppViewModel);

                    telmelinAppViewModel.UserCameFromVipCode = true;

                    isVipCodeValid = true;
                    Analytics.TrackEvent("SetValuesFromVipCode Success", new Dictionary<string, string> { { "userAppGuid", telmelinAppViewModel.UserAppGUID.ToString() }, { "vipCodeStr", telmelinAppViewModel.VipCode } });
                }
                else
                {
                    telmelinAppViewModel.SignUpVipCodeErrorMessage = "Invalid Code";
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "userAppGuid", telmelinAppViewModel.UserAppGUID.ToString() }, { "vipCodeStr", telmelinAppViewModel.VipCode } });
                telmelinAppViewModel.SignUpVipCodeErrorMessage = "Invalid Code";
            }

            // Kept in a separate try so that a logging failure cannot undo the view model changes.
            // It runs after both success and failure.
            try
            {
                await AnalyticsClient<HS_VipCodeEnteredActivityRequest, HS_VipCodeEnteredActivityResponse>.LogActivity(new HS_VipCodeEnteredActivityRequest()
                { ActivityTag = "HS_VipCodeEnteredActivity", SessionGuid = telmelinAppViewModel.SessionGuid, VipCodeStr = telmelinAppViewModel.VipCode , IsVipCodeValid = isVipCodeValid
                }) ;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Collects photo URLs in a fixed order (agent, loan officer, affinity) and skips missing
        /// entities, so slots fill from the first. An agent with the undefined role id is skipped
        /// even when brandable. Example: no agent, a loan officer with URL L and an affinity with
        /// URL F give First=L and Second=F, with Third empty and hidden.
        /// </summary>
        private static void SetBranding(AgentDetailDTO mainREA, LoanOfficerDetailDTO mainLO, AffinityDTO mainAffinity, TELMELINAppViewModel telmelinAppViewModel)
        {
            List<string> brandingImagePaths = new List<string>();
            if (mainREA != null && mainREA.EntityRoleId != CRMEntityClient.UndefinedAgentEntityRoleId)
            {
                brandingImagePaths.Add(mainREA.PhotoURL);
            }
            if (mainLO != null)
            {
                brandingImagePaths.Add(mainLO.PhotoURL);
            }
            if(mainAffinity != null)
            {
                brandingImagePaths.Add(mainAffinity.PhotoURL);
            }            

            // A null or empty URL still takes its slot, so it shows up as an empty, hidden slot.
            // Example: a loan officer with a null URL and an affinity with URL F give First ""
            // hidden and Second F shown.
            telmelinAppViewModel.FirstBrandingImage = (brandingImagePaths.Count >= 1 && !string.IsNullOrEmpty(brandingImagePaths[0])) ? brandingImagePaths[0] : "";
            telmelinAppViewModel.SecondBrandingImage = (brandingImagePaths.Count >= 2 && !string.IsNullOrEmpty(brandingImagePaths[1])) ? brandingImagePaths[1] : "";
            telmelinAppViewModel.ThirdBrandingImage = (brandingImagePaths.Count >= 3 && !string.IsNullOrEmpty(brandingImagePaths[2])) ? brandingImagePaths[2] : "";

            telmelinAppViewModel.ShowFirstBrandingImage = brandingImagePaths.Count >= 1 && !string.IsNullOrEmpty(brandingImagePaths[0]);
            telmelinAppViewModel.ShowSecondBrandingImage = brandingImagePaths.Count >= 2 && !string.IsNullOrEmpty(brandingImagePaths[1]);
            telmelinAppViewModel.ShowThirdBrandingImage = brandingImagePaths.Count >= 3 && !string.IsNullOrEmpty(brandingImagePaths[2]);
        }

    }
}
