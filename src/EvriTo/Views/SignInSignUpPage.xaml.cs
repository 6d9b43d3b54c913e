/*
 * Drives a combined sign-in, sign-up and VIP code screen whose XAML is bound to the shared
 * App.telmelinAppViewModel, so almost every step reads or writes that one object rather than page
 * fields. The constructor wires an offline alert, builds the terms sentence from word labels and
 * hooks focus handlers that clear error messages. OnAppearing makes sure a user GUID and an
 * analytics session exist and decides whether the VIP code step is asked for. Each button handler
 * checks connectivity, sets IsBusy, validates fields locally and then calls a DAL client. On
 * success it saves the view model and replaces Application.Current.MainPage with
 * TELMELINWebAppPage. Switching between the two forms flips ShowSignInForm and swaps the two
 * header colors together.
 */
using System;
using System.Threading.Tasks;
using EvriTo.CustomLayouts;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvriTo.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SignInSignUpPage : ContentPage
	{
		/// <summary>
		/// Time of the last offline alert. It starts at construction time, so a connectivity change
		/// within the first 100 ms after the page is built shows no alert.
		/// </summary>
		private DateTime connectivityCheck = DateTime.Now;
		public SignInSignUpPage()
		{
			// Must run first: Setup_TOU_UA_PP and SetupFocusedHandlers use named elements such as
			// wlSignIn_TOU_UA_1 and the entries, which this call creates.
			InitializeComponent();
		    CrossConnectivity.Current.ConnectivityChanged += (sender, args) =>
		    {
		        // The alert only runs when the last recorded check is more than 100 ms old and the
		        // device is offline. Each alert moves the recorded time forward.
		        if (connectivityCheck < DateTime.Now.AddMilliseconds(-100) && !CrossConnectivity.Current.IsConnected)
		        {
		            // The time is stored before the alert is shown. With an alert at t=0, an
		            // offline event at t=50 ms fails the test because 0 is not below -50, so it is
		            // skipped; an event at t=150 ms passes because 0 is below 50.
		            connectivityCheck = DateTime.Now;
		            // DisplayAlert is not awaited, so the handler returns at once.
		            DisplayAlert("No internet connection found", "Please try again later.", "OK");
		        }
		    };
            Setup_TOU_UA_PP();

            SetupFocusedHandlers();

            // Because the page binds to the shared view model, the property writes in the handlers
            // below are what update the visible form, errors and busy state.
            BindingContext = App.telmelinAppViewModel;
		}

        protected override async void OnAppearing()
        {
            // A fresh value is made on every appearance but stored only when none is set yet. The
            // events below log the stored value.
            var userAppGUID = Guid.NewGuid();
            // Both null and Guid.Empty count as unset. The first-visit event and the save run only
            // when a new value is stored, so later appearances keep the same GUID.
            if (!App.telmelinAppViewModel.UserAppGUID.HasValue || App.telmelinAppViewModel.UserAppGUID.Equals(Guid.Empty))
            {
                App.telmelinAppViewModel.UserAppGUID = userAppGUID;
                Analytics.TrackEvent("SignInSignUpPage",new System.Collections.Generic.Dictionary<string,string>
                {
                    { "userAppGuid", userAppGUID.ToString() }
                });
                // The save comes after the assignment, so the new GUID is part of what is saved.
                App.SaveTELMELINAppViewModel();
            }
            // IsCreatingSession is set before the await, so an appearance while the call is still
            // running does not start a second session. This method never resets the flag.
            if (App.telmelinAppViewModel.SessionGuid == Guid.Empty && !App.telmelinAppViewModel.IsCreatingSession)
            {
                App.telmelinAppViewModel.IsCreatingSession = true;
                await AnalyticsDAL.CreateSessionClient.CreateAnalyticsSession(App.telmelinAppViewModel);
            }
            // AskForVipCode is recomputed on every appearance. It is true only when the user
            // neither came from a smart link nor has a team set; otherwise it is false.
            if (!App.telmelinAppViewModel.UserCameFromSmartLink && !App.telmelinAppViewModel.TeamIsSet())
            {
                Analytics.TrackEvent("SignInSignUpPage_AskForVipCode",new System.Collections.Generic.Dictionary<string,string>
                {
                    { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() }
                });
                App.telmelinAppViewModel.AskForVipCode = true;
            }
            else
            {
                Analytics.TrackEvent("SignInSignUpPage_DO_NOT_AskForVipCode",new System.Collections.Generic.Dictionary<string,string>
                {
                    { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() }
                });
                App.telmelinAppViewModel.AskForVipCode = false;
            }
            
        }

        private void SetupFocusedHandlers()
        {
            // Each group of entries clears only its own message when focused: sign-in entries
            // clear SignInErrorMessage, sign-up entries clear SignUpErrorMessage and the VIP code
            // entry clears SignUpVipCodeErrorMessage.
            eSignIn_UserNameEmail.Focused += SignInEntry_Focused;
            eSignIn_Password.Focused += SignInEntry_Focused;

            eSignUp_FirstName.Focused += SignUpEntry_Focused;
            eSignUp_LastName.Focused += SignUpEntry_Focused;
            eSignUp_Password.Focused += SignUpEntry_Focused;
            eSignUp_Email.Focused += SignUpEntry_Focused;
            eSignUp_Phone.Focused += SignUpEntry_Focused;

            eSignUp_VipCode.Focused += SignUp_VipCode_Entry_Focused;
        }

        private async void BtnVipCode_Clicked(object sender, EventArgs e)
        {
            // When offline the handler returns before IsBusy is set, so nothing needs resetting on
            // this path.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("No internet connection found", "Please try again later.", "OK");
                return;
            }
            App.telmelinAppViewModel.IsBusy = true;
            // Both sign-up messages are cleared first, so any VIP message present after the server
            // call comes from this attempt.
            App.telmelinAppViewModel.SignUpErrorMessage = null;
            App.telmelinAppViewModel.SignUpVipCodeErrorMessage = null;
            try
            {
                var errorMessage = "";
                // Only the view model's VipCode is checked locally, and only for being null, empty
                // or whitespace; the server call decides everything else.
                if (VipCodeIsValid(out errorMessage))
                {
                    await VipCodesDAL.VipCodeClient.SetValuesFromVipCode(App.telmelinAppViewModel);
                    App.telmelinAppViewModel.IsBusy = false;
                    // A SignUpVipCodeErrorMessage that is non-empty after SetValuesFromVipCode is
                    // how this handler tells a rejected code; in that case it neither navigates
                    // nor changes the form.
                    if (string.IsNullOrEmpty(App.telmelinAppViewModel.SignUpVipCodeErrorMessage))
                    {
                        // Only an explicit false in RegistrationRequired goes straight to the web
                        // app. Null or true shows the registration form instead.
                        if (App.telmelinAppViewModel.RegistrationRequired.HasValue && !App.telmelinAppViewModel.RegistrationRequired.Value)
                        {
                            App.SaveTELMELINAppViewModel();
                            // TELMELINWebAppURL is emptied before the web app page is created.
                            App.telmelinAppViewModel.TELMELINWebAppURL ="";
                            
                            Analytics.TrackEvent("SignInUpPage_BtnVipCode_Clicked_NavigatingToTELMELINWebApp",new System.Collections.Generic.Dictionary<string,string>
                            {
                                { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() }
                            });
                            // Replacing MainPage removes this page together with its navigation
                            // stack.
                            Application.Current.MainPage = new TELMELINWebAppPage();
                        }
                        else
                        {
                            App.SaveTELMELINAppViewModel();
                            // Clearing AskForVipCode ends the VIP step, and the scroll brings the
                            // top of the form back into view.
                            App.telmelinAppViewModel.AskForVipCode = false;
                            
                            Analytics.TrackEvent("SignInUpPage_BtnVipCode_Clicked_CreateUser_Form",new System.Collections.Generic.Dictionary<string,string>
                            {
                                { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() }
                            });
                            await scrollView.ScrollToAsync(0, 0, true);
                        }
                    }
                }
                else
                {
                    App.telmelinAppViewModel.SignUpVipCodeErrorMessage = errorMessage;
                }

                // One check covers both the local validation message and one set by the server
                // call. The code text is wrapped in pipes so leading or trailing spaces stay
                // visible in the logged value.
                if (!string.IsNullOrEmpty(App.telmelinAppViewModel.SignUpVipCodeErrorMessage))
                {
                    Analytics.TrackEvent("SignInUpPage_BtnVipCode_Clicked_InvalidVipCode", new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() },
                        { "VipCode", $"|{eSignUp_VipCode.Text}|" },
                        { "ErrorMessage", App.telmelinAppViewModel.SignUpVipCodeErrorMessage }
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported and swallowed. The IsBusy reset below runs after both
                // the normal path and the catch.
                Crashes.TrackError(ex);
            }
            App.telmelinAppViewModel.IsBusy = false;
        }

        /// <summary>
        /// Returns false with "Enter a valid VIPCode." for a null, empty or whitespace code, and
        /// true with an empty message otherwise.
        /// </summary>
        private bool VipCodeIsValid(out string errorMessage)
        {
            var isValid = false;
            errorMessage = "";
            try
            {
                if (string.IsNullOrWhiteSpace(App.telmelinAppViewModel.VipCode))
                {
                    errorMessage = "Enter a valid VIPCode.";
                    return false;
                }
                isValid = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                errorMessage = "Something went wrong while validating your VIPCode. please try again later.";
                isValid = false;
            }
            return isValid;
        }

        private void Setup_TOU_UA_PP()
        {
            // Each recognizer instance is shared by every word label of its phrase, so tapping any
            // one word of "terms of use" opens the page.
            var termsOfUseTapGestureRecognizer = new TapGestureRecognizer();
            termsOfUseTapGestureRecognizer.Tapped += LblTermsOfUse_Tapped;
            var privacyPolicyTapGestureRecognizer = new TapGestureRecognizer();
            privacyPolicyTapGestureRecognizer.Tapped += LblPrivacyPolicy_Tapped;
            // The sentence is made of one label per word so the WrapLayout can break lines between
            // words. Spaces at the ends of a fragment give empty labels; " and " yields "", "and"
            // and "".
            AddMultipleLabelsToWrapLayout("In creating an account you are accepting the ", wlSignIn_TOU_UA_1, Color.Black);
            AddMultipleLabelsToWrapLayout("terms of use", wlSignIn_TOU_UA_1, Color.FromHex("#2F87D3"), termsOfUseTapGestureRecognizer);
            AddMultipleLabelsToWrapLayout(" and ", wlSignIn_TOU_UA_1, Color.Black);
            AddMultipleLabelsToWrapLayout(" privacy policy.", wlSignIn_TOU_UA_1, Color.FromHex("#2F87D3"), privacyPolicyTapGestureRecognizer);
            AddMultipleLabelsToWrapLayout(" HomeScout is 100% private. Your data is never sold or shared.", wlSignIn_TOU_UA_1, Color.Black);
        }

        private void SignInEntry_Focused(object sender, FocusEventArgs e)
        {
            App.telmelinAppViewModel.SignInErrorMessage = "";
        }

        private void SignUpEntry_Focused(object sender, FocusEventArgs e)
        {
            App.telmelinAppViewModel.SignUpErrorMessage = "";
        }

        private void SignUp_VipCode_Entry_Focused(object sender, FocusEventArgs e)
        {
            App.telmelinAppViewModel.SignUpVipCodeErrorMessage = "";
        }

        /// <summary>
        /// Splits on single spaces and appends one Label per token in order; "terms of use" becomes
        /// three labels. Two spaces in a row give an empty token, which still becomes a label. With
        /// a null recognizer the labels cannot be tapped.
        /// </summary>
        private void AddMultipleLabelsToWrapLayout(string text, WrapLayout wl, Color textColor, TapGestureRecognizer gr = null)
        {
            var textTokens = text.Split(' ');
            foreach (var token in textTokens)
            {
                var label = new Label
                {
                    Text = token,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = textColor
                };
                if (gr != null)
                {
                    label.GestureRecognizers.Add(gr);
                }
                wl.Children.Add(label);
            }
        }

        private void LblLogin_Tapped(object sender, System.EventArgs args)
        {
            DisplayLogin();
        }

        private void LblCreateAccount_Tapped(object sender, System.EventArgs args)
        {
            DisplayCreateAccount();
        }

        /// <summary>
        /// Static because it uses only the shared view model. The sign-up error is always cleared,
        /// but the colors flip only when the form actually changes, so repeated taps do not swap
        /// them back.
        /// </summary>
        private static void DisplayCreateAccount()
        {
            App.telmelinAppViewModel.SignUpErrorMessage = String.Empty;
            if (App.telmelinAppViewModel.ShowSignInForm)
            {
                FlipHeaderColors();
                App.telmelinAppViewModel.ShowSignInForm = false;
            }
        }

        /// <summary>
        /// Swaps the two colors. The selected color stays with the visible form only because every
        /// change of ShowSignInForm, here and in DisplayLogin, comes with exactly one flip.
        /// </summary>
        private static void FlipHeaderColors()
        {
            var selectedTextColor = App.telmelinAppViewModel.Selected_TextColor;
            App.telmelinAppViewModel.Selected_TextColor = App.telmelinAppViewModel.NotSelected_TextColor;
            App.telmelinAppViewModel.NotSelected_TextColor = selectedTextColor;
        }

        private void LblSignIn_ForgotPassword_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The page is pushed onto this page's Navigation stack; errors go to Crashes.
                Navigation.PushAsync(new ForgotPasswordPage());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async void BtnSignIn_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("No internet connection found", "Please try again later.", "OK");
                return;
            }
            // The button is disabled only after the offline check, so the early return leaves it
            // enabled; every later path re-enables it at the end.
            btnSignIn.IsEnabled = false;
            App.telmelinAppViewModel.IsBusy = true;
            try
            {
                var errorMessage = "";
                if (SignInParametersAreValid(out errorMessage))
                {
                    //Trim white spaces in username
                    App.telmelinAppViewModel.UserName = App.telmelinAppViewModel.UserName.Trim();
                    
                    // The same view model object is handed to each client call, and the handler
                    // reads its results, such as TeamIds and SignInErrorMessage, from that object
                    // afterwards.
                    if (await CRMEntityDAL.CRMEntityClient.CredentialsAreValid(App.telmelinAppViewModel.UserName, App.telmelinAppViewModel.Password, App.telmelinAppViewModel))
                    {
                        await CRMEntityDAL.CRMEntityClient.PopulateMatchingTeamIds(App.telmelinAppViewModel.UserEntityRoleId,App.telmelinAppViewModel.SmartLinkId,App.telmelinAppViewModel.VipCode,App.telmelinAppViewModel);
                        if (string.IsNullOrEmpty(App.telmelinAppViewModel.SignInErrorMessage))
                        {
                            // Navigation happens only with exactly one matching team. With zero or
                            // several team ids the handler finishes without navigating and sets no
                            // message of its own.
                            if (App.telmelinAppViewModel.TeamIds.Count == 1)
                            {
                                // The single team's values are loaded into the view model before
                                // it is saved, so the saved state includes them.
                                await CRMEntityDAL.CRMEntityClient.SetValuesFromTeam(App.telmelinAppViewModel.TeamIds[0],
                                    App.telmelinAppViewModel);
                                App.telmelinAppViewModel.IsBusy = false;
                                App.SaveTELMELINAppViewModel();
                                App.telmelinAppViewModel.IsLoggedIn = true;
                                App.telmelinAppViewModel.TELMELINWebAppURL = "";
                                
                                Analytics.TrackEvent("SignInUpPage_BtnSignIn_Clicked_NavigatingToTELMELINWebApp",new System.Collections.Generic.Dictionary<string,string>
                                {
                                    { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() }
                                });
                                Application.Current.MainPage = new TELMELINWebAppPage();
                            }
                        }
                    }
                }
                else
                {
                    // Example: with both fields empty the message is "UserName/Email, Password
                    // required".
                    App.telmelinAppViewModel.SignInErrorMessage = errorMessage;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            btnSignIn.IsEnabled = true;
            App.telmelinAppViewModel.IsBusy = false;
        }

        /// <summary>
        /// Only null or empty counts as missing. Each missing field adds "name, "; at the end the
        /// last two characters are cut and " required" is added, so an empty password alone gives
        /// "Password required".
        /// </summary>
        private bool SignInParametersAreValid(out string errorMessage)
        {
            var isValid = true;
            errorMessage = "";
            if (String.IsNullOrEmpty(App.telmelinAppViewModel.UserName))
            {
                errorMessage += "UserName/Email, ";
                isValid = false;
            }
            if (String.IsNullOrEmpty(App.telmelinAppViewModel.Password))
            {
                errorMessage += "Password, ";
                isValid = false;
            }
            if (!isValid)
            {
                errorMessage = errorMessage.Substring(0, errorMessage.Length - 2) + " required";
            }
            return isValid;
        }

        private async void BtnSignUp_Clicked(object sender, EventArgs e)
        {
            // Disabled before the connectivity check, so the offline path re-enables it itself
            // before returning.
            btnSignUp.IsEnabled = false;
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("No internet connection found", "Please try again later.", "OK");
                btnSignUp.IsEnabled = true;
                return;
            }
            App.telmelinAppViewModel.IsBusy = true;
            try
            {
                App.telmelinAppViewModel.SignUpErrorMessage = "";
                var errorMessage = "";
                if (SignUpParametersAreValid(out errorMessage))
                {
                    var addUserResult = await CRMEntityDAL.CRMEntityClient.RegisterTELMELINUser(App.telmelinAppViewModel);
                    // A result of 15 leads to an action sheet; any other positive result returns
                    // without navigating; zero or a negative value continues to log the new user
                    // in.
                    if(addUserResult == 15)
                    {
                        App.telmelinAppViewModel.IsBusy = false;
                        // IsBusy is cleared before the action sheet is awaited. The sheet's title
                        // carries the message, Cancel does nothing, and a null destruction button
                        // leaves only two choices.
                        var actionSheetResult = await DisplayActionSheet("Email already in use. Please login or use other email", "Cancel", null, "Login", "Need help?");
                        if (actionSheetResult == "Login")
                        {
                            // Switches to the sign-in form; the typed values stay in the view
                            // model.
                            DisplayLogin();
                        }
                        else if (actionSheetResult == "Need help?")
                        {
                            string subject = "HomeScout Registration Inquiry";
                            string toEmail = "support@app.example";
                            var mailtoUri = "mailto:" + toEmail + "?subject=" + subject;
                            // The password is emptied before the save, so the saved view model
                            // holds no password.
                            App.telmelinAppViewModel.Password = "";
                            App.SaveTELMELINAppViewModel();
                            Device.OpenUri(new Uri(mailtoUri));
                        }

                    }
                    else if(addUserResult > 0)
                    {
                        // This path returns early and skips the resets at the end of the method,
                        // so it clears IsBusy and re-enables the button itself.
                        App.telmelinAppViewModel.IsBusy = false;
                        btnSignUp.IsEnabled = true;
                        return;
                    }
                    else
                    {
                        App.telmelinAppViewModel.IsBusy = true;
                        
                        // UserName here is the trimmed email that SignUpParametersAreValid copied
                        // into it, paired with the password just registered.
                        await CRMEntityDAL.CRMEntityClient.AuthenticateTELMELINUser(App.telmelinAppViewModel.UserName, App.telmelinAppViewModel.Password, App.telmelinAppViewModel);
                        App.telmelinAppViewModel.IsBusy = false;
                        App.SaveTELMELINAppViewModel();
                        App.telmelinAppViewModel.IsLoggedIn = true;

                        Analytics.TrackEvent("BtnSignUp_Clicked_NavigatingToTELMELINWebApp",new System.Collections.Generic.Dictionary<string,string>
                        {
                            { "userAppGuid", App.telmelinAppViewModel.UserAppGUID.ToString() }
                        });
                        Application.Current.MainPage = new TELMELINWebAppPage();
                    }
                }
                else
                {
                    App.telmelinAppViewModel.SignUpErrorMessage = errorMessage;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            App.telmelinAppViewModel.IsBusy = false;
            btnSignUp.IsEnabled = true;
        }

        /// <summary>
        /// Does nothing when the sign-in form is already shown; otherwise it flips the colors,
        /// shows the form and scrolls to the top.
        /// </summary>
        private async void DisplayLogin()
        {
            if (!App.telmelinAppViewModel.ShowSignInForm)
            {
                FlipHeaderColors();
                App.telmelinAppViewModel.ShowSignInForm = true;
                await scrollView.ScrollToAsync(0, 0, true);
            }
        }

        /// <summary>
        /// Checks every rule instead of stopping at the first failure, so one message can list
        /// several problems. Example: with an empty first name and a phone of "12-34", which has
        /// four digits, the result is "First Name required, Phone should be 10 or more digits".
        /// </summary>
        private bool SignUpParametersAreValid(out string errorMessage)
        {
            var isValid = true;
            errorMessage = "";
            if (String.IsNullOrEmpty(App.telmelinAppViewModel.FirstName))
            {
                errorMessage += "First Name required, ";
                isValid = false;
            }
            else if (App.telmelinAppViewModel.FirstName.Length > 50)
            {
                errorMessage += "First Name should be 50 characters or less, ";
                isValid = false;
            }
            if (String.IsNullOrEmpty(App.telmelinAppViewModel.LastName))
            {
                errorMessage += "Last Name required, ";
                isValid = false;
            }
            else if (App.telmelinAppViewModel.LastName.Length > 50)
            {
                errorMessage += "Last Name should be 50 characters or less, ";
                isValid = false;
            }
            if (String.IsNullOrEmpty(App.telmelinAppViewModel.Email))
            {
                errorMessage += "UserName/Email required, ";
                isValid = false;
            }
            else
            {   
                //Strip white spaces before verifying
                App.telmelinAppViewModel.Email = App.telmelinAppViewModel.Email.Trim();
                // Each repeated part starts with a character the part before it cannot take, so a
                // failed match does not try every way of splitting the text.
                string emailPattern = "^\\w+(([!#$%&'*+\\-/=?^`{|}~]|\\.(?!\\.))+\\w+)*@\\w+([\\.-]\\w+)*\\.\\w{2,}$";
                // Two dots in a row before the @ fail because of the look-ahead, and the last dot
                // part needs at least two word characters, so a domain ending in a one-letter part
                // is rejected. The length limit is checked only for an address that matches.
                var emailRegEx = new System.Text.RegularExpressions.Regex(emailPattern);
                if (!emailRegEx.IsMatch(App.telmelinAppViewModel.Email))
                {
                    errorMessage += "Email is not valid, ";
                    isValid = false;
                }
                else if(App.telmelinAppViewModel.Email.Length > 100)
                {
                    errorMessage += "Email should be 100 characters or less, ";
                    isValid = false;
                }
                else
                {
                    // UserName is overwritten only when the email passes every check, so a
                    // rejected email leaves the previous UserName in place.
                    App.telmelinAppViewModel.UserName = App.telmelinAppViewModel.Email;
                 }
            }
            // These look only for ASCII letters. "abcdefgH" has eight characters and both cases,
            // so it passes; "abcdefgh" fails for lack of an upper case letter.
            System.Text.RegularExpressions.Regex lowerCaseLetterRegEx = new System.Text.RegularExpressions.Regex(@"[a-z]");
            System.Text.RegularExpressions.Regex upperCaseLetterRegEx = new System.Text.RegularExpressions.Regex(@"[A-Z]");
            if (String.IsNullOrEmpty(App.telmelinAppViewModel.Password))
            {
                errorMessage += "Password required, ";
                isValid = false;
            }
            else if (App.telmelinAppViewModel.Password.Length > 50 || 
                     App.telmelinAppViewModel.Password.Length < 8 ||
                     !lowerCaseLetterRegEx.IsMatch(App.telmelinAppViewModel.Password) ||
                     !upperCaseLetterRegEx.IsMatch(App.telmelinAppViewModel.Password))
            {
                errorMessage += "Password must: \n-Contain one lower case letter\n-Contain one upper case letter\n-Contain at least 8 characters\n-And be less than 50 characters, ";
                isValid = false;
            }
            // When a phone is required but empty, only "Phone required" is added, because the
            // digit check below runs only for a non-empty value.
            if (App.telmelinAppViewModel.PhoneNumberRequired && String.IsNullOrEmpty(App.telmelinAppViewModel.Phone))
            {
                errorMessage += "Phone required, ";
                isValid = false;
            }
            // The digit count applies to any phone that is entered, even when none is required.
            // Every non-digit is removed first, so brackets, spaces and dashes do not count.
            if (!String.IsNullOrEmpty(App.telmelinAppViewModel.Phone))
            {
                var phoneNumberDigits = new System.Text.RegularExpressions.Regex(@"[^0-9]").Replace(App.telmelinAppViewModel.Phone, "");
                if (phoneNumberDigits.Length < 10)
                {
                    errorMessage += "Phone should be 10 or more digits, ";
                    isValid = false;
                }
            }
            if (!isValid)
            {
                // Only the trailing ", " is cut; each part already carries its own wording, so
                // nothing is added.
                errorMessage = errorMessage.Substring(0, errorMessage.Length - 2);
            }
            return isValid;
        }

        private async void LblTermsOfUse_Tapped(object sender, EventArgs args)
        {
            try
            {
                // Shown modally; errors go to Crashes and the page stays as it is.
                await Navigation.PushModalAsync(new TOU_PrivacyPolicyPage());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async void LblPrivacyPolicy_Tapped(object sender, EventArgs args)
        {
            try
            {
                // Shown modally, with errors reported to Crashes, in the same way as the
                // terms-of-use tap.
                await Navigation.PushModalAsync(new TOU_PrivacyPolicyPage());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
