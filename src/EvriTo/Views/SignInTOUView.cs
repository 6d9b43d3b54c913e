namespace EvriTo.Views
{
    /// <summary>
    /// The same page as SignUpTOUView, for the sign-in form.
    /// </summary>
    public class SignInTOUView : SignUpTOUView
    {
    }
}
