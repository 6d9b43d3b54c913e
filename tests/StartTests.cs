using System;
using System.IO;
using System.Linq;
using EvriTo;
using EvriTo.Views;
using Host;
using Xamarin.Forms;
using Xunit;
using static Tests.TestPhone;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchStartsOnInitDataPageAndRestoresTheSavedViewModel()
        {
            var dataFile = NewDataFile();
            var errors = new StringWriter();
            Console.SetError(errors);
            Launch(dataFile: dataFile);
            Assert.IsType<InitDataPage>(Phone.Get(() => Phone.App.MainPage));
            Assert.Contains("appcenter: started Analytics, Crashes", errors.ToString());
            WaitForPage<SignInSignUpPage>();

            Run(() =>
            {
                ViewModel.FirstName = "Ann";
                App.SaveTELMELINAppViewModel();
            });
            Until(() => File.ReadAllText(dataFile).Contains("Ann"));

            Launch(dataFile: dataFile);
            Assert.Equal("Ann", Phone.Get(() => ViewModel.FirstName));

            // Made again in the same process after a resume, the app starts as it did at first.
            WaitForPage<SignInSignUpPage>();
            Command("open https://links.example/a");
            Phone.Launch(null);
            WaitForPage<SignInSignUpPage>();

            // A saved view model that cannot be read, and a link the deep-link service refuses.
            File.WriteAllText(dataFile, "{\"TELMELINAppViewModel\":\"{\"}");
            Launch("links.example/other", dataFile);
            WaitForPage<SignInSignUpPage>();
        }

        [Fact]
        public void DeepLinkParametersReachInitDataPageAndRoutingEndsOnTheSignInPage()
        {
            Launch("https://links.example/promo?smart_link_id=7&l=L1&share=S1&team_id=3");
            var initData = Phone.Get(() => Phone.App.MainPage);
            var data = Field<BranchIOInitData>(initData, "branchIOInitData");
            Assert.Equal("7", data.SmartLinkId);
            Assert.Equal("L1", data.SessionListingID);
            Assert.Equal("S1", data.SessionShareAppId);
            Assert.Equal("3", data.TeamIdFromBranch);
            Assert.Equal("promo", data.SessionId);
            Assert.True(data.CameFromBranchLink);
            Assert.True(Phone.Get(() => ((IElementController)initData).Descendants().OfType<Image>().Single().IsVisible));
            // A listing in the link opens the web app page.
            WaitForPage<TELMELINWebAppPage>();

            // Resumed from a link the smart link service cannot answer: the sign-in page.
            Command("open https://links.example/other?smart_link_id=8");
            var signIn = WaitForPage<SignInSignUpPage>();

            // A link the deep-link service refuses: a new sign-in page.
            Command("open links.example/other");
            Until(() => Phone.ShownPages[0] is SignInSignUpPage page && page != signIn);
        }
    }
}
