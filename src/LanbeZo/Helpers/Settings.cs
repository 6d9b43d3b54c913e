/*
 * Reports the device's connectivity state to App Center analytics and keeps service base addresses
 * and a session version number in persistent key-value settings. TrackEvents first sends the
 * current connection types and bandwidths as one event. It then probes two hosts in turn and sends
 * one event per host, all three under the same event name and user GUID. Each Settings property
 * reads its key from CrossSettings.Current and falls back to a fixed default when nothing is
 * stored under that key; its setter writes under the same key.
 */
using System;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace LanbeZo.Helpers
{
    public class ConnectivityInsights
    {
        /// <summary>
        /// Sends three events named connectivityEventName that differ only in their property keys,
        /// so the keys are what tell them apart. The second and third events each wait for two
        /// reachability checks that run one after another.
        /// </summary>
        public static async Task TrackEvents(string userAppGUID, string connectivityEventName)
        {
            string bandWidths = "";
            foreach (var item in Plugin.Connectivity.CrossConnectivity.Current.Bandwidths)
            {
                // Each entry is followed by "|", so two entries A and B give "A|B|" and an empty
                // collection gives an empty string; the connection types below follow the same
                // pattern.
                bandWidths += item.ToString() + "|";
            }

            string connectionTypes = "";
            foreach (var conType in Plugin.Connectivity.CrossConnectivity.Current.ConnectionTypes)
            {
                connectionTypes += conType.ToString() + "|";
            }

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(connectivityEventName,
                    new Dictionary<string, string> {
                        {"userAppGuid", userAppGUID},
                        {"IsConnected", Plugin.Connectivity.CrossConnectivity.Current.IsConnected.ToString()},
                        {"Bandwidths", bandWidths },
                        {"ConnectionTypes", connectionTypes }
                    });

            // Each check gets a 5000 ms timeout, and the remote check targets port 80. Because
            // both are awaited in order, the second event goes out only after both checks finish.
            bool googleIsReachable = await Plugin.Connectivity.CrossConnectivity.Current.IsReachable("https://google.com", 5000);
            bool googleIsRemoteReachable = await Plugin.Connectivity.CrossConnectivity.Current.IsRemoteReachable("https://google.com", 80 , 5000);

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(connectivityEventName,
                    new Dictionary<string, string> {
                        {"userAppGuid", userAppGUID},
                        {"Google_IsReachable", googleIsReachable.ToString()},
                        {"Google_IsRemoteReachable", googleIsRemoteReachable.ToString() }
                    });

            // Runs the same pair of checks against the second host and reports them under keys
            // with a different prefix.
            bool bubblesIsReachable = await Plugin.Connectivity.CrossConnectivity.Current.IsReachable("https://links.example/bubbles", 5000);
            bool bubblesIsRemoteReachable = await Plugin.Connectivity.CrossConnectivity.Current.IsRemoteReachable("https://links.example/bubbles", 80, 5000);

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(connectivityEventName,
                    new Dictionary<string, string> {
                        {"userAppGuid", userAppGUID},
                        {"bubbles_IsReachable", bubblesIsReachable.ToString()},
                        {"bubbles_IsRemoteReachable", bubblesIsRemoteReachable.ToString() }
                    });
        }
        
    }
    /// <summary>
    /// Every property is static and goes through AppSettings, so one stored value is shared by all
    /// callers and persists in the platform settings store.
    /// </summary>
    public static class Settings
    {
        #region Constants
        /// <summary>
        /// A default is returned only while no value is stored under the matching key below. Once a
        /// setter has run, the stored value is returned, even if it equals the default.
        /// </summary>
        private static readonly int Session_AppVersion_Default = 4;
        private static readonly string VipCodeAPI_URL_Default = "https://vipcodeapi.example/";
        private static readonly string SmartLinkAPI_URL_Default = "https://smartlinkapi.example/";
        private static readonly string CRMEntityAPI_URL_Default = "https://crmentityapi.example/";
        private static readonly string TELMELINWebApp_URL_Default = "https://webapp.example/";
        private static readonly string AnalyticsAPI_URL_Default = "https://analyticsapi.example/api/";
       
        // Key string constants
        private const string Session_AppVersion_Key = "Session_AppVersion_Key";
        private const string VipCodeAPI_URL_Key = "VipCodeAPI_URL_Key";
        private const string SmartLinkAPI_URL_Key = "SmartLinkAPI_URL_Key";
        private const string CRMEntityAPI_URL_Key = "CRMEntityAPI_URL_Key";
        private const string TELMELINWebApp_URL_Key = "TELMELINWebApp_URL_Key";
        private const string AnalyticsAPI_URL_Key = "AnalyticsAPI_URL_Key";
        #endregion

        /// <summary>
        /// Get Cross Settings object
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                // CrossSettings.Current is fetched on each access instead of being held in a
                // field.
                return CrossSettings.Current;
            }
        }

        public static string VipCodeAPI_URL
        {
            get
            {
                // Before any write, this returns VipCodeAPI_URL_Default. After the setter stores a
                // value, later reads return that value instead.
                return AppSettings.GetValueOrDefault<string>(VipCodeAPI_URL_Key, VipCodeAPI_URL_Default);

            }
            set
            {
                // Writes under the same key the getter reads, so the next read returns this value;
                // the other URL properties below follow the same pattern with their own keys and
                // defaults.
                AppSettings.AddOrUpdateValue(VipCodeAPI_URL_Key, value);
            }
        }

        public static string SmartLinkAPI_URL
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(SmartLinkAPI_URL_Key, SmartLinkAPI_URL_Default);

            }
            set
            {
                AppSettings.AddOrUpdateValue(SmartLinkAPI_URL_Key, value);
            }
        }

        public static string CRMEntityAPI_URL
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(CRMEntityAPI_URL_Key, CRMEntityAPI_URL_Default);

            }
            set
            {
                AppSettings.AddOrUpdateValue(CRMEntityAPI_URL_Key, value);
            }
        }

        public static string TELMELINWebApp_BaseURL
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(TELMELINWebApp_URL_Key, TELMELINWebApp_URL_Default);

            }
            set
            {
                AppSettings.AddOrUpdateValue(TELMELINWebApp_URL_Key, value);
            }
        }

        public static string AnalyticsAPI_URL
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(AnalyticsAPI_URL_Key, AnalyticsAPI_URL_Default);

            }
            set
            {
                AppSettings.AddOrUpdateValue(AnalyticsAPI_URL_Key, value);
            }
        }

        /// <value>The session App version.</value>
        public static int Session_AppVersion
        {
            get
            {
                // Returns 4, the default above, until a value is stored under
                // Session_AppVersion_Key.
                return AppSettings.GetValueOrDefault<int>(Session_AppVersion_Key, Session_AppVersion_Default);

            }
            set
            {
                AppSettings.AddOrUpdateValue(Session_AppVersion_Key, value);
            }
        }
    }
}
