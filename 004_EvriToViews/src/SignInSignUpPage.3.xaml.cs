using Xamarin.Forms;

namespace EvriTo.Views
{
    public partial class SignInSignUpPage : ContentPage
    {
        /// <summary>
        /// The four legal pages are created once with this page and kept in fields, so each tap
        /// reuses the same instance.
        /// </summary>
        ContentPage oSignUpTOU = new SignUpTOUView();
        ContentPage oSignUpPP = new SignUpPrivacyPolicyView();
        ContentPage oSignInTOU = new SignInTOUView();
        ContentPage oSignInPP = new SignInPrivacyPolicyView();
    }
}
