/*
 * Builds tap commands for claim rows: one toggles a detail grid, and the other opens a PDF page
 * and logs an analytics event, using CountLoad to block repeat taps.
 */
using System;
using CustomerApp.Controls;
using Plugin.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CustomerApp.Model.MainMenuModel;
using CustomerApp.Model;
using Acr.UserDialogs;

using Plugin.Share;
using Plugin.Share.Abstractions;
using CustomerApp.Utilitys;

namespace CustomerApp.Views.CustomerProfile.Claims
{
    public partial class ClaimDowload : ContentPage
    {
        Command Stk1_Tapped(Grid GDDetail)
        {
            return new Command(async () =>
            {
                GDDetail.IsVisible = !GDDetail.IsVisible;
            });
        }
        Command DownloadClaim(string URL, string GroupName, string DOC_NAME)
        {
            return new Command(async () =>
            {
                // While CountLoad is nonzero a download is underway, so further taps do nothing
                // until it is reset to 0 after logging.
                if (CountLoad == 0)
                {
                    CountLoad++;

                    await Navigation.PushAsync(new WebShowPDF(URL, GroupName));
                    // The event label appends the group name, so GroupName "Health" gives
                    // "click-download_form-Health".
                    eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-download_form-" + GroupName, "", null, null, null, null, DOC_NAME, null));
                    CountLoad = 0;
                }
            });
        }
    }
}
