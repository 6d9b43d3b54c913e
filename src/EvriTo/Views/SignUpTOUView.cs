/*
 * One label bound to TermsOfUse on the shared App.telmelinAppViewModel; SignInTOUView inherits it.
 */
using Xamarin.Forms;

namespace EvriTo.Views
{
    public class SignUpTOUView : ContentPage
    {
        public SignUpTOUView()
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, "TermsOfUse");
            Content = label;

            BindingContext = App.telmelinAppViewModel;
        }
    }
}
