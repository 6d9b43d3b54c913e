using System.IO;
using System.Linq;
using AnalyticsDAL;
using EvriTo.Views;
using Host;
using LanbeZo.Helpers;
using Xunit;
using static Tests.TestPhone;

namespace Tests
{
    /// <summary>
    /// The jobs that go through the company's services, here their stand-in.
    /// </summary>
    public class ServiceTests
    {
        const string Photo = "https://photos.example/Circled/EntityRoleID/";

        static string WebAppUrl => Phone.Get(() => ViewModel.TELMELINWebAppURL);

        static string SendVipCode(string code)
        {
            Until(() => ViewModel.AskForVipCode);
            Command("type Vip Code = " + code);
            Command("tap Send");
            Until(() => !ViewModel.IsBusy);
            return Phone.Get(() => ViewModel.SignUpVipCodeErrorMessage);
        }

        static string SignIn(string user, string password)
        {
            Command("tap Login");
            Command("type Username/Email = " + user);
            Command("type Password = " + password);
            Command("tap Log In");
            Until(() => !ViewModel.IsBusy);
            return Phone.Get(() => ViewModel.SignInErrorMessage);
        }

        static void Register(string email)
        {
            Command("type First Name = Eve");
            Command("type Last Name = Stone");
            Command("type Email = " + email);
            Command("type Create Password = Password1");
            Command("type Phone = 555 123 4567");
            Command("tap Register");
        }

        [Fact]
        public void StartUpRoutingAppliesTheSmartLinkOrTheLinkTeam()
        {
            Launch("https://links.example/lakeside?smart_link_id=1", services: true);
            var first = WaitForPage<TELMELINWebAppPage>();
            Assert.StartsWith("https://webapp.example/?TeamId=1&VipCodeId=11&sguid=", WebAppUrl);
            Assert.Equal(("Alice", "Larry", "Pat", Photo + "201"), Phone.Get(() => (ViewModel.RealEstateAgentFirstName, ViewModel.LoanOfficerFirstName, ViewModel.AffinityFirstName, ViewModel.FirstBrandingImage)));
            var (session, user) = Phone.Get(() => (ViewModel.SessionGuid, ViewModel.UserAppGUID));
            lock (Services.Store)
            {
                Assert.Contains(Services.Store.Sessions, s => s.SessionGuid == session && s.UserAppGUID == user);
            }

            // Opened again: routed again, but the install is recorded once.
            Command("open https://links.example/lakeside?smart_link_id=1");
            Until(() => Phone.ShownPages[0] is TELMELINWebAppPage page && page != first);
            lock (Services.Store)
            {
                Assert.Single(Services.Store.Activities, a => (string)a["ActivityTag"] == "HS_AppInstallActivity" && (string)a["SmartLinkId"] == "1");
            }

            Launch("https://links.example/t?team_id=2", services: true);
            WaitForPage<SignInSignUpPage>();
            Assert.Equal((2L, true, false, "Lena"), Phone.Get(() => (ViewModel.TeamId, ViewModel.RegistrationRequired, ViewModel.PhoneNumberRequired, ViewModel.LoanOfficerFirstName)));

            // Saved with a smart link and no team: the team comes back from the saved link.
            var dataFile = NewDataFile();
            File.WriteAllText(dataFile, "{\"TELMELINAppViewModel\":\"{\\\"SmartLinkId\\\":\\\"1\\\"}\"}");
            Launch(dataFile: dataFile, services: true);
            WaitForPage<TELMELINWebAppPage>();
            Assert.Equal((1L, "Alice"), Phone.Get(() => (ViewModel.TeamId, ViewModel.RealEstateAgentFirstName)));
        }

