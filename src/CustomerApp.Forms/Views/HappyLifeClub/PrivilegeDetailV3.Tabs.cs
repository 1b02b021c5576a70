/*
 * Sets up the privilege detail page's banner carousel and its two HTML tabs, and switches between
 * them on tap. TappedIs holds the active tab ("C" for conditions, "D" for details) and is shared
 * by all three methods: InitData applies it once, and each tap handler updates it together with
 * the label colours and the web view source.
 */
using CarouselIndicators.FormsPlugin.Abstractions;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CustomerApp.Utilitys.Extensions.PopupExtension;

namespace CustomerApp.Views.HappyLifeClub
{
    public partial class PrivilegeDetailV3 : ContentPage
    {
        private async void InitData()
        {
            // lstData must be non-empty, because First() throws InvalidOperationException on an
            // empty sequence.
            viewModel.Pages = lstData;
            viewModel.CurrentPage = viewModel.Pages.First();
            // Any value other than "C", null included, opens the details tab.
            if (TappedIs == "C")
            {
                lbC.TextColor = Color.FromHex("#F2F2F2");
                lbD.TextColor = Color.FromHex("#D3D3D3");
                viewModel.webViewSource = new HtmlWebViewSource() { Html = FillHtml(Condition_ori) };
            }
            else
            {
                lbC.TextColor = Color.FromHex("#D3D3D3");
                lbD.TextColor = Color.FromHex("#F2F2F2");
                viewModel.webViewSource = new HtmlWebViewSource() { Html = FillHtml(Detail_ori) };
            }
            // webViewSourceCon holds the conditions HTML whichever tab is active, while
            // webViewSource follows the selected tab.
            viewModel.webViewSourceCon = new HtmlWebViewSource() { Html = FillHtml(Condition_ori) };
            MainStack.BindingContext = viewModel;
            CarouselLayout pagesCarousel = CreatePagesCarousel();
            View pagerIndicator = CreatePagerIndicatorContainer();
            StkBanner.Children.Add(pagesCarousel);
            RelativeBanner.Children.Add(pagerIndicator);
        }

        private async void Condition_Tapped(object sender, EventArgs e)
        {
            eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("click-privilege_tab-เงือนไขการรับสิทธิ์", "privilege_detail", null, null, null, null, null, null));
            // The analytics event is sent on every tap, but the guard skips re-rendering when the
            // tab is already active.
            if (TappedIs != "C")
            {
                // For non-unlimited privileges, tProgress shows only on the details tab. For
                // unlimited ones it is never changed here.
                if (!IsUnlimited)
                    tProgress.IsVisible = false;
                TappedIs = "C";
                lbC.TextColor = Color.FromHex("#F2F2F2");
                lbD.TextColor = Color.FromHex("#D3D3D3");
                viewModel.webViewSource = new HtmlWebViewSource() { Html = FillHtml(Condition_ori) };
            }
        }

        private async void Detail_Tapped(object sender, EventArgs e)
        {
            eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("click-privilege_tab-รายละเอียด", "privilege_detail", null, null, null, null, null, null));
            if (TappedIs != "D")
            {
                if (!IsUnlimited)
                    tProgress.IsVisible = true;
                TappedIs = "D";
                lbC.TextColor = Color.FromHex("#D3D3D3");
                lbD.TextColor = Color.FromHex("#F2F2F2");
                viewModel.webViewSource = new HtmlWebViewSource() { Html = FillHtml(Detail_ori) };
            }
        }
    }
}
