/*
 * Asks the analytics service for version information by posting the stored session app version id
 * and the given platform to "appversion/get". AppVersionRequest is the JSON body and
 * AppVersionResponse is the reply shape. A non-success status and a thrown exception both produce
 * a response with AppVersionId 0. The exception is sent to crash tracking rather than rethrown, so
 * callers can check that id instead of catching errors.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanbeZo.Helpers;
using System.Net.Http.Headers;
using Microsoft.AppCenter.Crashes;

namespace AnalyticsDAL
{
    public class AppVersionClient
    {
        public async static Task<AppVersionResponse> GetAppVersion(string platform)
        {
            AppVersionResponse appVersionResponse = new AppVersionResponse();

            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(Settings.AnalyticsAPI_URL);
                    client.DefaultRequestHeaders.Accept
                           .Add(new MediaTypeWithQualityHeaderValue("application/json")); //ACCEPT header
                    

                    // The version id comes from settings rather than from a parameter, so the
                    // server sees whatever version the current session has stored.
                    AppVersionRequest request = new AppVersionRequest()
                    {
                        AppVersionId = Settings.Session_AppVersion,
                        Platform = platform

                    };

                    var content = new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage httpResponse = await client.PostAsync("appversion/get", content);
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        string stringResult = await httpResponse.Content.ReadAsStringAsync();
                        appVersionResponse = JsonConvert.DeserializeObject<AppVersionResponse>(stringResult);
                    }
                    else
                        appVersionResponse = new AppVersionResponse() { AppVersionId = 0};
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                appVersionResponse = new AppVersionResponse() { AppVersionId = 0 };
            }

            return appVersionResponse;

        }

    }

    internal class AppVersionRequest
    {
        public AppVersionRequest()
        {
        }

        public long AppVersionId { get; set; }
        public string Platform { get; set; }
    }

    /// <summary>
    /// Reply shape that Newtonsoft fills by property name, and also the failure value, where only
    /// AppVersionId is set to 0.
    /// </summary>
    public class AppVersionResponse
    {
        public AppVersionResponse()
        {
        }

        public long AppVersionId { get; set; }
        public DateTime InsertDate { get; set; }
        public string Version { get; set; }
        public string ReleaseMessage { get; set; }
        public string ReleaseMessageTitle { get; set; }
        public bool UpdateRequired { get; set; }
    }
}
