/*
 * Starts the app, restores a saved view model, and turns Branch deep-link data into a
 * BranchIOInitData that InitDataPage receives. The constructor reads the view model back from the
 * same property key that SaveTELMELINAppViewModel writes. On resume the app starts a Branch
 * session with itself as the callback target. Branch then calls either InitSessionComplete, which
 * parses the last-referring and first-referring parameters and may replace the main page, or
 * SessionRequestError, which logs the error and falls back to sign-in. State is shared through
 * statics: the view model, the last parsed init data and the cameFromOnResume flag.
 */
using System;
using System.Collections.Generic;
using BranchXamarinSDK;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using EvriTo.ViewModels;
using EvriTo.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using LanbeZo.Helpers;

namespace EvriTo
{
    /// <summary>
    /// Install* members come from Branch's first-referring (install) dictionary. SmartLinkId,
    /// TeamIdFromBranch and the Session* members come from the last-referring (session) dictionary.
    /// NonBranchLink can come from either.
    /// </summary>
    public class BranchIOInitData
    {
        public string SmartLinkId { get; set; }
        
        //InstallParams...
        internal Dictionary<string, object> InstallParams;
        public string InstallSmartLinkId { get; internal set; }
        public string InstallListingID { get; internal set; }
        public string InstallShareAppId { get; internal set; }

        //UserAppParams..
        public string TeamIdFromBranch { get; internal set; }

        //UserSmartParams
        public string NonBranchLink { get; internal set; }
        public string CurrSmartLinkAlias { get; internal set; }
       
        //SessionParams
        public string InstallId { get; internal set; }
        public string SessionId { get; internal set; }
        public string SessionListingID { get; internal set; }
        public string SessionShareAppId { get; internal set; }
        public  Dictionary<string, object> SessionParams { get; internal set; }

        public bool CameFromOnResume { get; internal set; }
        public bool CameFromBranchLink { get; internal set; }



    }
    public partial class App : Application, IBranchBUOSessionInterface
    {
        /// <summary>
        /// Nullable flag, set to false by the constructor, OnSleep and CloseSessionComplete, and to
        /// true after construction, OnStart and OnResume.
        /// </summary>
        static bool? constructorDone;
        private static TELMELINAppViewModel _telmelinAppViewModel;

        public static TELMELINAppViewModel telmelinAppViewModel
        {
            // Creates the view model on first read, so callers get null only if null was assigned
            // through the setter.
            get
            {
                if (_telmelinAppViewModel == null)
                {
                    _telmelinAppViewModel = new TELMELINAppViewModel();
                }
                return _telmelinAppViewModel;
            }
            set
            {
                _telmelinAppViewModel = value;
            }
        }

        /// <summary>
        /// Stores the whole view model as JSON under "TELMELINAppViewModel", the key the constructor
        /// restores from. Callers cannot await the save.
        /// </summary>
        public static async void SaveTELMELINAppViewModel()
        {
            Application.Current.Properties["TELMELINAppViewModel"] = JsonConvert.SerializeObject(telmelinAppViewModel);
            await Application.Current.SavePropertiesAsync();
        }

        public App()
        {

            constructorDone = false;
            cameFromOnResume = false;
            try
            {
                InitializeComponent();
              
                if (Application.Current.Properties.ContainsKey("TELMELINAppViewModel"))
                {
                    telmelinAppViewModel = JsonConvert.DeserializeObject<TELMELINAppViewModel>(Application.Current.Properties["TELMELINAppViewModel"] as string);
                    // A creating-session flag saved during an earlier run would otherwise carry
                    // into this launch.
                    telmelinAppViewModel.IsCreatingSession = false;
                }

                if (!cameFromOnResume)
                {
                    // In a new process _branchIOInitData is still null here, because only
                    // InitSessionComplete assigns it.
                    MainPage = new InitDataPage(_branchIOInitData);

                }

                constructorDone = true;
            }
            catch (Exception)
            {
                // A stored view model that cannot be read still leaves the app a page to start from.
                MainPage = new InitDataPage(_branchIOInitData);
            }
        }

