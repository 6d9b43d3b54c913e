/*
 * Declares the fields of the sign-in/sign-up page. Four legal-text pages, for terms and privacy in
 * both sign-in and sign-up, are created along with each page instance. The remaining fields hold
 * the login form, the account-creation form (with a VIP code entry and button) and two wrap
 * layouts.
 */
using EvriTo.CustomLayouts;
using Xamarin.Forms;

namespace EvriTo.Views
{
    public partial class SignInSignUpPage : ContentPage
    {
        /// <summary>
        /// These four pages are built by field initializers, so they exist before any constructor
        /// body of this page runs.
        /// </summary>
        ContentPage oSignUpTOU = new SignUpTOUView();
        ContentPage oSignUpPP = new SignUpPrivacyPolicyView();
        ContentPage oSignInTOU = new SignInTOUView();
        ContentPage oSignInPP = new SignInPrivacyPolicyView();

        // Assigned by the code-built InitializeComponent.
        ScrollView scrollView;
        Label lblLogin;
        Label lblCreateAccount;
        StackLayout stackLogin;
        Entry eSignIn_UserNameEmail;
        Entry eSignIn_Password;
        Button btnSignIn;
        Label lblSignIn_ForgotPassword;
        StackLayout stackCreateAccount;
        Entry eSignUp_VipCode;
        Button btnVipCode;
        Entry eSignUp_FirstName;
        Entry eSignUp_LastName;
        Entry eSignUp_Phone;
        Entry eSignUp_Email;
        Entry eSignUp_Password;
        WrapLayout wlSignIn_TOU_UA_1;
        Button btnSignUp;
        WrapLayout wlSignIn_TOU_UA_2;
    }
}
