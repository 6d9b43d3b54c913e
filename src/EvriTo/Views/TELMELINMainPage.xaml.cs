/*
 * Builds the master-detail main page, then pushes the sign-in/sign-up page wrapped in a
 * NavigationPage when the shared view model reports no login.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvriTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TELMELINMainPage : MasterDetailPage
    {
        public TELMELINMainPage()
        {
            InitializeComponent();
            if (!App.telmelinAppViewModel.IsLoggedIn)
            {
                // Not awaited, so the constructor returns before this navigation completes.
                Navigation.PushAsync(new NavigationPage(new SignInSignUpPage()));
            }
        }
    }
}
