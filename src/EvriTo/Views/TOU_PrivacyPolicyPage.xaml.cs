/*
 * Modal page for the privacy policy: it points the shared view model's privacy URL at the web app,
 * binds to that model, and closes itself on the close button.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanbeZo.Helpers;

using Microsoft.AppCenter.Crashes;

namespace EvriTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TOU_PrivacyPolicyPage : ContentPage
    {
        public TOU_PrivacyPolicyPage()
        {
            InitializeComponent();

            // Assigned before binding, so the view reads this URL when it binds.
            App.telmelinAppViewModel.TELMELIN_TOU_Privacy_URL = Settings.TELMELINWebApp_BaseURL + "privacy?source=native";
            BindingContext= App.telmelinAppViewModel;
        }


        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
            
                Navigation.PopModalAsync();

            }
         
            catch (Exception ex)
            {
                // Errors while closing are reported to App Center instead of thrown.
                Crashes.TrackError(ex);
            }
        }

    }
}
