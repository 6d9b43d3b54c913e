/*
 * Tests the sign-in and sign-up page by launching the app fresh, driving it with typed and tapped
 * commands, and reading the view model back through Phone.Get. Between them, the tests check that
 * the tabs switch the form and swap the header colours, that the terms link opens and closes its
 * page, and that logging in offline raises the connection alert. They also check that the terms
 * text wraps within a set width and that each sign-up rule gives its message. ShowSignUpForm is
 * the shared setup that brings the sign-up form into view.
 */
using System.Linq;
using EvriTo.CustomLayouts;
using EvriTo.Renderers;
using EvriTo.Views;
using Host;
using Xamarin.Forms;
using Xunit;
using static Tests.TestPhone;

namespace Tests
{
    public class SignInSignUpTests
    {
        /// <summary>
        /// The sign-up form, as a valid code or link shows it.
        /// </summary>
        static SignInSignUpPage ShowSignUpForm()
        {
            // A launch with no link raises the VIP-code prompt, so the flag is cleared only once
            // it has become true; this leaves the sign-up form in view.
            var page = LaunchToSignIn();
            Until(() => ViewModel.AskForVipCode);
            Run(() => ViewModel.AskForVipCode = false);
            return page;
        }

        [Fact]
        public void TabsSwitchTheFormsAndSwapTheHeaderColours()
        {
            LaunchToSignIn();
            // Both colours are read before any tap, so the swap after each tap can be checked
            // against them.
            var selected = Phone.Get(() => ViewModel.Selected_TextColor);
            var notSelected = Phone.Get(() => ViewModel.NotSelected_TextColor);

            Command("tap Login");
            Assert.True(Phone.Get(() => ViewModel.ShowSignInForm));
            // Tapping Login swaps the two colours, so the selected colour now holds the old
            // unselected one.
            Assert.Equal(notSelected, Phone.Get(() => ViewModel.Selected_TextColor));
            Assert.Equal(selected, Phone.Get(() => ViewModel.NotSelected_TextColor));
            Assert.Contains("(Log In)", Phone.Get(Phone.Screen));

            Command("tap Create Account");
            Assert.False(Phone.Get(() => ViewModel.ShowSignInForm));
            // Tapping Create Account swaps the colours back to where they started.
            Assert.Equal(selected, Phone.Get(() => ViewModel.Selected_TextColor));
        }

        [Fact]
        public void TermsOfUseOpensThePrivacyAddressAndCloseReturns()
        {
            ShowSignUpForm();
            Command("tap terms of use");
            var terms = WaitForPage<TOU_PrivacyPolicyPage>();
            // Single fails the test if the terms page holds no web view or more than one.
            var webView = Phone.Get(() => ((IElementController)terms).Descendants().OfType<HybridWebView>().Single());
            Assert.Equal("https://webapp.example/privacy?source=native", Phone.Get(() => webView.Uri));

            Command("tap Close");
            WaitForPage<SignInSignUpPage>();
        }

        [Fact]
        public void LogInOfflineSaysThereIsNoConnection()
        {
            LaunchToSignIn();
            Command("tap Login");
            // The page's connectivity alert waits 100 ms after the page is made, or the last alert.
            System.Threading.Thread.Sleep(150);
            // Going offline only after that delay lets the alert fire from the offline state.
            Command("offline");
            Until(() => Output.ToString().Contains("alert: No internet connection found: Please try again later."));
            Command("tap Log In");
            // The count of 2 is the alert shown on going offline plus the one raised by the tap.
            Until(() => Count("alert: No internet connection found") == 2);
            // The failed login must not leave the page busy.
            Assert.False(Phone.Get(() => ViewModel.IsBusy));
        }

        [Fact]
        public void WrapLayoutStartsANewLineForWordsThatDoNotFit()
        {
            var page = ShowSignUpForm();
            var terms = Phone.Get(() => ((IElementController)page).Descendants().OfType<WrapLayout>().First());
            // Laying out at 200 wide forces the words onto more than one line.
            Run(() => terms.Layout(new Rectangle(0, 0, 200, 400)));
            // Empty labels are skipped so that only words are checked.
            var words = Phone.Get(() => terms.Children.Where(c => ((Label)c).Text != "").ToList());

            Assert.Equal(0, Phone.Get(() => words[0].Y));
            Assert.True(Phone.Get(() => words.Last().Y) > 0);
            // No word may reach past the 200-unit width.
            Assert.All(words, w => Assert.True(w.X + w.Width <= 200));
            Assert.True(Phone.Get(() => terms.Height) > Phone.Get(() => words.Last().Y));
        }

        [Fact]
        public void SignUpRulesGiveTheirMessages()
        {
            ShowSignUpForm();
            // Each call types all five fields over the last call's values, taps Register, and
            // returns the error text.
            string Register(string firstName, string lastName, string email, string password, string phone)
            {
                Command("type First Name = " + firstName);
                Command("type Last Name = " + lastName);
                Command("type Email = " + email);
                Command("type Create Password = " + password);
                Command("type Phone = " + phone);
                Command("tap Register");
                return Phone.Get(() => ViewModel.SignUpErrorMessage);
            }
            // Fifty-one characters is one past the 50-character limit.
            var name51 = new string('a', 51);

            // With every field empty, the four required messages are joined with commas; phone is
            // not required until it is switched on further down.
            Assert.Equal("First Name required, Last Name required, UserName/Email required, Password required", Register("", "", "", "", ""));
            Assert.Equal("First Name should be 50 characters or less, Last Name should be 50 characters or less", Register(name51, name51, "ann@example.com", "Password1", ""));
            Assert.Equal("Email is not valid", Register("Ann", "Lee", "ann.example.com", "Password1", ""));
            // Ninety-five letters plus the 12 characters of "@example.com" make 107, which is past
            // the 100 limit.
            Assert.Equal("Email should be 100 characters or less", Register("Ann", "Lee", new string('a', 95) + "@example.com", "Password1", ""));
            // A long name with no at-sign is refused at once.
            var check = System.Threading.Tasks.Task.Run(() => Register("Ann", "Lee", new string('a', 40), "Password1", ""));
            // Running on its own task lets a check that never ends fail the test after 10 seconds
            // instead of hanging it.
            Assert.True(check.Wait(10000), "the email check did not end");
            Assert.Equal("Email is not valid", check.Result);
            // A one-letter name and a four-letter top-level domain make a valid email.
            Assert.Equal("Password must: \n-Contain one lower case letter\n-Contain one upper case letter\n-Contain at least 8 characters\n-And be less than 50 characters",
                Register("Ann", "Lee", "a@mail.example", "12345678", ""));
            // "(555) 123" holds 6 digits, which is fewer than the 10 needed.
            Assert.Equal("Phone should be 10 or more digits", Register("Ann", "Lee", "ann@example.com", "Password1", "(555) 123"));

            // With the phone number required, an empty phone gives its own message.
            Run(() => ViewModel.PhoneNumberRequired = true);
            Assert.Equal("Phone required", Register("Ann", "Lee", "ann@example.com", "Password1", ""));
        }
    }
}
