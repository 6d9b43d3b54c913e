/*
 * Tests the web-app page and the pages around it by setting view model state on the phone and
 * reading back what the app did. OpenWebApp sets up state and shows a new web-app page in one
 * phone-thread step, then returns the address the page built. Other tests send web messages as
 * "web" commands and check that they change the login state. The rest cover the menu's Settings,
 * Home and Sign Out, saving addresses on the settings page, and the error page's text and colour.
 */
using System;
using System.Linq;
using EvriTo.Views;
using Host;
using LanbeZo.Helpers;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xunit;
using static Tests.TestPhone;

namespace Tests
{
    public class WebAppTests
    {
        /// <summary>
        /// The setup and the new page run together on the phone, so the page is made only after the
        /// state it reads is set.
        /// </summary>
        static string OpenWebApp(Action arrange)
        {
            Run(() =>
            {
                arrange();
                Phone.App.MainPage = new TELMELINWebAppPage();
            });
            WaitForPage<TELMELINWebAppPage>();
            return Phone.Get(() => ViewModel.TELMELINWebAppURL);
        }

        [Fact]
        public void WebAppAddressFollowsItsThreeCasesAndAsksForLocation()
        {
            LaunchToSignIn();
            // The session guid from the launch appears in every address below.
            var session = Phone.Get(() => ViewModel.SessionGuid);
            var guid = Guid.NewGuid();

            // In the first case a role guid is set, so the address carries Bguid, the listing, the
            // session and the share id.
            Assert.Equal("https://webapp.example/?Bguid=" + guid + "&l=L9&sguid=" + session + "&share=S9", OpenWebApp(() =>
            {
                ViewModel.EntityRoleGuid = guid;
                ViewModel.ListingID = "L9";
                ViewModel.ShareAppId = "S9";
            }));
            // The listing id is cleared once the address has used it.
            Assert.Equal("", Phone.Get(() => ViewModel.ListingID));
            // Opening the page asks for location, which the phone grants.
            Assert.Equal(PermissionStatus.Granted, CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location).Result);

            // In the second case the guid is empty and the user came from a VIP code with
            // registration not required, so TeamId and VipCodeId go into the address.
            Assert.Equal("https://webapp.example/?TeamId=4&VipCodeId=12&sguid=" + session, OpenWebApp(() =>
            {
                ViewModel.EntityRoleGuid = Guid.Empty;
                ViewModel.UserCameFromVipCode = true;
                ViewModel.TeamId = 4;
                ViewModel.VipCodeId = 12;
                ViewModel.RegistrationRequired = false;
            }));

            // The state from the last setup carries over, so requiring registration alone drops
            // the address to just the session guid.
            Assert.Equal("https://webapp.example/?sguid=" + session, OpenWebApp(() => ViewModel.RegistrationRequired = true));
        }

        [Fact]
        public void WebAppMessagesChangeTheAppState()
        {
            LaunchToSignIn();
            OpenWebApp(() => { });

            Command("web LoginRequest:{\"UserName\":\"ann\",\"Password\":\"pw1\",\"EntityRoleId\":41}");
            // The role id is read back as a long, hence 41L.
            Assert.Equal(("ann", "pw1", 41L), Phone.Get(() => (ViewModel.UserName, ViewModel.Password, ViewModel.UserEntityRoleId)));

            Command("web CreateAccountRequest:{\"UserName\":\"bea\",\"Password\":\"pw2\",\"FirstName\":\"Bea\",\"LastName\":\"Ray\",\"Phone\":\"5551234567\",\"TeamID\":6,\"LoanOfficerEntityRoleID\":7,\"RealEstateAgentEntityRoleID\":8}");
            Assert.Equal(("bea", "pw2", "Bea", "Ray", "5551234567", 6L, 7L, 8L), Phone.Get(() => (ViewModel.UserName, ViewModel.Password, ViewModel.FirstName, ViewModel.LastName,
                ViewModel.Phone, ViewModel.TeamId, ViewModel.LoanOfficerEntityRoleId, ViewModel.RealEstateAgentEntityRoleId)));

            var guid = Guid.NewGuid();
            // A response with error code 0 sets the role id and guid and marks the user as logged
            // in.
            Command("web CreateAccountResponse:{\"ErrorCode\":0,\"EntityRoleID\":42,\"EntityRoleGuid\":\"" + guid + "\"}");
            Assert.Equal((42L, guid, true), Phone.Get(() => (ViewModel.UserEntityRoleId, ViewModel.EntityRoleGuid, ViewModel.IsLoggedIn)));

            Command("web logout");
            WaitForPage<SignInSignUpPage>();
            // Logging out returns to sign-in and clears the login, the credentials and both guids.
            Assert.Equal((false, "", "", Guid.Empty, (Guid?)Guid.Empty), Phone.Get(() => (ViewModel.IsLoggedIn, ViewModel.UserName, ViewModel.Password, ViewModel.EntityRoleGuid, ViewModel.SessionGuid)));
        }

        [Fact]
        public void MenuOpensSettingsGoesHomeAndSignsOut()
        {
            LaunchToSignIn();
            Run(() =>
            {
                // The login flag is set before the main page is made.
                ViewModel.IsLoggedIn = true;
                Phone.App.MainPage = new TELMELINMainPage();
            });
            // The menu's parent is the main page, which is kept to tell it apart from the one Home
            // makes.
            var main = WaitForPage<MenuPage>().Parent;
            WaitForPage<TELMELINWebAppPage>();

            Command("tap Settings");
            WaitForPage<SettingsPage>();
            // Going back from Settings returns to the web app.
            Command("back");
            WaitForPage<TELMELINWebAppPage>();

            Command("tap Home");
            // Home replaces the main page with a new instance rather than reusing the old one.
            Until(() => Phone.App.MainPage is TELMELINMainPage page && page != main);

            Command("tap Sign Out");
            WaitForPage<SignInSignUpPage>();
            Assert.False(Phone.Get(() => ViewModel.IsLoggedIn));
        }

        [Fact]
        public void SettingsPageShowsAndSavesTheServiceAddresses()
        {
            LaunchToSignIn();
            Run(() => Phone.App.MainPage = new NavigationPage(new SettingsPage()));
            WaitForPage<SettingsPage>();
            // The screen lists each setting as its name in brackets followed by its value.
            Assert.Contains("[CRMEntityAPI_URL] https://crmentityapi.example/", Phone.Get(Phone.Screen));
            Assert.Contains("[AnalyticsAPI_URL] https://analyticsapi.example/api/", Phone.Get(Phone.Screen));

            Command("type TELMELINWebApp_BaseURL = https://web.example/app/");
            Command("type VipCodeAPI_URL = https://vip.example/");
            Command("tap Save");
            // Only the two typed addresses change on Save; the smart link address keeps its value.
            Assert.Equal(("https://web.example/app/", "https://vip.example/", "https://smartlinkapi.example/"), (Settings.TELMELINWebApp_BaseURL, Settings.VipCodeAPI_URL, Settings.SmartLinkAPI_URL));
        }

        [Fact]
        public void ErrorPageShowsItsMessageInTheTextColour()
        {
            LaunchToSignIn();
            Run(() => Phone.App.MainPage = new ErrorPage());
            var page = WaitForPage<ErrorPage>();
            var label = Phone.Get(() => ((IElementController)page).Descendants().OfType<Label>().Single());
            Assert.Equal("We can't determine who you are.... please try again later.", Phone.Get(() => label.Text));
            // The message label takes the view model's default text colour.
            Assert.Equal(Phone.Get(() => ViewModel.Default_TextColor), Phone.Get(() => label.TextColor));
        }
    }
}