        [Fact]
        public void VipCodeBrandsThePageOrSaysItIsInvalid()
        {
            LaunchToSignIn(services: true);
            Assert.Equal("Enter a valid VIPCode.", SendVipCode(""));
            Assert.Equal("Invalid Code", SendVipCode("NOPE"));
            Assert.Equal("Invalid Code", SendVipCode("gone3"));
            Assert.Null(SendVipCode(" join2 "));
            Assert.Contains("[First Name]", Phone.Get(Phone.Screen));
            Assert.Contains("<image: " + Photo + "402>", Phone.Get(Phone.Screen));

            LaunchToSignIn(services: true);
            SendVipCode("OPEN1");
            WaitForPage<TELMELINWebAppPage>();
            Assert.StartsWith("https://webapp.example/?TeamId=1&VipCodeId=11&sguid=", WebAppUrl);
            lock (Services.Store)
            {
                Assert.Contains(Services.Store.Activities, a => (string)a["ActivityTag"] == "HS_VipCodeEnteredActivity" && (string)a["VipCodeStr"] == "OPEN1" && (bool)a["IsVipCodeValid"]);
            }
        }

        [Fact]
        public void SignInReachesTheWebAppOrSaysWhyNot()
        {
            LaunchToSignIn(services: true);
            Assert.Equal("UserName/Email, Password required", SignIn("", ""));
            Assert.Equal("Invalid userName/password", SignIn("ann@example.com", "wrong"));
            Assert.Equal("It looks like you have multiple user accounts. Please contact support.", SignIn("cat@example.com", "Password1"));
            Assert.Equal("Something went wrong. Please contact support.", SignIn("fay@example.com", "Password1"));
            Assert.Equal("It looks like you have multiple teams. Please contact support.", SignIn("ben@example.com", "Password1"));

            LaunchToSignIn(services: true);
            Assert.Equal("It looks like you don't have a team. Please contact support.", SignIn("dan@example.com", "Password1"));

            LaunchToSignIn(services: true);
            SignIn(" ANN@example.com ", "Password1");
            WaitForPage<TELMELINWebAppPage>();
            Assert.StartsWith("https://webapp.example/?Bguid=a1a1a1a1-0000-4000-8000-000000000101&sguid=", WebAppUrl);
        }

        [Fact]
        public void SignUpRegistersAndSignsInOrOffersLoginForAnEmailInUse()
        {
            Launch("https://links.example/hillside?smart_link_id=2", services: true);
            WaitForPage<SignInSignUpPage>();
            Register("eve@example.com");
            WaitForPage<TELMELINWebAppPage>();
            var eve = Services.Store.Users.Single(u => u.Email == "eve@example.com");
            Assert.Equal(new[] { 2L }, eve.TeamIds);
            Assert.StartsWith("https://webapp.example/?Bguid=" + eve.EntityRoleGuid + "&sguid=", WebAppUrl);

            Command("web logout");
            WaitForPage<SignInSignUpPage>();
            SignIn("eve@example.com", "Password1");
            WaitForPage<TELMELINWebAppPage>();
            Assert.StartsWith("https://webapp.example/?Bguid=" + eve.EntityRoleGuid, WebAppUrl);

            Launch("https://links.example/hillside?smart_link_id=2", services: true);
            WaitForPage<SignInSignUpPage>();
            Register("ann@example.com");
            Until(() => Count("sheet: Email already in use. Please login or use other email (Cancel) (Login) (Need help?)") == 1);
            Command("answer Login");
            Until(() => ViewModel.ShowSignInForm);

            Command("tap Create Account");
            Command("tap Register");
            Until(() => Count("sheet: Email already in use") == 2);
            Command("answer Need help?");
            Until(() => Count("open: mailto:support@app.example?subject=") == 1);
            Assert.Equal("", Phone.Get(() => ViewModel.Password));
        }

