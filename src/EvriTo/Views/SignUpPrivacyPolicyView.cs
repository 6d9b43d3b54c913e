/*
 * One label bound to PrivacyPolicy on the shared App.telmelinAppViewModel; SignInPrivacyPolicyView
 * inherits it unchanged.
 */
using Xamarin.Forms;

namespace EvriTo.Views
{
    public class SignUpPrivacyPolicyView : ContentPage
    {
        public SignUpPrivacyPolicyView()
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, "PrivacyPolicy");
            Content = label;

            BindingContext = App.telmelinAppViewModel;
        }
    }
}
