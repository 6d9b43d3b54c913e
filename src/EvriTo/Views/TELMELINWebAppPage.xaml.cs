/*
 * Builds the start address for a hybrid web view from the shared App.telmelinAppViewModel, then
 * keeps that model in step with string messages the web content sends back. The constructor picks
 * the query by what the model already holds: an entity role guid, or a team and VIP code pair when
 * the user arrived by smart link or VIP code. It then adds the session guid and any pending
 * listing and share ids, and binds the page to the model. Tagged messages carry JSON for login and
 * account creation, and "logout" resets the model and returns to sign-in. OnAppearing saves the
 * model and, on Android, asks for location permission.
 */
using CRMEntityDAL;
using CRMEntityDTO;
using EvriTo.Renderers;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvriTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TELMELINWebAppPage : ContentPage
    {
        public TELMELINWebAppPage()
        {
            InitializeComponent();

            // The handler only alerts when the connection drops; regaining it does nothing.
            CrossConnectivity.Current.ConnectivityChanged += (sender, args) =>
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    DisplayAlert("No internet connection found", "Please try again later.", "OK");
                }
            };

            RegisterWebAppAction();


            App.telmelinAppViewModel.IsBusy = false;

            // A known entity role guid takes priority over smart link or VIP code data. For
            // example, guid G with ListingID "abc" gives base?Bguid=G&l=abc.
            if (App.telmelinAppViewModel.EntityRoleGuid != Guid.Empty)
            {
                App.telmelinAppViewModel.TELMELINWebAppURL = LanbeZo.Helpers.Settings.TELMELINWebApp_BaseURL + "?Bguid=" + App.telmelinAppViewModel.EntityRoleGuid.ToString();

                AddListingID_IfExists();
            }
            else if ((App.telmelinAppViewModel.UserCameFromSmartLink || App.telmelinAppViewModel.UserCameFromVipCode)
                    && (App.telmelinAppViewModel.TeamId > 0 || App.telmelinAppViewModel.VipCodeId > 0)
                    && (App.telmelinAppViewModel.RegistrationRequired == false
                        || (App.telmelinAppViewModel.RegistrationRequired == true && !string.IsNullOrEmpty(App.telmelinAppViewModel.ListingID))))
            {
                App.telmelinAppViewModel.TELMELINWebAppURL = LanbeZo.Helpers.Settings.TELMELINWebApp_BaseURL + "?TeamId=" + App.telmelinAppViewModel.TeamId.ToString()
                    + "&VipCodeId=" + App.telmelinAppViewModel.VipCodeId.ToString();

                AddListingID_IfExists();
            }
            else
            {
                App.telmelinAppViewModel.TELMELINWebAppURL = LanbeZo.Helpers.Settings.TELMELINWebApp_BaseURL;
            }

            // Only the two branches above add a "?", so the else branch gets "?sguid=". A user
            // with no guid and no team then ends up with base?sguid=S.
            if (App.telmelinAppViewModel.TELMELINWebAppURL.Contains("?"))
            {
                App.telmelinAppViewModel.TELMELINWebAppURL = App.telmelinAppViewModel.TELMELINWebAppURL + "&sguid=" + App.telmelinAppViewModel.SessionGuid;
            }
            else
            {
                App.telmelinAppViewModel.TELMELINWebAppURL = App.telmelinAppViewModel.TELMELINWebAppURL + "?sguid=" + App.telmelinAppViewModel.SessionGuid;
            }

            // Must come after the session guid step, because it always appends with "&" and relies
            // on a query already being present.
            AddShareAppID_IfExists();

            BindingContext = App.telmelinAppViewModel;
        }

        private void RegisterWebAppAction()
        {
            // Each message is a plain string, either "logout" or a tag such as "LoginRequest:"
            // followed by JSON. Every tag is tested by its own if, so a message is handled by
            // whichever prefix it matches.
            hybridWebView.RegisterAction(data =>
            {
                if (data == null)
                {
                    return;
                }

                try
                {
                    if (data == "logout")
                    {
                        // Runs on the main thread because it replaces Application.Current.MainPage
                        // and changes properties the page is bound to.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                App.telmelinAppViewModel.IsLoggedIn = false;
                                App.telmelinAppViewModel.IsBusy = false;
                                App.telmelinAppViewModel.TELMELINWebAppURL = "";
                                App.telmelinAppViewModel.SessionGuid = Guid.Empty;
                                App.telmelinAppViewModel.UserAppGUID = Guid.Empty;
                                App.telmelinAppViewModel.ShowSignInForm = true;
                                App.telmelinAppViewModel.ShareAppId = "";
                                App.telmelinAppViewModel.UserName = "";
                                App.telmelinAppViewModel.Password = "";
                                App.telmelinAppViewModel.EntityRoleGuid = Guid.Empty;
                                // Saving before the page swap means the cleared state is stored,
                                // so signed-out values are not reloaded later.
                                App.SaveTELMELINAppViewModel();
                                Application.Current.MainPage = new NavigationPage(new SignInSignUpPage());
                            }
                            catch (Exception exc)
                            {
                                Crashes.TrackError(exc);
                            }
                        });
                    }

                    if (data.StartsWith("LoginRequest:"))
                    {
                        // The JSON starts right after the tag, so Substring cuts off exactly the
                        // tag length. A malformed payload throws and is reported by the outer
                        // catch.
                        var loginRequest = JsonConvert.DeserializeObject<TELMELINAuthenticationRequest>(data.Substring("LoginRequest:".Length));
                        App.telmelinAppViewModel.UserName = loginRequest.UserName;
                        App.telmelinAppViewModel.Password = loginRequest.Password;
                        App.telmelinAppViewModel.UserEntityRoleId = loginRequest.EntityRoleId;
                    }

                    if (data.StartsWith("LoginResponse:"))
                    {
                        var result = JsonConvert.DeserializeObject<TELMELINAuthenticationResponse>(data.Substring("LoginResponse:".Length));
                        // ErrorCode 0 is the only case treated as a successful login; any other
                        // code or a null result leaves the model unchanged.
                        if (result != null && result.ErrorCode == 0)
                        {
                            App.telmelinAppViewModel.FirstName = result.TELMELINAuthentication.FirstName;
                            App.telmelinAppViewModel.LastName = result.TELMELINAuthentication.LastName;
                            App.telmelinAppViewModel.IsLoggedIn = true;
                            App.telmelinAppViewModel.EntityRoleGuid = result.TELMELINAuthentication.EntityRoleGuid;
                            App.telmelinAppViewModel.Email = result.TELMELINAuthentication.Email;
                            App.telmelinAppViewModel.TeamId = result.Team.TeamID;
                            // Blocks until the team values are copied into the model, so the save
                            // that follows includes them.
                            Task.Run(async () =>
                            {
                                await CRMEntityClient.SetValuesFromTeam(result.Team.TeamID, App.telmelinAppViewModel);
                            }).Wait();
                            App.SaveTELMELINAppViewModel();
                        }
                    }

                    if (data.StartsWith("CreateAccountRequest:"))
                    {
                        // Stores the details entered during sign-up. The matching response message
                        // later adds the ids and marks the user as logged in.
                        var createRequest = JsonConvert.DeserializeObject<CreateTELMELINUserRequest>(data.Substring("CreateAccountRequest:".Length));
                        App.telmelinAppViewModel.UserName = createRequest.UserName;
                        App.telmelinAppViewModel.Password = createRequest.Password;
                        App.telmelinAppViewModel.FirstName = createRequest.FirstName;
                        App.telmelinAppViewModel.LastName = createRequest.LastName;
                        App.telmelinAppViewModel.LoanOfficerEntityRoleId = createRequest.LoanOfficerEntityRoleID;
                        App.telmelinAppViewModel.Phone = createRequest.Phone;
                        App.telmelinAppViewModel.SessionGuid = createRequest.SessionGuid;
                        App.telmelinAppViewModel.SmartLinkId = createRequest.SmartLinkId;
                        App.telmelinAppViewModel.UserName = createRequest.UserName;
                        App.telmelinAppViewModel.VipCodeId = createRequest.VipCodeId;
                        App.telmelinAppViewModel.RealEstateAgentEntityRoleId = createRequest.RealEstateAgentEntityRoleID;
                        App.telmelinAppViewModel.TeamId = createRequest.TeamID;
                    }

                    if (data.StartsWith("CreateAccountResponse:"))
                    {
                        var createResponse = JsonConvert.DeserializeObject<CreateTELMELINUserResponse>(data.Substring("CreateAccountResponse:".Length));
                        // Only a zero ErrorCode records the new account's role ids and saves;
                        // failed responses are ignored.
                        if (createResponse != null && createResponse.ErrorCode == 0)
                        {
                            App.telmelinAppViewModel.UserEntityRoleId = createResponse.EntityRoleID;
                            App.telmelinAppViewModel.EntityRoleGuid = createResponse.EntityRoleGuid;
                            App.telmelinAppViewModel.IsLoggedIn = true;
                            App.SaveTELMELINAppViewModel();
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any exception from parsing or from model updates off the main thread is
                    // reported to App Center Crashes and then dropped, so the web view keeps
                    // running.
                    Crashes.TrackError(exc);
                }
            });
        }

        /// <summary>
        /// Appends with "&amp;", so it is only called after a query has been started. It clears
        /// ListingID so a listing opens once and not on the next page build.
        /// </summary>
        private static void AddListingID_IfExists()
        {
            if (!string.IsNullOrEmpty(App.telmelinAppViewModel.ListingID))
            {
                App.telmelinAppViewModel.TELMELINWebAppURL = App.telmelinAppViewModel.TELMELINWebAppURL + "&l=" + App.telmelinAppViewModel.ListingID;
                App.telmelinAppViewModel.ListingID = "";
            }
        }

        /// <summary>
        /// Clears ShareAppId after use, so a shared link is passed to the web app only once.
        /// </summary>
        private static void AddShareAppID_IfExists()
        {
            if (!string.IsNullOrEmpty(App.telmelinAppViewModel.ShareAppId))
            {
                App.telmelinAppViewModel.TELMELINWebAppURL = App.telmelinAppViewModel.TELMELINWebAppURL + "&share=" + App.telmelinAppViewModel.ShareAppId;
                App.telmelinAppViewModel.ShareAppId = "";
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Saves the model built by the constructor, including the cleared listing and share
            // ids.
            App.SaveTELMELINAppViewModel();

            if (Device.RuntimePlatform == Device.Android)
            {
                try
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                    if (status != PermissionStatus.Granted)
                    {
                        // Shows the explanation only when the platform reports it should, then
                        // asks for permission either way.
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                        {
                            await DisplayAlert("Need location", "This allows us to find homes near you", "OK");
                        }

                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                        //Best practice to always check that the key exists
                        if (results.ContainsKey(Permission.Location))
                            status = results[Permission.Location];
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
