namespace EvriTo.Views
{
    /// <summary>
    /// The same page as SignUpPrivacyPolicyView, for the sign-in form.
    /// </summary>
    public class SignInPrivacyPolicyView : SignUpPrivacyPolicyView
    {
    }
}
