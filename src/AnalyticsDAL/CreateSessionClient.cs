/*
 * Opens an analytics session and stores it on the app view model. CreateAnalyticsSession calls
 * CreateSession with the view model's user app GUID, and CreateSession posts a JSON
 * CreateSessionRequest to "session/create". A non-success status or a thrown exception becomes an
 * error response rather than an exception. On success the session GUID and the local start time
 * are copied back, and IsCreatingSession is cleared whether or not a session was obtained. The
 * remaining classes are plain JSON request and reply shapes.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanbeZo.Helpers;
using System.Net.Http.Headers;
using Microsoft.AppCenter.Crashes;
using EvriTo.ViewModels;

namespace AnalyticsDAL
{
    public class CreateSessionClient
    {
        public async static Task CreateAnalyticsSession(TELMELINAppViewModel telmelinAppViewModel)
        {
            try
            {
                CreateSessionResponse createSessionResponse = await CreateSession(telmelinAppViewModel.UserAppGUID);

                // A reply parsed from the server that carries no error code keeps the int default
                // 0 and passes, while the client-made failures 7001 and 7002 are skipped.
                if (createSessionResponse.ErrorCode <= 0)
                {
                    // A reply without a usable session id deserializes to Guid.Empty, and that
                    // case leaves the view model's session fields untouched.
                    if (createSessionResponse.SessionGuid != null && createSessionResponse.SessionGuid != Guid.Empty)
                    {
                        telmelinAppViewModel.SessionGuid = createSessionResponse.SessionGuid;
                        telmelinAppViewModel.SessionStartedDate = DateTime.Now;
                    }

                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // Placed after the try/catch so the flag is reset on success, on error codes and after
            // a caught exception alike.
            telmelinAppViewModel.IsCreatingSession = false;

        }

        public async static Task<CreateSessionResponse> CreateSession(Guid? userAppGUID)
        {

            CreateSessionResponse createSessionResponse = new CreateSessionResponse();

            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(Settings.AnalyticsAPI_URL);
                    client.DefaultRequestHeaders.Accept
                           .Add(new MediaTypeWithQualityHeaderValue("application/json")); //ACCEPT header



                    // ApplicationGUID is always sent as Guid.Empty, so only the user app GUID and
                    // the stored version id vary between calls.
                    CreateSessionRequest createSessionRequest = new CreateSessionRequest()
                    {
                        UserAppGUID = userAppGUID,
                        ApplicationGUID = Guid.Empty,
                        AppVersionId = Settings.Session_AppVersion

                    };

                    var content = new StringContent(JsonConvert.SerializeObject(createSessionRequest), System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage httpResponse = await client.PostAsync("session/create", content);
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        string stringResult = await httpResponse.Content.ReadAsStringAsync();
                        createSessionResponse = JsonConvert.DeserializeObject<CreateSessionResponse>(stringResult);
                    }
                    else
                        createSessionResponse = new CreateSessionResponse() { ErrorCode = 7002, ErrorMessage = "Server error:" + httpResponse.StatusCode };
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Concatenating the exception calls its ToString, so the message includes the
                // exception type, its message and its stack trace.
                createSessionResponse = new CreateSessionResponse() { ErrorCode = 7001, ErrorMessage = "Client side error:" + ex };
            }

            return createSessionResponse;
        }
    }

    public class HS_AppInstallActivityRequest
    {
        public string ActivityTag { get; set; }
        public Guid? SessionGuid { get; set; }
        public string SmartLinkId { get; set; }

        public HS_AppInstallActivityRequest()
        {
        }
    }

    public class HS_AppInstallActivityResponse
    {

        public HS_AppInstallActivityResponse()
        {
        }
    }

    public class HS_VipCodeEnteredActivityRequest
    {
        public HS_VipCodeEnteredActivityRequest()
        {
        }

        public Guid? SessionGuid { get; set; }
        public string ActivityTag { get; set; }
        public string VipCodeStr { get; set; }
        public bool IsVipCodeValid { get; set; }
    }

    public class HS_VipCodeEnteredActivityResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        public HS_VipCodeEnteredActivityResponse()
        {
        }
    }

    internal class CreateSessionRequest
    {
        public CreateSessionRequest()
        {
        }

        public Guid? UserAppGUID { get; set; }
        public Guid? ApplicationGUID { get; set; }
        public long AppVersionId { get; set; }
    }

    /// <summary>
    /// ErrorCode is 0 unless the server sends one or CreateSession sets 7001 or 7002, and
    /// CreateAnalyticsSession treats any value of 0 or below as success.
    /// </summary>
    public class CreateSessionResponse
    {
        public Guid SessionGuid { get; set; }
        public long? AppVersionId { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        public CreateSessionResponse()
        {
        }
    }
}
