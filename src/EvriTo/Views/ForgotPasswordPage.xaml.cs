/*
 * Runs a password-reset screen. The page binds to the app-wide view model, whose error text is
 * cleared when the page is created and whenever the email entry gains focus. The reset button
 * checks connectivity and then checks that an email was entered. It then asks the CRM client to
 * send the reset, and either opens the confirmation page modally or sets an error message. Busy
 * state and error text are held on that shared view model rather than on the page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using CRMEntityDAL;
using EvriTo.ViewModels;
using Plugin.Connectivity;

namespace EvriTo.Views
{
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because the eForgotPasswordEmail entry is only
            // created when the XAML loads.
            SetupFocusedHandlers();
            this.BindingContext = App.telmelinAppViewModel;

            // The view model outlives this page, so an error from an earlier visit would otherwise
            // still be shown.
            App.telmelinAppViewModel.ForgotPasswordErrorMessage = "";
        }

        private void SetupFocusedHandlers()
        {
            this.eForgotPasswordEmail.Focused += EForgotPasswordEmail_Focused;
        }

        void EForgotPasswordEmail_Focused(object sender, FocusEventArgs e)
        {
            App.telmelinAppViewModel.ForgotPasswordErrorMessage = "";
        }

        async void BtnResetPassword_Clicked(object sender, EventArgs e)
        {

            //Verify for internet connection
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("No internet connection found", "Please try again later.", "OK");
                // Returns before the error is cleared or IsBusy is set, so any earlier message
                // stays on screen.
                return;
            }

            App.telmelinAppViewModel.ForgotPasswordErrorMessage = "";

            try
            {
                // There is no finally block; each exit path below clears IsBusy itself, and any
                // new path must do the same.
                App.telmelinAppViewModel.IsBusy = true;

                //Validate input
                if(EmailIsValid())
                {
                    //Send the reset email
                    if (await SendEmail(App.telmelinAppViewModel.ForgotPasswordEmail, App.telmelinAppViewModel))
                    {
                        App.telmelinAppViewModel.IsBusy = false;
                        await Navigation.PushModalAsync(new SendForgotPasswordPage());
                    }
                    else
                    {
                        App.telmelinAppViewModel.IsBusy = false;
                        App.telmelinAppViewModel.ForgotPasswordErrorMessage = "Failed to send email.";
                    }
                }
                else
                {
                    App.telmelinAppViewModel.IsBusy = false;
                    App.telmelinAppViewModel.ForgotPasswordErrorMessage = "Email or username not recognized.";
                }

            }
            catch (Exception ex)
            {
                // Failures from the CRM call or from navigation land here. They are reported to
                // App Center and shown as a send failure.
                Crashes.TrackError(ex);

                App.telmelinAppViewModel.IsBusy = false;
                App.telmelinAppViewModel.ForgotPasswordErrorMessage = "Failed to send email.";
            }
        }

        async Task<bool> SendEmail(string email, TELMELINAppViewModel telmelinAppViewModel)
        {
            return await CRMEntityClient.ForgotPassword(email, telmelinAppViewModel);
        }

        bool EmailIsValid()
        {
            try
            {
                // Only checks for null or empty text, so any non-empty input, even whitespace,
                // counts as valid.
                if (string.IsNullOrEmpty(App.telmelinAppViewModel.ForgotPasswordEmail))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
