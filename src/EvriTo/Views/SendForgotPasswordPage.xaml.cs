/*
 * Shows the forgot-password screen bound to the shared app view model; closing it swaps the app's
 * root for a new sign-in/sign-up page inside a navigation page.
 */
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace EvriTo.Views
{
    public partial class SendForgotPasswordPage : ContentPage
    {
        public SendForgotPasswordPage()
        {
            InitializeComponent();
            BindingContext = App.telmelinAppViewModel;
        }


        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Setting MainPage discards the current navigation stack instead of popping back
                // to an earlier page.
                App.Current.MainPage = new NavigationPage(new SignInSignUpPage());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
