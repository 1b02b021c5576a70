/*
 * Shows a page for one medical claim and lets the user start a phone call by tapping a label. The
 * constructor keeps the claim data, builds the menu, wires the tap and applies tablet margins.
 * Each time the page appears it either shows a no-internet popup or calls fetchData. Tapping the
 * label converts a fixed string to a number, checks the phone permission on Android only, then
 * dials through the platform dialer service.
 */
using CustomerApp;
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using System;
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    public partial class DetailPerClaim : ContentPage
    {
        DetailClaimModel _Data;
        /// <summary>
        /// Starts true, so iOS and other platforms dial without a check; on Android it is
        /// overwritten on every tap.
        /// </summary>
        bool permisStatus = true;

        public DetailPerClaim(object Data)
        {
            // The `as` cast gives null rather than throwing when Data is not a DetailClaimModel.
            _Data = Data as DetailClaimModel;

            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "DetailPerClaim", this, true, false, false);

            TapGestureRecognizer callRec = new TapGestureRecognizer();
            callRec.Tapped += BtnCallPhone_Clicked;
            LbCall.GestureRecognizers.Add(callRec);

            Responsive();
        }


        private async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            var tel = PhonewordTranslator.ToNumber("021234567");

            // If the conversion gives an empty or whitespace result, the tap does nothing.
            if (!string.IsNullOrWhiteSpace(tel))
            {
                //ตรวจสอบการให้ permis การเข้าถึงโทรของระบบ Androd
                if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                {
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                }

                //โทรเมือ Permis โทรมีสิทธ์
                if (permisStatus)
                {
                    var dialer = DependencyService.Get<IDialer>();
                    // With no registered dialer, the call is skipped without any message.
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
        }


        //*************ใช้กำหนด จัดรูปแบบ หน้าจอ แบบ Resposive*************//
        private void Responsive()
        {
            // Phones keep the margins set in XAML; only tablets get wider spacing.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Mainstack.Margin = new Thickness(25, 20, 25, 20);
                Lb1.Margin = new Thickness(10);
                Lb2.Margin = new Thickness(10);
                LbHead3.Margin = new Thickness(10);
                LbHead4.Margin = new Thickness(10);
            }

        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, including a return from a pushed page, so the data is
            // fetched again each time.
            if (publicClassApi.CheckConnect() == false)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                fetchData();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
