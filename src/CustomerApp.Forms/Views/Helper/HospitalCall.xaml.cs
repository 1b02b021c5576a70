/*
 * Shows the detail page for one hospital, chosen by the id passed to the constructor. The
 * constructor sets up the menu and layout, then starts RefreshData without awaiting it.
 * RefreshData shows a loading popup, fetches the hospital record, and fills the name, address,
 * phone and fax labels. It also wires a tap-to-call handler on the phone label and a
 * map-directions handler on the button, and sets four status icons. Both handlers send the same
 * pair of analytics events. The fields FlagClick and permisStatus persist across taps for the life
 * of the page.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using Rg.Plugins.Popup.Extensions;
using SaveOpenPDFPackage;
using System;
using System.Collections.Concurrent;
using System.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CustomerApp.Utilitys.Extensions;
using Plugin.Settings;
using Plugin.Permissions.Abstractions;
using CustomerApp.Views.Helper;
using Permission = Plugin.Permissions.Abstractions.Permission;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HospitalCall : ContentPage
    {
        /// <summary>
        /// Holds the last hospital record fetched. Only RefreshData sets and reads it.
        /// </summary>
        JsonValue jsonData;
        string _id;
        /// <summary>
        /// Resolved as the global instance, so every page shares one tracker.
        /// </summary>
        IEventTracker eventTracker;
        public HospitalCall(string id)
        {
            InitializeComponent();

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "HospitalCall", this, true, false, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            _id = id;
            eventTracker = DependencyService.Get<IEventTracker>(DependencyFetchTarget.GlobalInstance);
            SetResponsive();
            // RefreshData is async void and is not awaited, so the page finishes construction
            // before the labels are filled.
            RefreshData(_id);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs the open animation on the page at the top of the navigation stack. After a
            // push, that is normally this page.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            if (!publicClassApi.CheckConnect()) { await Navigation.PushPopupAsync(new PopUpInternetPage()); }
        }
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // The count check keeps the index from going negative if the stack is already empty.
            if (Navigation.NavigationStack.Count > 0) await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
        /// <summary>
        /// FlagClick blocks a second directions tap while the first is still awaiting its alert.
        /// permisStatus starts true, so on platforms other than Android the call goes ahead without
        /// a permission check.
        /// </summary>
        bool FlagClick = true, permisStatus = true;
        async void BtGoogle_Clicked1(double? lati, double? longti)
        {
            if (FlagClick)
            {
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // Directions need both coordinates. If either is missing, an alert is
                        // shown instead, and the events below are still logged.
                        if (lati != null && longti != null)
                            Device.OpenUri(new Uri("https://www.google.com/maps/dir/?api=1&origin=&destination=" + lati.ToString() + "," + longti.ToString()));
                        else await DisplayAlert("แจ้งเตือน", "ไม่สามารถค้นหาเส้นทางได้", "OK");

                        EventTrackingModel myEvent = new EventTrackingModel();
                        myEvent.Event = "Innovation-map-direction";
                        publicClassApi.EventTrackingApiAsync(myEvent);
                        eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-hospitail_direction", null, null, null, null, null, LbName.Text + ""));
                        FlagClick = true;
                    }
                }
            }
        }
        void SetResponsive()
        {
            // Phones keep the margin from the XAML, and only tablets get wider side margins.
            if (Device.Idiom == TargetIdiom.Phone)
            {

            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                stackMain.Margin = new Thickness(40, 25, 40, 0);

            }

        }
        /// <summary>
        /// Carries the hospital name as the button's CommandParameter.
        /// </summary>
        public class objName2
        {
            public string Name { set; get; }
        }
        async void RefreshData(string id)
        {
            // Any failure in the fetch, parsing or casts below is shown as an alert, and the
            // loading popup is hidden in every case.
            try
            {
                await PopupExtension.ShowLoading();
                jsonData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiDrarelia + "api/v1/hospitals/detail/" + id);
                // A JSON boolean converts to the lowercase "true". The fallback "False" never
                // matches, so a missing key counts as not a partner.
                string IsP = jsonData["IsPartner"] != null ? jsonData["IsPartner"].ToString() : "False";
                // The directions button appears only for partner hospitals. Otherwise it keeps the
                // visibility set in the XAML.
                if (IsP == "true") BtGoogle.IsVisible = true;
                LbName.Text = (IsP == "true" ? "โรงพยาบาล" : "") + (jsonData["Name"] != null ? publicClassApi.JsonValueToString(jsonData["Name"].ToString()) : "-");
                // Strips literal backslash-t sequences left in the text, then any real tabs at
                // either end.
                LbName.Text = LbName.Text.Replace("\\t", "").Trim().TrimEnd('\t').TrimStart('\t');

                var address = jsonData["Address"] != null ? publicClassApi.JsonValueToString(jsonData["Address"].ToString()) : "-";
                LbAddress.Text = address.Replace("\\r\\n", " ");
                var Mobile = jsonData["Mobile"] != null ? publicClassApi.JsonValueToString(jsonData["Mobile"].ToString()) : "-";
                // Turns each comma into " ," and then removes every space. For example, "02 123,
                // 456" becomes "02123,456". This value is dialed, not displayed.
                Mobile = Mobile.Replace("\\t", "").Replace(",", " ,").Replace(" ", "").Trim().TrimEnd('\t').TrimStart('\t');
                LbTel.Text = jsonData["Telephone"] != null ? publicClassApi.JsonValueToString(jsonData["Telephone"].ToString()) : "-";
                // The shown phone text keeps its spaces, so "02 123, 456" displays as "02 123 ,
                // 456".
                LbTel.Text = LbTel.Text.Replace("\\t", "").Replace(",", " ,").Trim().TrimEnd('\t').TrimStart('\t');
                LbFax.Text = jsonData["Fax"] != null ? publicClassApi.JsonValueToString(jsonData["Fax"].ToString()) : "-";
                LbFax.Text = LbFax.Text.Replace("\\t", "").Replace(",", " ,").Trim().TrimEnd('\t').TrimStart('\t');

                var tgrCall = new TapGestureRecognizer();
                tgrCall.Tapped += async (s, e) =>
                {
                    var tel = PhonewordTranslator.ToNumber(Mobile);
                    if (!String.IsNullOrWhiteSpace(tel))
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            // On Android the permission result replaces permisStatus, so a denial
                            // also affects later taps until a new check grants it.
                            var cef = await CheckAllowPermissions.CheckStatus(Permission.Phone);

                            permisStatus = cef;
                        }

                        if (permisStatus)
                        {
                            var dialer = DependencyService.Get<IDialer>();
                            if (dialer != null)
                                dialer.makeCall(tel);
                        }
                    }
                    EventTrackingModel myEvent = new EventTrackingModel();
                    myEvent.Event = "Innovation-map-call";
                    publicClassApi.EventTrackingApiAsync(myEvent);
                    // Logged on every tap, even when nothing was dialed.
                    eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-hospitail_telephone", null, null, null, null, null, LbName.Text + ""));
                };
                LbTel.GestureRecognizers.Add(tgrCall);

                BtGoogle.CommandParameter = new objName2 { Name = publicClassApi.JsonValueToString(jsonData["Name"].ToString()) };
                // A missing coordinate becomes null, which BtGoogle_Clicked1 turns into the alert.
                var lat = jsonData["Lat"] != null ? (double?)double.Parse(jsonData["Lat"].ToString()) : null;
                var longti = jsonData["Long"] != null ? (double?)double.Parse(jsonData["Long"].ToString()) : null;
                // The lambda captures the parsed coordinates, so later taps use these values.
                BtGoogle.Clicked += (s, e) => BtGoogle_Clicked1(lat, longti);
                // Each true flag swaps in the check image. False leaves the XAML default in place.
                if ((bool)jsonData["HealthCheck"])
                {
                    status1.Source = ImageSource.FromFile("CheckHos.png");
                }
                if ((bool)jsonData["FaxClaim"])
                {
                    status2.Source = ImageSource.FromFile("CheckHos.png");
                }
                if ((bool)jsonData["PA"])
                {
                    status3.Source = ImageSource.FromFile("CheckHos.png");
                }
                if ((bool)jsonData["OPD"])
                {
                    status4.Source = ImageSource.FromFile("CheckHos.png");
                }
            }
            catch (Exception ex) { await DisplayAlert("แจ้งเตือน", ex.Message, "OK"); }
            finally { await PopupExtension.HideLoading(); }
        }
    }
}
