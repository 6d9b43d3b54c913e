/*
 * Branding view that builds its XAML-declared content and binds it to the shared app view model.
 */
using Xamarin.Forms;

namespace EvriTo.Views
{
    public partial class SignInUp_BrandingView : ContentView
    {
        public SignInUp_BrandingView()
        {
            InitializeComponent();
            this.BindingContext = App.telmelinAppViewModel;            
        }
    }
}
