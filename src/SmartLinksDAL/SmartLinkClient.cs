/*
 * Resolves a smart link, given by numeric id or alias, into app view model state.
 * SetValuesFromSmartLink parses the id and posts the request through GetSmartLink. On a successful
 * result whose team is not deleted, it copies the link settings, the team id and the names of the
 * first brandable agent, loan officer and affinity onto the view model. SetBranding then turns
 * those three picks into up to three branding image slots. Lookup failures set an "Invalid Code"
 * message, while exceptions are logged rather than rethrown.
 */
using CommonDTO;
using CRMEntityDAL;
using EvriTo.ViewModels;
using LanbeZo.Helpers;
using EvraVex;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using TELMELINVipCodeDTO;
namespace SmartLinksDAL
{
    public class SmartLinkClient
    {
        /// <summary>
        /// Any non-success status returns error 7002 with the status in its message, and null Team
        /// and SmartLink.
        /// </summary>
        static async Task<GetSmartLinkResponse> GetSmartLink(SmartLinkRequest request)
        {
            GetSmartLinkResponse smartLinkResponse = new GetSmartLinkResponse();
            // A new client is created for each call and disposed when the request finishes, so the
            // base address and Accept header apply only to this request.
            using (var httpclient = new HttpClient())
            {
                httpclient.BaseAddress = new Uri(Settings.SmartLinkAPI_URL);
                httpclient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var contentPost = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                // The relative path is resolved against the base address. Network failures throw
                // out of here rather than becoming an error code, so the caller has to catch them.
                var response = await httpclient.PostAsync($"GetSmartLink", contentPost).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // On a 2xx status the body's own ErrorCode is kept, so a failure reported by
                    // the server can still arrive with a nonzero code.
                    smartLinkResponse = JsonConvert.DeserializeObject<GetSmartLinkResponse>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    smartLinkResponse = new GetSmartLinkResponse() { ErrorCode = 7002, ErrorMessage = "Server error:" + response.StatusCode };
                }
            }

            return smartLinkResponse;
        }

