/*
 * Posts any request object as JSON to the analytics service's "activity/create" endpoint and
 * returns the reply deserialized as Res. When the status is not a success code, or anything
 * throws, the default of Res is returned instead. Exceptions are reported to App Center crash
 * tracking and are not rethrown, so callers never see an exception from this call.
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
    public class AnalyticsClient<Req, Res>
    {
        public async static Task<Res> LogActivity(Req activity)
        {
            // Stays default (null for reference types, zero or false for value types) unless a
            // success reply is parsed, and that default is what failure returns.
            Res result = default(Res);
            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(Settings.AnalyticsAPI_URL);
                    client.DefaultRequestHeaders.Accept
                           .Add(new MediaTypeWithQualityHeaderValue("application/json")); //ACCEPT header


                    var content = new StringContent(JsonConvert.SerializeObject(activity), System.Text.Encoding.UTF8, "application/json");

                    var httpResponse = await client.PostAsync("activity/create", content);

                    if (httpResponse.IsSuccessStatusCode)
                    {
                        var stringResult = httpResponse.Content.ReadAsStringAsync().Result;
                        // A body that is not valid JSON for Res throws here and lands in the
                        // catch, which leaves result at its default.
                        result = JsonConvert.DeserializeObject<Res>(stringResult);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return result;
        }


    }
}