        [Fact]
        public void ForgotPasswordSendsTheMailOrSaysWhyNot()
        {
            LaunchToSignIn(services: true);
            Command("tap Login");
            Command("tap Forgot Password?");
            WaitForPage<ForgotPasswordPage>();
            Command("tap Send");
            Assert.Equal("Email or username not recognized.", Phone.Get(() => ViewModel.ForgotPasswordErrorMessage));

            Command("type Username or Email = nobody@example.com");
            Assert.Equal("", Phone.Get(() => ViewModel.ForgotPasswordErrorMessage));
            Command("tap Send");
            Until(() => ViewModel.ForgotPasswordErrorMessage == "Failed to send email.");

            Command("type Username or Email = ann@example.com");
            Command("tap Send");
            WaitForPage<SendForgotPasswordPage>();
            Assert.Contains("ann@example.com", Phone.Get(Phone.Screen));
            Command("tap Close");
            WaitForPage<SignInSignUpPage>();
        }

        [Fact]
        public void LoginResponseFromTheWebAppAppliesTheTeam()
        {
            LaunchToSignIn(services: true);
            Run(() => Phone.App.MainPage = new TELMELINWebAppPage());
            WaitForPage<TELMELINWebAppPage>();
            Command("web LoginResponse:{\"ErrorCode\":0,\"TELMELINAuthentication\":{\"FirstName\":\"Ann\",\"EntityRoleGuid\":\"a1a1a1a1-0000-4000-8000-000000000101\"},\"Team\":{\"TeamID\":1}}");
            Assert.Equal((true, "Ann", 1L, "Alice", "Larry", Photo + "401"), Phone.Get(() => (ViewModel.IsLoggedIn, ViewModel.FirstName, ViewModel.TeamId,
                ViewModel.RealEstateAgentFirstName, ViewModel.LoanOfficerFirstName, ViewModel.ThirdBrandingImage)));
        }

        [Fact]
        public void BrandingFillsTheImageSlotsByTheRules()
        {
            (string, string, string, bool, bool, bool) Slots() => Phone.Get(() => (ViewModel.FirstBrandingImage, ViewModel.SecondBrandingImage, ViewModel.ThirdBrandingImage,
                ViewModel.ShowFirstBrandingImage, ViewModel.ShowSecondBrandingImage, ViewModel.ShowThirdBrandingImage));

            // The first brandable agent, loan officer and partner, in that order.
            Launch("https://links.example/lakeside?smart_link_id=1", services: true);
            WaitForPage<TELMELINWebAppPage>();
            Assert.Equal((Photo + "201", Photo + "301", Photo + "401", true, true, true), Slots());

            // The agent with the skipped role id takes no slot; a loan officer with no photo keeps
            // a hidden one.
            LaunchToSignIn(services: true);
            SendVipCode("JOIN2");
            Assert.Equal(("", Photo + "402", "", false, true, false), Slots());

            // A team with no agent: its loan officer comes first.
            Launch("https://links.example/t?team_id=4", services: true);
            WaitForPage<SignInSignUpPage>();
            Assert.Equal((Photo + "304", "", "", true, false, false), Slots());
        }

        [Fact]
        public void AppVersionGivesTheNewestAndWhetherAnUpdateIsRequired()
        {
            Launch(services: true);
            var newest = AppVersionClient.GetAppVersion("Android").Result;
            Assert.Equal((5L, "1.2.0", false), (newest.AppVersionId, newest.Version, newest.UpdateRequired));

            Settings.Session_AppVersion = 3;
            Assert.True(AppVersionClient.GetAppVersion("Android").Result.UpdateRequired);
            Assert.Equal(0, AppVersionClient.GetAppVersion("Tizen").Result.AppVersionId);
        }

        [Fact]
        public void WithTheServicesDownSignInAndVipCodesFail()
        {
            LaunchToSignIn(services: true);
            Services.Stop().Wait();
            Assert.Equal("Invalid userName/password", SignIn("ann@example.com", "Password1"));
            Command("tap Create Account");
            Assert.Equal("Invalid Code", SendVipCode("OPEN1"));
        }
    }
}