        /// <summary>
        /// Analytics and Crashes are started here, and the TrackEvent and TrackError calls below
        /// report through them.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("android={android-app-secret};" +
                  "ios={ios-app-secret};",
                  typeof(Analytics), typeof(Crashes));

            constructorDone = true;
        }

        protected override void OnSleep()
        {
                constructorDone = false;

        }

        protected override void OnResume()
        {
            Branch branch = Branch.GetInstance();

            Branch.Debug = false;
            constructorDone = true;
       
            // Set before InitSession so the callback, and the BranchIOInitData built in it, see
            // that this session came from a resume.
            cameFromOnResume = true;
            
               // Passes this App as the IBranchBUOSessionInterface, so Branch answers through
               // InitSessionComplete or SessionRequestError.
               branch.InitSession(this);

        }

        public void InitSessionComplete(BranchUniversalObject buo, BranchLinkProperties blp)
        {
            try
            {
                Branch branch = Branch.GetInstance();

                Branch.Debug = false;

                // Last-referring params describe the link that opened this session;
                // first-referring params describe the link behind the install.
                var sessionParams = branch.GetLastReferringParams();
                var installParams = branch.GetFirstReferringParams();

                _branchIOInitData = GetParametersFromBranchIO(sessionParams, installParams);


                // The page is replaced on a fresh launch, or on a resume that carries a smart link
                // id. A resume with no link keeps the current page.
                if (!cameFromOnResume || !string.IsNullOrEmpty(_branchIOInitData.SmartLinkId))
                {
                    MainPage = new InitDataPage(_branchIOInitData);

                }

            }
            catch (Exception ex)
            {
                // Placeholder id used in reports when no user GUID is available yet.
                string userId = "not set yet";
                if (telmelinAppViewModel != null)
                {
                    if(telmelinAppViewModel.UserAppGUID != null)
                    {
                        userId = telmelinAppViewModel.UserAppGUID.ToString();
                    }

                }
                var crashreport = new Dictionary<string, string>
                    {
                    {"userAppGuid", userId}
                    };
                Crashes.TrackError(ex, crashreport);
                ConnectivityInsights.TrackEvents(userId, "InitSessionComplete Exception");
                // Any failure while reading or parsing Branch data sends the user to sign-in
                // inside a NavigationPage.
                Application.Current.MainPage = new NavigationPage(new SignInSignUpPage());

            }
        }

        private static BranchIOInitData _branchIOInitData;
        /// <summary>
        /// Static, set in OnResume and cleared by the constructor, so a new App instance in the same
        /// process starts as a fresh launch.
        /// </summary>
        private static Boolean cameFromOnResume;

        /// <summary>
        /// Keys are compared case-insensitively, so "Smart_Link_Id" and "smart_link_id" both match.
        /// Values are stored through ToString.
        /// </summary>
        private static BranchIOInitData GetParametersFromBranchIO(Dictionary<string, object> sessionParams, Dictionary<string, object> installParams)
        {
            var retbranchIOInitData = new BranchIOInitData();

            retbranchIOInitData.CameFromOnResume = cameFromOnResume;

            retbranchIOInitData.CameFromBranchLink = false;

            // The install loop runs first, so a +non_branch_link found in the session params
            // overwrites the install value.
            foreach (KeyValuePair<string, object> kvp in installParams)
            {
                //lets go thru the list and see what is there...
                if (kvp.Key.ToUpper() == "SMART_LINK_ID")
                {
                    retbranchIOInitData.InstallSmartLinkId = kvp.Value.ToString();
                }

                if (kvp.Key.ToUpper() == "L")
                {
                    retbranchIOInitData.InstallListingID = kvp.Value.ToString();
                }

                if (kvp.Key.ToUpper() == "SHARE")
                {
                    retbranchIOInitData.InstallShareAppId = kvp.Value.ToString();
                }

                if (kvp.Key.ToLower() == "+non_branch_link")
                {
                    retbranchIOInitData.NonBranchLink = kvp.Value.ToString();
                }


            }
            string installId = "";
            string sessionId = "";
            // "~id" is read only from the session params. InstallId stays an empty string.
            if (sessionParams.TryGetValue("~id", out var tmpId))
            {
                sessionId = tmpId.ToString();
            }
            retbranchIOInitData.InstallId = installId;
            retbranchIOInitData.SessionId = sessionId;
            // CameFromBranchLink becomes true here if a SMART_LINK_ID key is present, or if
            // +clicked_branch_link reads as true.
            foreach (KeyValuePair<string, object> kvp in sessionParams)
            {
                //lets go thru the list and see what is there...
                if (kvp.Key.ToUpper() == "SMART_LINK_ID")
                {
                    retbranchIOInitData.SmartLinkId = kvp.Value.ToString();
                    retbranchIOInitData.CameFromBranchLink = true;
                    // The getter creates the view model if needed, so this assignment does not hit
                    // a null.
                    telmelinAppViewModel.ShowSyveNexLoadingImage = true;
                }

                if (kvp.Key.ToUpper() == "L")
                {
                    retbranchIOInitData.SessionListingID = kvp.Value.ToString();
                   
                }

                if (kvp.Key.ToUpper() == "TEAM_ID")
                {
                    retbranchIOInitData.TeamIdFromBranch = kvp.Value.ToString();
                }

                if (kvp.Key.ToLower() == "+non_branch_link")
                {
                    retbranchIOInitData.NonBranchLink = kvp.Value.ToString();

                }

                if (kvp.Key.ToLower() == "+clicked_branch_link")
                {
                    // A bool true gives ToString "True", which lowercases to "true" and matches. A
                    // numeric 1 matches through "1". False and 0 leave the flag unchanged.
                    if (kvp.Value.ToString().ToLower().Equals("true") || kvp.Value.ToString().Equals("1"))
                    {
                        retbranchIOInitData.CameFromBranchLink = true;
                        telmelinAppViewModel.ShowSyveNexLoadingImage = true;
                    }
                }

                if (kvp.Key.ToUpper() == "SHARE")
                {
                    retbranchIOInitData.SessionShareAppId = kvp.Value.ToString();
                }

                
            }


            // The raw dictionaries are kept as well, so pages can read keys this method does not
            // extract.
            retbranchIOInitData.SessionParams = sessionParams;
            retbranchIOInitData.InstallParams = installParams;
            
            return retbranchIOInitData;
        }

        public void SessionRequestError(BranchError error)
        {
            string userId = "not set yet";

            if (telmelinAppViewModel != null)
            {
                if (telmelinAppViewModel.UserAppGUID != null)
                {
                    userId = telmelinAppViewModel.UserAppGUID.ToString();
                }
            }

            var eventParams = new Dictionary<string, string>
                    {
                     {"userAppGuid", userId}, 
                    { "ErrorCode", error.ErrorCode.ToString() }, 
                    { "ErrorMessage", error.ErrorMessage }
                    };

            Analytics.TrackEvent("SessionRequestError", eventParams);
            ConnectivityInsights.TrackEvents(userId, "SessionRequestError");
            // prevent weird crash...
            if (MainPage.GetType() != typeof(TELMELINWebAppPage))
            {
                // GetType is compared exactly, so only a page of exactly TELMELINWebAppPage type
                // is left in place, not a subclass.
                MainPage = new NavigationPage(new SignInSignUpPage());
            }
            // Cleared on every error so a busy indicator bound to IsBusy does not stay on.
            telmelinAppViewModel.IsBusy = false;

        }
        /// <summary>
        /// Called by Branch when the session closes.
        /// </summary>
        public void CloseSessionComplete()
        {
            constructorDone = false;
        }
    }
}
