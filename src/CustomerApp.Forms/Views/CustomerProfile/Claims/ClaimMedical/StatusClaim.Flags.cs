/*
 * Adds two boolean flags to the StatusClaim page, both starting true.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.Model;


namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    public partial class StatusClaim : ContentPage
    {
        /// <summary>
        /// Both flags are static, so every StatusClaim instance shares one value.
        /// </summary>
        static bool FlagClick = true;
        static bool FlagLoad = true;
    }
}
