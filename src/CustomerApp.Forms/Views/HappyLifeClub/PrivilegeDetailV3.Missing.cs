// Missing members of PrivilegeDetailV3: the web view handlers its .xaml names and the page font its HTML embeds (no font file ships, so none is embedded).
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CustomerApp.Views.HappyLifeClub
{
    public partial class PrivilegeDetailV3
    {
        async void lbDetail_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url == null || !e.Url.StartsWith("http")) return;
            e.Cancel = true;
            await Launcher.OpenAsync(e.Url);
        }

        void lbDetail_Navigated(object sender, WebNavigatedEventArgs e)
        {
            scvStamp.ScrollToAsync(0, 0, false);
        }

        static string GetFontDB() => "";

        static string GetFontDBBold() => "";
    }
}
