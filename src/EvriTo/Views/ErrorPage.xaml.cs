/*
 * Error page whose bindings read the shared app-wide view model.
 */
using Xamarin.Forms;

namespace EvriTo.Views
{
    public partial class ErrorPage : ContentPage
    {
        public ErrorPage()
        {
            InitializeComponent();

            this.BindingContext = App.telmelinAppViewModel;
        }
    }
}