        public static async Task SetValuesFromSmartLink(string smartLinkId, string alias, TELMELINAppViewModel telmelinAppViewModel)
        {
            telmelinAppViewModel.IsBusy = true;
            try
            {
                long parsedSmartLinkId = 0;
                // A null or empty id leaves the id at 0, so the lookup depends on Alias. For
                // example, "123" sends 123, while "12a" throws before any request and ends in the
                // catch below.
                if (!string.IsNullOrEmpty(smartLinkId) && !long.TryParse(smartLinkId, out parsedSmartLinkId))
                {
                    throw new Exception("invalid smartlink");
                }
                SmartLinkRequest request = new SmartLinkRequest()
                {
                    SmartLinkId = parsedSmartLinkId,
                    Alias = alias
                };
                GetSmartLinkResponse smartLinkResponse = await GetSmartLink(request);
                // A deleted team is treated like an error code and takes the "Invalid Code" path.
                if (smartLinkResponse.ErrorCode == 0 && smartLinkResponse.Team.Status != (int)VipCodeRelationshipStatus.Deleted)
                {
                    telmelinAppViewModel.SmartLinkId = smartLinkResponse.SmartLink.SmartLinkId.ToString();
                    // VipCodeId is nullable. When it is absent, the view model keeps the value it
                    // already had.
                    if (smartLinkResponse.SmartLink.VipCodeId != null)
                    {
                        telmelinAppViewModel.VipCodeId = smartLinkResponse.SmartLink.VipCodeId.Value;
                    }
                    // get first agent with brand
                    AgentDetailDTO agentDetailWithBrand = null;
                    if (smartLinkResponse.Agents != null)
                    {
                        // Picks the first entry in server order whose IsBrandable is true. If
                        // there is none, the name fields stay unchanged and null is passed to
                        // SetBranding.
                        agentDetailWithBrand = smartLinkResponse.Agents.Where(a => a.IsBrandable == true).FirstOrDefault();
                        if (agentDetailWithBrand != null)
                        {
                            telmelinAppViewModel.RealEstateAgentFirstName = agentDetailWithBrand.FirstName;
                            telmelinAppViewModel.RealEstateAgentLastName = agentDetailWithBrand.LastName;
                        }
                    }
                    // get first lo with brand
                    LoanOfficerDetailDTO loanOfficerWithBrand = null;
                    if (smartLinkResponse.LoanOfficers != null)
                    {
                        loanOfficerWithBrand = smartLinkResponse.LoanOfficers.Where(a => a.IsBrandable == true).FirstOrDefault();
                        if (loanOfficerWithBrand != null)
                        {
                            telmelinAppViewModel.LoanOfficerFirstName = loanOfficerWithBrand.FirstName;
                            telmelinAppViewModel.LoanOfficerLastName = loanOfficerWithBrand.LastName;
                        }
                    }
                    //get first affinlities with brand
                    AffinityDTO affinityWithBrand = null;
                    if (smartLinkResponse.Affinities != null)
                    {
                        affinityWithBrand = smartLinkResponse.Affinities.Where(a => a.IsBrandable == true).FirstOrDefault();
                        if (affinityWithBrand != null)
                        {
                            telmelinAppViewModel.AffinityFirstName = affinityWithBrand.FirstName;
                            telmelinAppViewModel.AffinityLastName = affinityWithBrand.LastName;
                        }
                    }

                    telmelinAppViewModel.TeamId = smartLinkResponse.Team.TeamID;

                    // Runs after the name fields are set and uses the same three picks, so the
                    // images come from the people whose names were shown.
                    SetBranding(agentDetailWithBrand, loanOfficerWithBrand, affinityWithBrand, telmelinAppViewModel);

                    telmelinAppViewModel.RegistrationRequired = smartLinkResponse.SmartLink.RegistrationRequired;
                    // A missing PhoneRequired is treated as not required.
                    telmelinAppViewModel.PhoneNumberRequired = smartLinkResponse.SmartLink.PhoneRequired.HasValue ? smartLinkResponse.SmartLink.PhoneRequired.Value : false;
                    telmelinAppViewModel.UserCameFromSmartLink = true;
                    Analytics.TrackEvent("SetValuesFromSmartLink Success", new Dictionary<string, string> {
                        { "userAppGuid", telmelinAppViewModel.UserAppGUID.ToString() },
                        { "smartLinkId", smartLinkId ?? string.Empty },
                        { "alias", alias }
                    });
                }
                else
                {
                    // Reached for any nonzero ErrorCode, including 7002 from GetSmartLink, and for
                    // a deleted team. The ErrorCode test comes first, so Team is not read on the
                    // error path, where it can be null.
                    Analytics.TrackEvent("SetValuesFromSmartLink Error", new Dictionary<string, string> {
                            { "userAppGuid", telmelinAppViewModel.UserAppGUID.ToString() },
                            { "ErrorCode", smartLinkResponse.ErrorCode.ToString() },
                            { "ErrorMessage", smartLinkResponse.ErrorMessage },
                            { "smartLinkId", smartLinkId ?? string.Empty }
                        });
                    //SmartLink not found
                    //inactive codes
                    telmelinAppViewModel.SignUpVipCodeErrorMessage = "Invalid Code";
                    telmelinAppViewModel.InitDataErrorMessage = "Invalid Code";
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging, so the caller gets no signal and no
                // "Invalid Code" message is set. View model fields assigned before the throw keep
                // their new values.
                Crashes.TrackError(ex, new Dictionary<string, string> {
                        { "userAppGuid", telmelinAppViewModel.UserAppGUID.ToString() },
                        { "smartLinkId", smartLinkId ?? string.Empty }
                    });
                ConnectivityInsights.TrackEvents(telmelinAppViewModel.UserAppGUID.ToString(), "SetValuesFromSmartLink Exception");
            }
        }

        /// <summary>
        /// Fills three image slots in the order agent, loan officer, affinity, skipping absent
        /// picks so that later ones move up.
        /// </summary>
        static void SetBranding(AgentDetailDTO mainREA, LoanOfficerDetailDTO mainLO, AffinityDTO mainAffinity, TELMELINAppViewModel telmelinAppViewModel)
        {
            List<string> imageUrls = new List<string>();

            //brand user with main REA if main REA set
            if (mainREA != null && mainREA.EntityRoleId != CRMEntityClient.UndefinedAgentEntityRoleId)
            {
                // An agent with the undefined entity role is left out of the images, even though
                // its name was already copied to the view model.
                imageUrls.Add(mainREA.PhotoURL);
            }
            if (mainLO != null)
            {
                imageUrls.Add(mainLO.PhotoURL);
            }
            if (mainAffinity != null)
            {
                imageUrls.Add(mainAffinity.PhotoURL);
            }

            // Slots follow list position. With no agent but a loan officer, the loan officer's
            // photo fills the first slot. An empty URL blanks its own slot without shifting the
            // later ones.
            telmelinAppViewModel.FirstBrandingImage = imageUrls.Count >= 1 && !string.IsNullOrEmpty(imageUrls[0]) ? imageUrls[0] : "";
            telmelinAppViewModel.SecondBrandingImage = imageUrls.Count >= 2 && !string.IsNullOrEmpty(imageUrls[1]) ? imageUrls[1] : "";
            telmelinAppViewModel.ThirdBrandingImage = imageUrls.Count >= 3 && !string.IsNullOrEmpty(imageUrls[2]) ? imageUrls[2] : "";

            // Each Show flag repeats the matching slot test above. For example, the list ["a", ""]
            // shows the first image and hides the second and third.
            telmelinAppViewModel.ShowFirstBrandingImage = imageUrls.Count >= 1 && !string.IsNullOrEmpty(imageUrls[0]) ? true : false;
            telmelinAppViewModel.ShowSecondBrandingImage = imageUrls.Count >= 2 && !string.IsNullOrEmpty(imageUrls[1]) ? true : false;
            telmelinAppViewModel.ShowThirdBrandingImage = imageUrls.Count >= 3 && !string.IsNullOrEmpty(imageUrls[2]) ? true : false;
        }
    }
}
