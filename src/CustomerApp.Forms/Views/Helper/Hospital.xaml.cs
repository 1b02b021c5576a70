/*
 * Shows a searchable list and map of hospitals, split into a partner tab and a general tab.
 * RefreshData loads every hospital from the API, sorts them by name, fills the province picker and
 * wires the search icon, then calls DisplayHosiptal. DisplayHosiptal appends ten rows at a time to
 * MainStack and, on a first page, starts a timer that adds map pins ten at a time through
 * RenderPin. The state the page shares is the two hospital lists, the row and pin counters,
 * FlagLoading, which gates scroll paging, and FlagClick, which debounces taps. The active tab is
 * stored only as label text colors, which DisplayHosiptal reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Hospital : ContentPage
    {
        //Control Touch
        bool FlagClick = true;

        /// <summary>
        /// Copied from the constructor argument. When true, RefreshData also centres the map on the
        /// device position.
        /// </summary>
        bool perStatus;
        /// <summary>
        /// Decides whether a tapped phone number is dialled. On Android each tap overwrites it with
        /// a fresh permission check. On other platforms it keeps its initial true.
        /// </summary>
        bool permisStatus = true;
        /// <summary>
        /// True lets the next scroll to the bottom load another page. The scroll handler clears it
        /// before loading, and DisplayHosiptal sets it again when the page end differs from
        /// listHospitalData's count.
        /// </summary>
        bool FlagLoading = true;
        /// <summary>
        /// Resolved through DependencyService in the constructor and used for the analytics events
        /// sent on taps.
        /// </summary>
        IEventTracker eventTracker;
        #region Structure
        /// <summary>
        /// One hospital parsed from the API response. A missing JSON field becomes 0 or an empty
        /// string.
        /// </summary>
        public class HospitalData
        {
            public int HospitalID { get; set; }

            public string HospitalNameTH { get; set; }

            public string Telephone { get; set; }

            public string Mobile { get; set; }

            /// <summary>
            /// Kept as the raw JSON text. Only the exact string "false" counts as general, so an
            /// empty value from a missing field is treated as a partner.
            /// </summary>
            public string IsPartner { get; set; }


            public int ProvinceID { get; set; }

            public string ProvinceTH { get; set; }

            public string Address { get; set; }

            /// <summary>
            /// Stays 0 when the field is missing. RenderPin skips any hospital whose latitude or
            /// longitude is 0.
            /// </summary>
            public double Lat { get; set; }

            public double Long { get; set; }

        }
        public class CustomMap : Xamarin.Forms.Maps.Map
        {
            public List<CustomPin> CustomPins { get; set; }
        }

        /// <summary>
        /// Map pin that carries the hospital ID as a string, so its Clicked handler can open the
        /// matching HospitalCall page.
        /// </summary>
        public class CustomPin : Pin
        {
            public string Id { get; set; }

            public string Url { get; set; }
        }
        #endregion

        #region Data
        /// <summary>
        /// Full list, sorted by name, as loaded by RefreshData. Every search filters from this
        /// list, never from the current results.
        /// </summary>
        List<HospitalData> listHospitalDataAll = new List<HospitalData>();

        /// <summary>
        /// Current search result that DisplayHosiptal pages through. With no filter it is the same
        /// list object as listHospitalDataAll.
        /// </summary>
        List<HospitalData> listHospitalData = new List<HospitalData>();

        /// <summary>
        /// Number of rows of the current result already added to MainStack, and the start of the
        /// next page. Resetting it to 0 makes the next DisplayHosiptal call also restart the pins.
        /// </summary>
        int IndexShow = 0;

        /// <summary>
        /// Start index of the next pin batch, advanced by RenderPin on each timer tick.
        /// </summary>
        int IndexShowPin = 0;
        #endregion
        /// <summary>
        /// Closes any open popups and resets paging. When there is no connection it only shows the
        /// internet popup and loads nothing.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(true);
            }
            IndexShow = 0;
            IndexShowPin = 0;
            //chack internet
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());

            }
            else
            {
                IndexShow = 0;
                RefreshData();
                ScrollMainStack.Scrolled += ScrollMainStack_Scrolled;
            }
        }
        /// <summary>
        /// Loads the next page near the bottom of the scroll. With content 2000 high and a viewport
        /// 800 high, the threshold is 2000 - 800 - 15 = 1185. FlagLoading stops the repeated scroll
        /// events past that point from loading several pages at once.
        /// </summary>
        private async void ScrollMainStack_Scrolled(object sender, ScrolledEventArgs e)
        {
            double scrollingSpace = (ScrollMainStack.ContentSize.Height - ScrollMainStack.Height) - 15;


            if (e.ScrollY >= scrollingSpace)
            {
                if (FlagLoading == true)
                {
                    FlagLoading = false;
                    DisplayHosiptal();
                }
            }
        }
        /// <summary>
        /// Removes all rows and pins. OnAppearing fetches the data again, so nothing is kept
        /// between visits.
        /// </summary>
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            if (MainStack.Children != null) MainStack.Children.Clear();
            if (MyMap.Pins != null) MyMap.Pins.Clear();
        }
        /// <summary>
        /// The map starts on a fixed wide region, 500 miles across, until
        /// SetCurrentLocationMapHospital may zoom in. The two tab taps share FlagClick with the row
        /// and pin taps, so only one of these actions runs at a time.
        /// </summary>
        public Hospital(bool value)
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Hospital", this, isMain: true, isCall: false);
            eventTracker = DependencyService.Get<IEventTracker>();
            perStatus = value;
            MyMap.MapType = MapType.Street;
            MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(15.6398612, 100.947061), Distance.FromMiles(500)));
            ddlProvice.SelectedIndex = 0;
            SetResponsive();
            StkHospitalPartner.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    // Tapping the tab that is already highlighted does nothing, so the list is not
                    // rebuilt needlessly.
                    if (Bx1.BackgroundColor != Color.FromHex("#CAD400"))
                    {
                        Bx1.BackgroundColor = Color.FromHex("#CAD400");
                        // These label colors are the tab state. DisplayHosiptal chooses its filter
                        // by comparing them, so the colors must stay in step with the branches
                        // there.
                        LbHospitalPartner.TextColor = Color.FromHex("#0057a8");

                        Bx2.BackgroundColor = Color.FromHex("#4fc3f7");
                        LbHospitalNotPartner.TextColor = Color.White;
                        // Counters go back to zero and rows and pins are cleared before the
                        // reload, so the new tab starts at its first page and first pin batch.
                        IndexShow = 0;
                        if (MainStack.Children != null) MainStack.Children.Clear();
                        if (MyMap.Pins != null) MyMap.Pins.Clear();
                        LbNowShow.Text = "รายชื่อโรงพยาบาลคู่สัญญา";
                        DisplayHosiptal();
                        // Analytics failures are swallowed so that they cannot leave the tab
                        // change half done.
                        try
                        {
                            var myEvent = new EventTrackingModel
                            {
                                Event = TrackEventValue.happy_life_page_view.ToString(),
                                FormFields = new EventPageViewModel
                                {
                                    Menu = TrackMenuValue.hospital_contract.ToString(),
                                    Action = TrackActionValue.click_from_search_hospital.ToString()
                                }
                            };
                            publicClassApi.EventTrackingApiAsync(myEvent);
                            eventTracker.SendEvent(eventName: "claim", parameters: Utility.SetFirebaseAnalyticParam("click-hospitail_type_tab-โรงพยาบาลคู่สัญญา", "hospital_list"));

                        }
                        catch
                        {

                        }
                    }
                    // FlagClick is released whether or not the tab changed.
                    FlagClick = true;
                }
            }) });

            StkHospitalNotPartner.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    if (Bx2.BackgroundColor != Color.FromHex("#CAD400"))
                    {
                        // Mirror of the partner tab. The white partner label is what sends
                        // DisplayHosiptal to the general filter.
                        Bx2.BackgroundColor = Color.FromHex("#CAD400");
                        LbHospitalNotPartner.TextColor = Color.FromHex("#0057a8");

                        Bx1.BackgroundColor = Color.FromHex("#4fc3f7");
                        LbHospitalPartner.TextColor = Color.White;
                        IndexShow = 0;
                        if (MainStack.Children != null) MainStack.Children.Clear();
                        if (MyMap.Pins != null) MyMap.Pins.Clear();
                        LbNowShow.Text = "รายชื่อโรงพยาบาลทั่วไป";
                        DisplayHosiptal();
                        try
                        {
                            var myEvent = new EventTrackingModel
                            {
                                Event = TrackEventValue.happy_life_page_view.ToString(),
                                FormFields = new EventPageViewModel
                                {
                                    Menu = TrackMenuValue.hospital_general.ToString(),
                                    Action = TrackActionValue.click_from_search_hospital.ToString()
                                }
                            };
                            publicClassApi.EventTrackingApiAsync(myEvent);
                            eventTracker.SendEvent(eventName: "claim", parameters: Utility.SetFirebaseAnalyticParam("click-hospitail_type_tab-โรงพยาบาลทั่วไป", "hospital_list"));

                        }
                        catch
                        {

                        }
                    }
                    FlagClick = true;
                }

            }) });
        }

        /// <summary>
        /// Asks for a position with a one-second timeout and zooms to a one-mile radius. A timeout,
        /// denied permission or any other failure is swallowed, so the map keeps its previous
        /// region.
        /// </summary>
        private async void SetCurrentLocationMapHospital()
        {
            try
            {
                MyMap.IsShowingUser = true;
                //get GPS lat & Long
                Plugin.Geolocator.Abstractions.Position position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(1), includeHeading: true);

                MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromMiles(1.0)));

            }
            catch
            {

            }
        }

        /// <summary>
        /// The whole list comes from one request. The loading popup is hidden in finally on every
        /// path, including failures.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await Utilitys.Extensions.PopupExtension.ShowLoading();

                //get data API===============================================================
                string apipath = publicClassApi.UrlApiEddy + "api/v1/hospitals/list/0,10000";

                var jsonData = await publicClassApi.GetDataApiAsync(apipath);
                // Both lists are replaced before parsing, so a null response leaves the page with
                // no hospitals rather than stale ones.
                listHospitalDataAll = new List<HospitalData>();
                listHospitalData = new List<HospitalData>();
                if (jsonData != null)
                {
                    for (int i = 0; i < jsonData.Count; i++)
                    {
                        HospitalData Data = new HospitalData();
                        // A field that is present but malformed makes int.Parse or double.Parse
                        // throw. The outer catch then shows the message, and nothing is displayed
                        // for this load.
                        Data.HospitalID = jsonData[i]["ID"] == null ? 0 : int.Parse(jsonData[i]["ID"].ToString());
                        Data.HospitalNameTH = jsonData[i]["Name"] == null ? "" : publicClassApi.JsonValueToString(jsonData[i]["Name"].ToString()).Trim().TrimEnd().TrimStart();
                        Data.Telephone = jsonData[i]["Telephone"] == null ? "" : publicClassApi.JsonValueToString(jsonData[i]["Telephone"].ToString());
                        Data.Mobile = jsonData[i]["Mobile"] == null ? "" : publicClassApi.JsonValueToString(jsonData[i]["Mobile"].ToString());
                        Data.ProvinceID = jsonData[i]["ProvinceID"] == null ? 0 : int.Parse(jsonData[i]["ProvinceID"].ToString());
                        Data.ProvinceTH = jsonData[i]["Province"] == null ? "" : publicClassApi.JsonValueToString(jsonData[i]["Province"].ToString());
                        Data.IsPartner = jsonData[i]["IsPartner"] == null ? "" : jsonData[i]["IsPartner"].ToString();
                        Data.Address = jsonData[i]["Address"] == null ? "" : publicClassApi.JsonValueToString(jsonData[i]["Address"].ToString());
                        Data.Lat = jsonData[i]["Lat"] == null ? 0 : double.Parse(jsonData[i]["Lat"].ToString());
                        Data.Long = jsonData[i]["Long"] == null ? 0 : double.Parse(jsonData[i]["Long"].ToString());

                        listHospitalDataAll.Add(Data);

                    }
                    // Ordinal order sorts by character codes rather than by culture rules, so Thai
                    // names follow their code-point order.
                    listHospitalDataAll = listHospitalDataAll.OrderBy(x => x.HospitalNameTH, StringComparer.Ordinal).ToList();
                    // Both fields now refer to one list object until a search assigns a filtered
                    // copy.
                    listHospitalData = listHospitalDataAll;
                    // IndexShow was reset in OnAppearing, so this draws the first page and starts
                    // the pin timer.
                    DisplayHosiptal();
                }

                //ddlProvice================================================================
                if (ddlProvice.Items != null) ddlProvice.Items.Clear();
                ddlProvice.Items.Add("เลือกจังหวัด");
                // Distinct works here because anonymous types compare by value. The second sort
                // fixes the final order as ordinal, and an empty province name still appears as an
                // item.
                var itemlist = listHospitalDataAll.OrderBy(st => st.ProvinceTH).Select(st => new { ProvinceTH = st.ProvinceTH }).Distinct().ToList();
                itemlist = itemlist.OrderBy(x => x.ProvinceTH, StringComparer.Ordinal).ToList();
                foreach (var item in itemlist)
                {
                    ddlProvice.Items.Add(item.ProvinceTH);
                }
                ddlProvice.SelectedIndex = 0;

                // Clearing first stops repeated refreshes from stacking several search handlers on
                // the icon.
                ImageSerach.GestureRecognizers.Clear();
                ImageSerach.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // Every search restarts from a blank list and the first page.
                        IndexShow = 0;
                        if (MainStack.Children != null) MainStack.Children.Clear();
                        if (MyMap.Pins != null) MyMap.Pins.Clear();

                        // The four branches combine a name filter with a province filter. A name
                        // "abc" with a chosen province keeps hospitals in that province whose name
                        // contains "abc" (an ordinal, case-sensitive match). An empty name with
                        // the placeholder province restores the full list.
                        if (EntryHospitalName.Text != "" && ddlProvice.SelectedItem.ToString() != "เลือกจังหวัด")
                        {
                            listHospitalData = listHospitalDataAll.Where(x => x.HospitalNameTH.Contains(EntryHospitalName.Text) && x.ProvinceTH == ddlProvice.SelectedItem.ToString()).ToList();
                        }
                        else if (EntryHospitalName.Text != "" && ddlProvice.SelectedItem.ToString() == "เลือกจังหวัด")
                        {
                            listHospitalData = listHospitalDataAll.Where(x => x.HospitalNameTH.Contains(EntryHospitalName.Text)).ToList();
                        }
                        else if (EntryHospitalName.Text == "" && ddlProvice.SelectedItem.ToString() != "เลือกจังหวัด")
                        {
                            listHospitalData = listHospitalDataAll.Where(x => x.ProvinceTH == ddlProvice.SelectedItem.ToString()).ToList();
                        }
                        else
                        {
                            listHospitalData = listHospitalDataAll;
                        }

                        // The active tab's IsPartner filter is applied on top of this search
                        // result inside DisplayHosiptal.
                        DisplayHosiptal();

                        var eventMap = new EventTrackingModel
                        {
                            Event = "Innovation-map-search"
                        };
                        publicClassApi.EventTrackingApiAsync(eventMap);
                        eventTracker.SendEvent(eventName: "claim", parameters: Utility.SetFirebaseAnalyticParam("click-seach_hospital", null, null, null, null, ddlProvice.SelectedItem.ToString() ?? "", EntryHospitalName.Text));
                    }),
                });
                //Current position=====================================================
                if (perStatus)
                {
                    SetCurrentLocationMapHospital();
                }
            }
            catch (Exception ex)
            {
                // Any parse or network error appears as an alert with the exception message.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await Utilitys.Extensions.PopupExtension.HideLoading();
            }

        }

        #region Layout
        /// <summary>
        /// Takes the slice from IndexShow up to ten further rows of the active tab's hospitals.
        /// With 23 partner hospitals, three calls add rows 0–9, 10–19 and 20–22. If the labels
        /// match neither tab's colors, the final branch uses the partner filter. On a first page a
        /// 10 ms timer calls RenderPin until it returns false, so pins arrive in batches without
        /// one long block of work.
        /// </summary>
        private async void DisplayHosiptal()
        {
            List<HospitalData> ShowData = new List<HospitalData>();

            // Partner tab active: the partner label is blue and the general label is white.
            if (LbHospitalPartner.TextColor == Color.FromHex("#0057a8") && LbHospitalNotPartner.TextColor == Color.White)
            {
                ShowData = listHospitalData.Where(x => x.IsPartner != "false").ToList();
                IndexShowPin = 0;
                if (IndexShow == 0)
                {
                    Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
                    {
                        return RenderPin(ShowData);
                    });
                }
                var start = IndexShow;
                var end = IndexShow + 10;
                // The end is clamped, so an empty or short result simply adds fewer rows. When the
                // start is already past the count, the loop adds nothing.
                if (end > ShowData.Count) end = ShowData.Count;

                for (var i = start; i < end; i++)
                {
                    Image loadingGif = new Image { Source = ImageSource.FromFile("LoadingGif.gif"), HeightRequest = 35, HorizontalOptions = LayoutOptions.Center };
                    MainStack.Children.Add(CreateGrid(ShowData[i], i));
                }
                // The next page continues from here, and FlagLoading is set again only when the
                // end differs from listHospitalData's count.
                IndexShow = end;
                if (end != listHospitalData.Count) FlagLoading = true;
            }
            else
            {
                // General tab active. The pin counter is reset only when starting from the first
                // page.
                if (LbHospitalPartner.TextColor == Color.White)
                {
                    ShowData = listHospitalData.Where(x => x.IsPartner == "false").ToList();
                    if (IndexShow == 0)
                    {
                        IndexShowPin = 0;
                        Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
                        {
                            return RenderPin(ShowData);
                        });
                    }
                    var start = IndexShow;
                    var end = IndexShow + 10;
                    if (end > ShowData.Count) end = ShowData.Count;
                    for (var i = start; i < end; i++)
                    {
                        Image loadingGif = new Image { Source = ImageSource.FromFile("LoadingGif.gif"), HeightRequest = 35, HorizontalOptions = LayoutOptions.Center };
                        MainStack.Children.Add(CreateGrid(ShowData[i], i));
                    }
                    IndexShow = end;
                    if (end != listHospitalData.Count) FlagLoading = true;
                }
                else
                {
                    ShowData = listHospitalData.Where(x => x.IsPartner != "false").ToList();
                    IndexShowPin = 0;
                    if (IndexShow == 0)
                    {
                        Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
                        {
                            return RenderPin(ShowData);
                        });
                    }
                    var start = IndexShow;
                    var end = IndexShow + 10;
                    if (end > ShowData.Count) end = ShowData.Count;

                    for (var i = start; i < end; i++)
                    {
                        Image loadingGif = new Image { Source = ImageSource.FromFile("LoadingGif.gif"), HeightRequest = 35, HorizontalOptions = LayoutOptions.Center };
                        MainStack.Children.Add(CreateGrid(ShowData[i], i));
                    }
                    IndexShow = end;
                    if (end != listHospitalData.Count) FlagLoading = true;
                }
            }
        }

        /// <summary>
        /// Adds the pins for indexes IndexShowPin up to ten further and returns whether the timer
        /// should run again. With 23 items the ticks cover 0–9, 10–19 and 20–22, and the third
        /// returns false. A failure on one pin is swallowed, so the rest of the batch is still
        /// added.
        /// </summary>
        private bool RenderPin(List<HospitalData> ShowData)
        {
            var start = IndexShowPin;
            var end = IndexShowPin + 10;
            if (end > ShowData.Count) end = ShowData.Count;
            for (var i = start; i < end; i++)
            {
                try
                {
                    if (ShowData[i].Lat != 0 && ShowData[i].Long != 0)
                    {
                        var pinT = new CustomPin
                        {
                            Type = PinType.Place,
                            Position = new Position(ShowData[i].Lat, ShowData[i].Long),
                            Label = ShowData[i].HospitalNameTH,
                            Address = ShowData[i].Address,
                            Id = ShowData[i].HospitalID.ToString(),
                            Url = ""
                        };
                        // A pin tap opens the detail page for the ID stored on the pin. FlagClick
                        // stays false until the push completes, so a double tap opens only one
                        // page.
                        pinT.Clicked += async (s, e) =>
                        {
                            var id = ((CustomPin)s).Id;
                            if (FlagClick)
                            {
                                FlagClick = false;
                                await Navigation.PushAsync(new Views.Helper.HospitalCall(id), false);
                                try
                                {
                                    var myEvent = new EventTrackingModel
                                    {
                                        Event = TrackEventValue.happy_life_page_view.ToString(),
                                        FormFields = new EventPageViewModel
                                        {
                                            Menu = TrackMenuValue.hospital_details.ToString(),
                                            Action = TrackActionValue.click_from_search_hospital.ToString()

                                        }
                                    };
                                    publicClassApi.EventTrackingApiAsync(myEvent);

                                }
                                catch
                                {

                                }
                                FlagClick = true;
                            }
                        };
        MyMap.Pins.Add(pinT);
                    }
                }
                catch
                {

                }
            }
            // Saving the end lets the next tick continue where this batch stopped. Returning false
            // stops the Device timer.
            if (end < ShowData.Count)
            {
                IndexShowPin = end;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds one row: the name, the phone with a call icon, and an info icon, above a
        /// one-pixel gray line that spans all three columns. The phone text comes from the Mobile
        /// field.
        /// </summary>
        private Grid CreateGrid(HospitalData listHospitalData, int index)
        {
            // create grid
            Grid gridData = new Grid();
            gridData.ColumnSpacing = 0;
            gridData.RowSpacing = 4;
            gridData.Padding = new Thickness(0, 4);
            gridData.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            gridData.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            gridData.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(30)
            });
            gridData.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            var txtHospitalNameTH = listHospitalData.HospitalNameTH.Replace("\\t", "").Trim().TrimEnd().TrimStart();
            // Only the literal two-character sequence backslash-t is removed, not a tab character.
            // Adding a space before each comma and then removing every space leaves the digits and
            // commas, so "02 123, 456" becomes "02123,456".
            var txtTelephone = listHospitalData.Mobile.Replace("\\t", "").Replace(",", " ,").Replace(" ", "").Trim().TrimEnd().TrimStart();
            var LabelData1 = new Label { Text = txtHospitalNameTH, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"], FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(0) };
            var LabelData2 = new Label { Text = txtTelephone, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"], FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Start, LineBreakMode = LineBreakMode.WordWrap, Margin = new Thickness(0) };
            TapGestureRecognizer gestureTel = new TapGestureRecognizer();
            // Tapping the phone converts it with PhonewordTranslator and does nothing when the
            // result is blank. The analytics event is sent whether or not a dialer was found or
            // permission was granted.
            gestureTel.Tapped += async (s, e) =>
            {
                var tel = PhonewordTranslator.ToNumber(txtTelephone);
                if (!string.IsNullOrWhiteSpace(tel))
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        // Checked again on every tap, so a permission granted or revoked in
                        // settings takes effect without reopening the page.
                        var chackPermition = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                        permisStatus = chackPermition;
                    }
                    if (permisStatus)
                    {
                        IDialer dialer = DependencyService.Get<IDialer>();
                        if (dialer != null) dialer.makeCall(tel);
                    }
                    eventTracker.SendEvent(eventName: "claim", parameters: Utility.SetFirebaseAnalyticParam("click-hospitail_telephone", hospitalname: txtHospitalNameTH ?? ""));

                }
            };
            LabelData2.GestureRecognizers.Add(gestureTel);
            gridData.Children.Add(LabelData1, 0, 0);
            gridData.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = Device.Idiom == TargetIdiom.Phone ? new Thickness(0) : new Thickness(40, 0, 0, 0),
                Spacing = 6,
                Children = { new Image { Source = ImageSource.FromFile("call"), HeightRequest = 15, VerticalOptions = LayoutOptions.Start, Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(0) : new Thickness(0) }, LabelData2 }
            }, 1, 0);

            gridData.Children.Add(new Image { Source = ImageSource.FromFile("iiconBlue"), HeightRequest = Device.Idiom == TargetIdiom.Phone ? 15 : 20, VerticalOptions = LayoutOptions.Start, Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(0) : new Thickness(0) }, 2, 0);
            gridData.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Absolute)
            });
            gridData.Children.Add(new BoxView { BackgroundColor = Color.Gray }, 0, 1);
            Grid.SetColumnSpan(gridData.Children.Last(), 3);

            TapGestureRecognizer gestureHospital = new TapGestureRecognizer();
            // Tapping anywhere on the row opens the detail page through Hospital_Clicked, which
            // applies the shared FlagClick guard.
            gestureHospital.Tapped += (s, e) => Hospital_Clicked(listHospitalData.HospitalID.ToString(), txtHospitalNameTH);
            gridData.GestureRecognizers.Add(gestureHospital);
            // Both labels fix their height once they have been measured.
            LabelData1.SizeChanged += LabelData1_SizeChanged;
            LabelData2.SizeChanged += LabelData1_SizeChanged;
            return gridData;
        }

        /// <summary>
        /// Copies the measured height into HeightRequest so the label keeps that height. A sender
        /// that is not a Label fails inside the try and is ignored.
        /// </summary>
        private void LabelData1_SizeChanged(object sender, EventArgs e)
        {

            try
            {

                var currentMoodLabel = sender as Label;
                currentMoodLabel.HeightRequest = currentMoodLabel.Height;
            }
            catch
            {

            }
        }
        #endregion
        #region Responsive
        /// <summary>
        /// Change Control Size for Platform
        /// </summary>
        private void SetResponsive()
        {
            // Phones keep the XAML sizes. Tablets get wider margins and a larger picker font, and
            // Android tablets also set columnW's width to 2.
            if (Device.Idiom == TargetIdiom.Phone)
            {



            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                LbHospitalPartner.Margin = new Thickness(0, 15, 0, 15);
                LbHospitalNotPartner.Margin = new Thickness(0, 15, 0, 15);
                ddlProvice.FontSize = 30;
                MainStack.Margin = new Thickness(30, 15, 30, 15);
            }
            if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
            {
                columnW.Width = 2;
            }
        }
        #endregion
        /// <summary>
        /// Opens the detail page for one hospital. FlagClick is held false until the push and the
        /// analytics finish, which stops a double tap from pushing two pages. Analytics errors are
        /// swallowed so the flag is always released.
        /// </summary>
        private async void Hospital_Clicked(string id, string Hospitalname)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new Views.Helper.HospitalCall(id), false);
                try
                {
                    var myEvent = new EventTrackingModel
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel
                        {
                            Menu = TrackMenuValue.hospital_details.ToString(),
                            Action = TrackActionValue.click_from_search_hospital.ToString()

                        }
                    };
                    publicClassApi.EventTrackingApiAsync(myEvent);
                    eventTracker.SendEvent(eventName: "claim", parameters: Utility.SetFirebaseAnalyticParam("click-hospitail_detail", hospitalname: Hospitalname ?? ""));

                }
                catch
                {

                }
                FlagClick = true;
            }
        }
    }

}
