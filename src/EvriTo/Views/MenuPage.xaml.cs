/*
 * Menu bound to the app-wide view model: settings closes the menu and pushes onto the parent's
 * detail stack, home rebuilds the main page, and sign-out clears login state before showing
 * sign-in.
 */
using EvriTo.Views;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvriTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public MenuPage()
        {
            InitializeComponent();
            BindingContext = App.telmelinAppViewModel;
        }

        void BtnSettings_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A parent of another type makes the cast null, so the next line throws and the
                // catch reports it.
                TELMELINMainPage mainPage = Parent as TELMELINMainPage;
                mainPage.IsPresented = false;
                mainPage.Detail.Navigation.PushAsync(new SettingsPage());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        void BtnHome_Clicked(object sender, EventArgs e)
        {
            try
            {
                Application.Current.MainPage = new TELMELINMainPage();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        async void BtnSignInOut_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Flags change before the page swap, so the shared view model already reads as
                // logged out.
                App.telmelinAppViewModel.IsLoggedIn = false;
                App.telmelinAppViewModel.IsBusy = false;
                Application.Current.MainPage = new NavigationPage(new SignInSignUpPage());
            }
            catch (Exception)
            {
            }
        }

    }
}
