/*
 * Runs the startup step that, when given Branch link data, restores or keeps the app-wide view
 * model, opens an analytics session, applies smart link or team values, logs the link parameters
 * and the install activity, saves the model and then sets the main page to either the web app page
 * or the sign-in page. All methods read and write the static App.telmelinAppViewModel, which is
 * swapped for a deserialized copy when one is stored in Application.Current.Properties. Session
 * creation is guarded by a static flag, so an overlapping call skips it. Without Branch data the
 * page only hides the loading image.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriTo.ViewModels;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Newtonsoft.Json;

using AnalyticsDAL;
using SmartLinksDAL;
using CRMEntityDAL;
using VipCodesDAL;
using CommonDTO;

using LanbeZo.Helpers;

namespace EvriTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitDataPage : ContentPage
    {
        /// <summary>
        /// Link data for this launch; it stays null when the parameterless constructor is used, and
        /// then OnAppearing only hides the loading image.
        /// </summary>
        private BranchIOInitData branchIOInitData;
        /// <summary>
        /// Static, so it is shared by every instance of this page; it is true while
        /// CreateSessionAndInitializeUserAppGuid runs, and a call made meanwhile returns at once
        /// without waiting.
        /// </summary>
        private static bool _sessionIsGettingCreated;

        public InitDataPage()
        {
            InitializeComponent();

            // The binding context is the view model object that exists at construction; if
            // OnAppearing later assigns a deserialized model to App.telmelinAppViewModel, this
            // page's bindings keep referring to the earlier object.
            BindingContext = App.telmelinAppViewModel;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML and binding context are set up
        /// before the link data is stored.
        /// </summary>
        public InitDataPage(BranchIOInitData branchIOInitData) : this()
        {
            this.branchIOInitData = branchIOInitData;
        }

        /// <summary>
        /// Errors from any step, including those after an await, reach the outer catch; IsBusy is
        /// cleared at the end on both the success and the failure path.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                /* INIT DATA */
                if (branchIOInitData != null)
                {
                    // The loading image is shown only when the launch came from a Branch link.
                    App.telmelinAppViewModel.ShowSyveNexLoadingImage = branchIOInitData.CameFromBranchLink;

                    App.telmelinAppViewModel.IsBusy = true;

                    TELMELINAppViewModel tempTelmelinAppViewModel = null;

                    // A stored copy of the view model is kept as a JSON string; when it
                    // deserializes to null, the first-run branch below runs instead.
                    if (Application.Current.Properties.ContainsKey("TELMELINAppViewModel"))
                    {
                        tempTelmelinAppViewModel = JsonConvert.DeserializeObject<TELMELINAppViewModel>(Application.Current.Properties["TELMELINAppViewModel"] as string);
                        
                        if (tempTelmelinAppViewModel != null)
                        {
                            #region INIT AND GET SESSION OBJECT WITH TEAM ID.

                            // The restored model replaces the global one before the session step,
                            // so the session checks read the stored timestamps and GUIDs.
                            App.telmelinAppViewModel = tempTelmelinAppViewModel;

                            await CreateSessionAndInitializeUserAppGuid();


                            // Order of precedence: a stored smart link id is used, but only looked
                            // up when no team is known yet; else a stored team id clears the
                            // creating flag; else the smart link id from the Branch data is
                            // applied.
                            if(!String.IsNullOrEmpty(App.telmelinAppViewModel.SmartLinkId))
                            {
                                if(App.telmelinAppViewModel.TeamId == 0)
                                {
                                    await SmartLinkClient.SetValuesFromSmartLink(App.telmelinAppViewModel.SmartLinkId, "", App.telmelinAppViewModel);
                                }
                            }
                            else if(App.telmelinAppViewModel.TeamId > 0)
                            {
                                // IsCreatingSession is set to true in CreateAnalyticsSession, and
                                // this is the only place in this file that clears it, so a later
                                // session can be created.
                                App.telmelinAppViewModel.IsCreatingSession = false;
                            }
                            else if(!string.IsNullOrEmpty(branchIOInitData.SmartLinkId))
                            {
                                await SmartLinkClient.SetValuesFromSmartLink(branchIOInitData.SmartLinkId, "", App.telmelinAppViewModel);
                            }
                            #endregion
                        }
                        else
                        {
                            #region FIRST INIT DATA AND INSERT NEW SESSION.

                            await CreateSessionAndInitializeUserAppGuid();

                            if(!string.IsNullOrEmpty(branchIOInitData.SmartLinkId))
                            {
                                await SmartLinkClient.SetValuesFromSmartLink(branchIOInitData.SmartLinkId, "", App.telmelinAppViewModel);
                            }
                            else if(!String.IsNullOrEmpty(branchIOInitData.TeamIdFromBranch))
                            {
                                await SetValuesFromBranchTeamID(branchIOInitData.TeamIdFromBranch);
                            }

                            // The flag is cleared in finally, so this second call runs again;
                            // SessionLastInteraction was just set, so the GUID is not reset and
                            // CreateAnalyticsSession acts only if the GUID is still empty and no
                            // creation is flagged.
                            await CreateSessionAndInitializeUserAppGuid();
                            #endregion
                        }
                    }
                    else
                    {
                        // With no stored model the current global model is used as-is, and here
                        // the smart link alias is passed along with the id.
                        await CreateSessionAndInitializeUserAppGuid();

                        if (!String.IsNullOrEmpty(branchIOInitData.SmartLinkId))
                        {
                            await SmartLinkClient.SetValuesFromSmartLink(branchIOInitData.SmartLinkId, branchIOInitData.CurrSmartLinkAlias, App.telmelinAppViewModel);
                        }
                        else if (!String.IsNullOrEmpty(branchIOInitData.TeamIdFromBranch))
                        {
                            await SetValuesFromBranchTeamID(branchIOInitData.TeamIdFromBranch);
                        }
                    }

                    // Fallback after the branches above: with no team yet and an alias present the
                    // link is looked up by alias even if the id is empty; otherwise, with no
                    // stored credentials and a link id, the link values are applied again.
                    if(App.telmelinAppViewModel.TeamId <= 0 && !String.IsNullOrEmpty(branchIOInitData.CurrSmartLinkAlias))
                    {
                        await SmartLinkClient.SetValuesFromSmartLink(branchIOInitData.SmartLinkId, branchIOInitData.CurrSmartLinkAlias, App.telmelinAppViewModel);
                    }
                    else if (String.IsNullOrEmpty(App.telmelinAppViewModel.UserName) && String.IsNullOrEmpty(App.telmelinAppViewModel.Password) && !String.IsNullOrEmpty(branchIOInitData.SmartLinkId))
                    {
                        await SmartLinkClient.SetValuesFromSmartLink(branchIOInitData.SmartLinkId,
                            branchIOInitData.CurrSmartLinkAlias, App.telmelinAppViewModel);
                    }

                    // Set to true here and turned off again only in the sign-in navigation branch
                    // below.
                    App.telmelinAppViewModel.ShowSignInForm = true;

                    App.telmelinAppViewModel.SetUIElementsForTeam();
                    // Send branch log.
                    try
                    {
                        // Each dictionary is sent in batches; an exception from the first call
                        // skips the second and is only logged, so startup continues.
                        ReportParameters(branchIOInitData.InstallParams, "InstallParams");
                        ReportParameters(branchIOInitData.SessionParams, "SessionParams");
                    }
                    catch (Exception ex)
                    {
                        // UserAppGUID is nullable; a null value turns into an empty string here.
                        Dictionary<string, string> userAppGuidParams = new Dictionary<string, string> { { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() } };
                        Crashes.TrackError(ex, userAppGuidParams);
                    }

                    // Runs before the save below, so the install-done flag it may set is
                    // persisted.
                    await ReportAppInstallActivity();

                    App.SaveTELMELINAppViewModel();

                    App.telmelinAppViewModel.IsBusy = false;

                    #region NAVIGATION

                    try
                    {

                        // A share id from the session parameters takes precedence over one from
                        // the install parameters.
                        if (!string.IsNullOrEmpty(branchIOInitData.SessionShareAppId))
                        {
                            App.telmelinAppViewModel.ShareAppId = branchIOInitData.SessionShareAppId;
                        }
                        else if (!string.IsNullOrEmpty(branchIOInitData.InstallShareAppId))
                        {
                            App.telmelinAppViewModel.ShareAppId = branchIOInitData.InstallShareAppId;
                        }

                        // With stored credentials the user is marked logged in and sent to the web
                        // app page; a session listing id is copied first so that page can use it.
                        if (!String.IsNullOrEmpty(App.telmelinAppViewModel.UserName) && !String.IsNullOrEmpty(App.telmelinAppViewModel.Password))
                        {
                            App.telmelinAppViewModel.IsLoggedIn = true;

                            if (!String.IsNullOrEmpty(branchIOInitData.SessionListingID))
                            {
                                App.telmelinAppViewModel.ListingID = branchIOInitData.SessionListingID;
                                Application.Current.MainPage = new EvriTo.Views.TELMELINWebAppPage();
                            }
                            else if (!branchIOInitData.CameFromOnResume)
                            {
                                Application.Current.MainPage = new EvriTo.Views.TELMELINWebAppPage();
                            }
                            else
                            {
                                Application.Current.MainPage = new EvriTo.Views.TELMELINWebAppPage();
                            }
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(branchIOInitData.SessionListingID))
                            {
                                App.telmelinAppViewModel.ListingID = branchIOInitData.SessionListingID;
                                Application.Current.MainPage = new EvriTo.Views.TELMELINWebAppPage();
                            }
                            else if ((App.telmelinAppViewModel.UserCameFromSmartLink || App.telmelinAppViewModel.UserCameFromVipCode)
                                && ((App.telmelinAppViewModel.RegistrationRequired == false) || !String.IsNullOrEmpty(branchIOInitData.InstallListingID))
                                && App.telmelinAppViewModel.TeamId > 0)
                            {
                                // The install listing id is copied only on resume.
                                if (branchIOInitData.CameFromOnResume)
                                {
                                    App.telmelinAppViewModel.ListingID = branchIOInitData.InstallListingID;
                                }
                                Application.Current.MainPage = new EvriTo.Views.TELMELINWebAppPage();
                            }
                            else if (String.IsNullOrEmpty(App.telmelinAppViewModel.UserName) || String.IsNullOrEmpty(App.telmelinAppViewModel.Password))
                            {
                                // The sign-in page is wrapped in a NavigationPage so it can push
                                // further pages.
                                App.telmelinAppViewModel.ShowSignInForm = false;
                                Application.Current.MainPage = new NavigationPage(new EvriTo.Views.SignInSignUpPage());
                            }
                            else
                            {
                                Application.Current.MainPage = new NavigationPage(new EvriTo.Views.SignInSignUpPage());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Dictionary<string, string> userAppGuidParams = new Dictionary<string, string> { { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() } };
                        Crashes.TrackError(ex, userAppGuidParams);
                    }
                    #endregion
                }
                else
                {
                    App.telmelinAppViewModel.ShowSyveNexLoadingImage = false;
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere outside the two inner try blocks is logged and the user is
                // sent to the sign-in page.
                Dictionary<string, string> userAppGuidParams = new Dictionary<string, string> { { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() } };

                Crashes.TrackError(ex, userAppGuidParams);

                Application.Current.MainPage = new NavigationPage(new EvriTo.Views.SignInSignUpPage());
            }

            App.telmelinAppViewModel.IsBusy = false;
        }


        #region METHODS
        /// <summary>
        /// This method creates the new session is needed, and sets the userAppGuid.
        /// </summary>
        private static async Task CreateSessionAndInitializeUserAppGuid()
        {
            // Idle limit in minutes after which the stored session GUID is discarded.
            int sessionDurationMinutes = 60;

            if (!_sessionIsGettingCreated)
            {
                _sessionIsGettingCreated = true;
                try
                {
                    /*reset the session guid when a new session is needed*/

                    if (!App.telmelinAppViewModel.IsAppUpdated)
                    {
                        App.telmelinAppViewModel.SessionGuid = Guid.Empty;
                        App.telmelinAppViewModel.IsAppUpdated = true;
                    }
                    else if (!App.telmelinAppViewModel.SessionLastInteraction.HasValue)
                    {
                        App.telmelinAppViewModel.SessionGuid = Guid.Empty;
                    }
                    //if the last interaction is older than the session duration we create a new session
                    else if ((DateTime.Now - App.telmelinAppViewModel.SessionLastInteraction.Value).TotalMinutes >= sessionDurationMinutes)
                    {
                        App.telmelinAppViewModel.SessionGuid = Guid.Empty;
                    }

                    // The timestamp is refreshed on each call, so the 60-minute window counts from
                    // the latest launch, and the model is saved right away.
                    App.telmelinAppViewModel.SessionLastInteraction = DateTime.Now;
                    App.SaveTELMELINAppViewModel();

                    // A new GUID is made on each call but stored only when the model has no
                    // UserAppGUID yet.
                    Guid currentUserId = Guid.NewGuid();

                    //Create or update UserAppGUID.
                    if (!App.telmelinAppViewModel.UserAppGUID.HasValue)//user first time in the app
                    {
                        //create new guid, and save this to properties.
                        App.telmelinAppViewModel.UserAppGUID = currentUserId;

                        string eventName = "NEW userAppGUID App.xaml.cs";
                        Dictionary<string, string> eventParams = new Dictionary<string, string>
                        {
                            { "userAppGuid", currentUserId.ToString()}
                        };
                        Analytics.TrackEvent(eventName, eventParams);
                        // The new user GUID is reported both to App Center Analytics and to
                        // ConnectivityInsights.
                        await ConnectivityInsights.TrackEvents(currentUserId.ToString(), eventName);
                        App.SaveTELMELINAppViewModel();
                    }

                    /* create a new analytics session if needed */
                    await CreateAnalyticsSession();
                }
                finally
                {
                    // The flag is cleared on every path, a failed call included, so the next launch
                    // or resume can check the session again.
                    _sessionIsGettingCreated = false;
                }
            }
        }

        /// <summary>
        /// Logs the install activity once per stored model, using the session GUID, so it must run
        /// after the session step.
        /// </summary>
        private async Task ReportAppInstallActivity()
        {
            if (!App.telmelinAppViewModel.ApplicationInstallActivityDone)
            {
                try
                {
                    await AnalyticsClient<HS_AppInstallActivityRequest, HS_AppInstallActivityResponse>.LogActivity(new HS_AppInstallActivityRequest()
                    {
                        ActivityTag = "HS_AppInstallActivity",
                        SessionGuid = App.telmelinAppViewModel.SessionGuid,
                        SmartLinkId = App.telmelinAppViewModel.SmartLinkId
                    });

                    // This is marked done only after LogActivity succeeds, so a failure is retried
                    // on a later launch. The flag is saved at the next SaveTELMELINAppViewModel.
                    App.telmelinAppViewModel.ApplicationInstallActivityDone = true;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Starts an analytics session only when the GUID is null or empty and no creation is
        /// already flagged; afterwards it signs in again with stored credentials if the role id is
        /// positive.
        /// </summary>
        private static async Task CreateAnalyticsSession()
        {
            //validate if anlayticsSession needs to be created.
            //If the guid is missing or empty, then create a new session
            if (!App.telmelinAppViewModel.SessionGuid.HasValue ||
                (App.telmelinAppViewModel.SessionGuid.HasValue && App.telmelinAppViewModel.SessionGuid.Value.Equals(Guid.Empty)))
            {
                if (!App.telmelinAppViewModel.IsCreatingSession)
                {
                    App.telmelinAppViewModel.IsCreatingSession = true;
                    // The client is given the view model itself rather than separate values.
                    await CreateSessionClient.CreateAnalyticsSession(App.telmelinAppViewModel);

                    if (!String.IsNullOrEmpty(App.telmelinAppViewModel.UserName)
                        && !String.IsNullOrEmpty(App.telmelinAppViewModel.Password)
                        && App.telmelinAppViewModel.UserEntityRoleId > 0)
                        {
                        await CRMEntityClient.AuthenticateTELMELINUser(App.telmelinAppViewModel.UserName, App.telmelinAppViewModel.Password, App.telmelinAppViewModel);
                    }
                }
            }
        }


        /* Analytics start*/
        private static void ReportParameters(Dictionary<string, object> branchParams, string eventName)
        {
            // Every batch starts with the user GUID, so each event carries up to six entries.
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString());

            // i counts keys in the current batch and processed counts all keys; for 12 keys events
            // go out after keys 5, 10 and 12, and an empty dictionary sends no event.
            int i = 1;
            int processed = 0;
            foreach (string key in branchParams.Keys)
            {
                processed++;
                // A key named userAppGuid would collide with the entry added above, and a null
                // value would fail on ToString; either exception reaches the caller's catch.
                eventParams.Add(key, branchParams[key].ToString());
                if (i % 5 == 0 || processed == branchParams.Keys.Count)
                {
                    Analytics.TrackEvent(eventName, eventParams);
                    eventParams.Clear();
                    eventParams.Add("userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString());
                    i = 1;
                }
                else
                {
                    i++;
                }
            }
            /* Analytics end*/
        }

        #endregion

        #region TEAM SPECIFIC METHODS
       
        /// <summary>
        /// Loads team values from the Branch team id; a non-numeric or empty string, such as "abc",
        /// becomes 0, while "42" becomes 42.
        /// </summary>
        public async Task SetValuesFromBranchTeamID(string teamIDFromBranch)
        {
            long teamId;
            if (!long.TryParse(teamIDFromBranch, out teamId))
            {
                teamId = 0;
            }

            await CRMEntityClient.SetValuesFromTeam(teamId, App.telmelinAppViewModel);

            // Team links turn off the phone requirement and require registration, which blocks the
            // no-sign-in branch in OnAppearing unless an install listing id exists.
            App.telmelinAppViewModel.PhoneNumberRequired = false;
            App.telmelinAppViewModel.RegistrationRequired = true;
        }

        #endregion
    }
}
