/*
 * Loads one branch's details from the API by ID and fills the page's labels, then wires the phone
 * label and the map button to act on that data. The constructor starts RefreshData without
 * awaiting it, so the page shows before the data arrives. RefreshData reads the JSON, builds the
 * tap handler for calling and captures the coordinates for BtGoogle_Clicked1. The fields FlagClick
 * and permisStatus carry state between taps.
 */
using System;
using System.Linq;
using System.Json;
using Xamarin.Essentials;
using CustomerApp.Controller;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchDetail : ContentPage
    {
        /// <summary>
        /// ID is kept in _id and passed to RefreshData. RefreshData is async void, so the
        /// constructor returns while loading continues.
        /// </summary>
        public BranchDetail(string ID)
        {
            InitializeComponent();

            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsuranceBangkokBranchDetail", this, true, false, false);

            this.On<iOS>().SetUseSafeArea(true);

            _id = ID;
            RefreshData(_id);             
        }

        private string _id;
        JsonValue jsonData;
        bool FlagClick = true;
        bool permisStatus = true;

        private async void RefreshData(string id)
        {
            try
            {
                await PopupExtension.ShowLoading();

                // The branch ID is appended to the API base URL. Any failure while fetching or
                // reading fields lands in the catch, which shows the exception message. The
                // finally block always hides the loading popup.
                jsonData = await PublicClass.publicClassApi.GetDataApiAsync(PublicClass.publicClassApi.UrlApiDrarelia + "api/v1/branchs/detail/" + id);

                LbName.Text = LbName.Text = PublicClass.publicClassApi.JsonValueToString(jsonData["TitleTH"].ToString());
                // A missing AddressTH shows "-". The Replace looks for the literal text
                // backslash-r-backslash-n, because the pattern is escaped, not for real line
                // breaks.
                LbAddress.Text = jsonData["AddressTH"]==null ?"-" :PublicClass.publicClassApi.JsonValueToString(jsonData["AddressTH"].ToString()).Replace("\\r\\n"," ");
                LbTel.Text = jsonData["Telephone"] == null ? "-" : PublicClass.publicClassApi.JsonValueToString(jsonData["Telephone"].ToString());
                LbFax.Text = jsonData["Fax"] == null ? "-" : PublicClass.publicClassApi.JsonValueToString(jsonData["Fax"].ToString());
                LbFax.Text = LbFax.Text.Replace("\\t", "").Replace(",", " ,").Trim().TrimEnd().TrimStart();
                LbMail.Text = jsonData["Email"] == null ? "-" : PublicClass.publicClassApi.JsonValueToString(jsonData["Email"].ToString());
                LbMail.Text = LbMail.Text.Replace("\\t", "").Replace(",", " ,").Trim().TrimEnd().TrimStart();
                string Mobile = jsonData["Telephone"] == null ? "-" : PublicClass.publicClassApi.JsonValueToString(jsonData["Telephone"].ToString());
                // Example: "02 123 4567,02 765 4321" loses its spaces, becomes "021234567
                // ,027654321", and splits into two entries. The first entry keeps a trailing
                // space.
                Mobile = Mobile.Replace("\\t", "").Replace(" ", "").Trim().Replace(",", " ,").TrimEnd().TrimStart();
                string[] multiTel = Mobile.Split(',');

                var tgrCall = new TapGestureRecognizer();
                tgrCall.Tapped += async (s, e) =>
                {
                    // With more than one number, a popup lets the user choose. With one number, it
                    // goes through PhonewordTranslator to the dialer service.
                    if (multiTel.Count() > 1)
                    {
                        PopupChooseTelNumber popup = new PopupChooseTelNumber(multiTel);
                        await Navigation.PushPopupAsync(popup);
                    }
                    else
                    {
                        string tel = PhonewordTranslator.ToNumber(Mobile);
                        if (!string.IsNullOrWhiteSpace(tel))
                        {
                            // permisStatus starts true, so on other platforms dialing goes ahead
                            // without a check. On Android, the result of the latest check is
                            // stored and reused.
                            if (Device.RuntimePlatform == "Android")
                            {
                                var w = await PublicClass.CheckAllowPermissions.CheckStatus(Permission.Phone);
                                permisStatus = w;
                            }

                            if (permisStatus)
                            {
                                var dialer = DependencyService.Get<IDialer>();
                                if (dialer != null)
                                    dialer.makeCall(tel);
                            }
                        }
                    }
                };

                LbTel.GestureRecognizers.Add(tgrCall);

                BtGoogle.CommandParameter = new HospitalCall.objName2() { Name = jsonData["AddressTH"] == null ? "-" : PublicClass.publicClassApi.JsonValueToString(jsonData["AddressTH"].ToString()) };
                // A missing field gives null, which BtGoogle_Clicked1 reports as no route. A value
                // that is not numeric makes Parse throw, which is handled by the catch.
                var lat = (jsonData["Latitude"]) == null ? null : (double?)double.Parse(jsonData["Latitude"].ToString());
                var longti = (jsonData["Longitude"]) == null ? null : (double?)double.Parse(jsonData["Longitude"].ToString());

                // The lambda captures the coordinates from this load.
                BtGoogle.Clicked += (s, e) => BtGoogle_Clicked1(lat, longti);
            } 
          catch(Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
          finally
            {
                await PopupExtension.HideLoading();
            }   
        }

        /// <summary>
        /// FlagClick is false while the handler runs. This blocks a second tap while the alert is
        /// awaited, and the flag is reset afterwards.
        /// </summary>
        async void BtGoogle_Clicked1(double? lati, double? longti)
        {
            if (FlagClick)
            {
                FlagClick = false;
                if (lati.HasValue && longti.HasValue)
                    Device.OpenUri(new Uri("https://www.google.com/maps/dir/Current+Location/" + lati + "," + longti));
                else
                    await DisplayAlert("แจ้งเตือน", "ไม่สามารถค้นหาเส้นทางได้", "OK");

                FlagClick = true;
            }
        }
    }
}
