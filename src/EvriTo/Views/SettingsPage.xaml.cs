/*
 * Fills the five address entries from Settings once, when the page is built, and writes all five
 * entry texts back to Settings only when BtnSave_Clicked runs. Other bindings on the page read
 * from the shared App.telmelinAppViewModel.
 */
using System;
using LanbeZo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvriTo.Views
{
    /// <summary>
    /// Shows the addresses of the web services and the web app, and saves them when changed.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();

            // The entries hold copies, so a Settings value changed elsewhere after this point does
            // not show until a new page is built.
            eCRMEntityAPI_URL.Text = Settings.CRMEntityAPI_URL;
            eVipCodeAPI_URL.Text = Settings.VipCodeAPI_URL;
            eSmartLinkAPI_URL.Text = Settings.SmartLinkAPI_URL;
            eAnalyticsAPI_URL.Text = Settings.AnalyticsAPI_URL;
            eTELMELINWebApp_BaseURL.Text = Settings.TELMELINWebApp_BaseURL;

            BindingContext = App.telmelinAppViewModel;
        }

        void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Every one of the five is written back, changed or not.
            Settings.CRMEntityAPI_URL = eCRMEntityAPI_URL.Text;
            Settings.VipCodeAPI_URL = eVipCodeAPI_URL.Text;
            Settings.SmartLinkAPI_URL = eSmartLinkAPI_URL.Text;
            Settings.AnalyticsAPI_URL = eAnalyticsAPI_URL.Text;
            Settings.TELMELINWebApp_BaseURL = eTELMELINWebApp_BaseURL.Text;
        }
    }
}
