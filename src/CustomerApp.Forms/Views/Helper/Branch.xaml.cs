/*
 * Shows a page that lists branch records as rows and as map pins. On appearing it checks
 * connectivity, then RefreshData downloads the branches, sorts them by Thai title, fills the
 * province picker and wires the search icon. DisplayHosiptal adds rows to MainStack ten at a time,
 * while a timer adds map pins ten at a time. Scrolling near the bottom of ScrollMainStack loads
 * the next ten rows, and a search tap rebuilds the rows and pins from a filtered subset of the
 * full list. IndexShow, IndexShowPin and FlagLoading are the paging state these methods share and
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.Utilitys.Extensions;
using Plugin.Geolocator;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Branch : ContentPage
    {
        /// <summary>
        /// Full downloaded list, sorted by TitleTH; every search filters from this list, never from
        /// the current view.
        /// </summary>
        List<BranchData> listBranchlDataAll;
        /// <summary>
        /// Current view being paged into rows and pins; with no filter it is the same list object
        /// as listBranchlDataAll.
        /// </summary>
        List<BranchData> listBranchData;

        /// <summary>
        /// One branch as parsed from the API; a missing JSON field becomes 0 or an empty string
        /// rather than null.
        /// </summary>
        public class BranchData
        {
            public int BranchID { get; set; }
            public string AddressEN { get; set; }
            public string AddressTH { get; set; }
            public string Email { get; set; }
            public string Fax { get; set; }
            public double Latitude { get; set; }
            public double Longitude { get; set; }
            public string Telephone { get; set; }
            public string TitleEN { get; set; }
            public string TitleTH { get; set; }
            public string Province { get; set; }
        }

        /// <summary>
        /// Guards BranchDetail_Clicked so a second tap during an awaited push cannot stack another
        /// detail page.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Set only by the bool constructor; RefreshData reads it to decide whether to center the
        /// map on the device position.
        /// </summary>
        bool perStatus = false;
        /// <summary>
        /// Starts true, so on non-Android platforms the dialer is used without a permission check.
        /// </summary>
        bool permisStatus = true;
        /// <summary>
        /// Index of the next row DisplayHosiptal will add; 0 also tells it to start a fresh
        /// pin-rendering timer.
        /// </summary>
        int IndexShow = 0;
        /// <summary>
        /// Index of the next pin RenderPin will add on its next timer tick.
        /// </summary>
        int IndexShowPin = 0;
        /// <summary>
        /// Lets the scroll handler request one more page; it is cleared before loading and set
        /// again only while rows remain.
        /// </summary>
        bool FlagLoading = true;

        /// <summary>
        /// This constructor leaves perStatus false and skips SetResponsive, so the map stays on the
        /// fixed region shown at 500 miles.
        /// </summary>
        public Branch()
        {
            this.InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsuranceBangkokBranch", this, true, false, true);
            MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(15.6398612, 100.947061), Distance.FromMiles(500)));
        }

        /// <summary>
        /// The flag becomes perStatus, which makes RefreshData move the map to the device location
        /// after loading.
        /// </summary>
        public Branch(bool value)
        {
            this.InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsuranceBangkokBranch", this, true, false, true);
            MyMap.MapType = MapType.Street;
            MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(15.6398612, 100.947061), Distance.FromMiles(500)));
            ddlProvice.SelectedIndex = 0;
            ddlProvice.Items.Add("เลือกจังหวัด");

            perStatus = value;
            MyMap.MapType = MapType.Street;
            SetResponsive();
        }

        /// <summary>
        /// Any parse or network exception is shown as an alert, and the finally block hides the
        /// loading popup on both paths.
        /// </summary>
        async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                JsonValue jsonData = await PublicClass.publicClassApi.GetDataApiAsync(PublicClass.publicClassApi.UrlApiDrarelia + "api/v1/branchs/list/0,10000");

                // Both lists are replaced before parsing, so when jsonData is null the page ends
                // up with no rows and the picker holds only its placeholder.
                listBranchlDataAll = new List<BranchData>();
                listBranchData = new List<BranchData>();

                if (jsonData != null)
                {
                    for (int i = 0; i < jsonData.Count; i++)
                    {
                        BranchData data = new BranchData();
                        // int.Parse and double.Parse throw on malformed text, which aborts the
                        // whole load into the catch block.
                        data.BranchID = jsonData[i]["BranchID"] == null ? 0 : int.Parse(jsonData[i]["BranchID"].ToString());
                        data.TitleTH = jsonData[i]["TitleTH"] == null ? "" : PublicClass.publicClassApi.JsonValueToString(jsonData[i]["TitleTH"].ToString()).Trim().TrimEnd().TrimStart();
                        data.Telephone = jsonData[i]["Telephone"] == null ? "" : PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Telephone"].ToString());
                        data.AddressEN = jsonData[i]["AddressTH"] == null ? "" : PublicClass.publicClassApi.JsonValueToString(jsonData[i]["AddressTH"].ToString());
                        data.AddressTH = jsonData[i]["AddressTH"] == null ? "" : PublicClass.publicClassApi.JsonValueToString(jsonData[i]["AddressTH"].ToString());
                        data.Fax = jsonData[i]["Fax"] == null ? "" : PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Fax"].ToString());
                        data.Email = jsonData[i]["Email"] == null ? "" : PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Email"].ToString());
                        data.Province = jsonData[i]["Province"] == null ? "" : PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Province"].ToString());
                        data.Latitude = jsonData[i]["Latitude"] == null ? 0 : double.Parse(jsonData[i]["Latitude"].ToString());
                        data.Longitude = jsonData[i]["Longitude"] == null ? 0 : double.Parse(jsonData[i]["Longitude"].ToString());

                        listBranchlDataAll.Add(data);
                    }
                    // Ordinal comparison sorts by character code rather than culture rules, so the
                    // order does not depend on the device language.
                    listBranchlDataAll = listBranchlDataAll.OrderBy(x => x.TitleTH, StringComparer.Ordinal).ToList();
                    listBranchData = listBranchlDataAll;

                    // IndexShow is still 0 here, so this call starts the pin timer as well as
                    // adding the first ten rows.
                    DisplayHosiptal();
                }

                // Clearing first keeps a reload from duplicating provinces; the placeholder is
                // then put back as item 0.
                if (ddlProvice.Items != null) ddlProvice.Items.Clear();
                ddlProvice.Items.Add("เลือกจังหวัด");
                List<BranchData> listOrder = listBranchlDataAll.OrderBy(st => st.Province).ToList();
                // The anonymous type compares by value, so Distinct keeps one entry per province,
                // and the next line re-sorts them ordinally.
                var itemlist = listOrder.Select(st => new { st.Province }).Distinct().ToList();
                itemlist = itemlist.OrderBy(x => x.Province, StringComparer.Ordinal).ToList();
                foreach (var item in itemlist)
                {
                    ddlProvice.Items.Add(item.Province);
                }
                ddlProvice.SelectedIndex = 0;

                ImageSerach.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // Resetting IndexShow to 0 and clearing rows and pins makes the next
                        // DisplayHosiptal rebuild from the first item and restart the pin timer.
                        IndexShow = 0;
                        if (MainStack.Children != null) MainStack.Children.Clear();
                        if (MyMap.Pins != null) MyMap.Pins.Clear();

                        // The four branches cover name and province, name only, province only, or
                        // neither; name matching uses Contains, so it is case-sensitive and
                        // matches substrings.
                        if (EntryBranchName.Text != "" && ddlProvice.SelectedItem.ToString() != "เลือกจังหวัด")
                        {
                            listBranchData = listBranchlDataAll.Where(x => x.TitleTH.Contains(EntryBranchName.Text) && x.Province == ddlProvice.SelectedItem.ToString()).ToList();
                        }
                        else if (EntryBranchName.Text != "" && ddlProvice.SelectedItem.ToString() == "เลือกจังหวัด")
                        {
                            listBranchData = listBranchlDataAll.Where(x => x.TitleTH.Contains(EntryBranchName.Text)).ToList();
                        }
                        else if (EntryBranchName.Text == "" && ddlProvice.SelectedItem.ToString() != "เลือกจังหวัด")
                        {
                            listBranchData = listBranchlDataAll.Where(x => x.Province == ddlProvice.SelectedItem.ToString()).ToList();
                        }
                        else
                        {
                            listBranchData = listBranchlDataAll;
                        }

                        DisplayHosiptal();
                    })
                });

                if (perStatus)
                {
                    SetCurrentLocationMapHospital();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Each call adds the next ten rows of a snapshot of listBranchData. For example, with 25
        /// branches the first call shows 0 to 9, scrolling shows 10 to 19 and then 20 to 24, after
        /// which End equals the count and FlagLoading stays false.
        /// </summary>
        async void DisplayHosiptal()
        {
            List<BranchData> ShowData = new List<BranchData>();
            ShowData = listBranchData.ToList();

            IndexShowPin = 0;
            if (IndexShow == 0)
            {
                // The timer calls RenderPin every 10 ms until it returns false, spreading pin
                // creation across many ticks instead of adding all pins at once.
                Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
                {
                    return RenderPin(ShowData);
                });
            }

            int Start = IndexShow;
            int End = IndexShow + 10;
            // Clamps the page end so a last page shorter than ten rows does not index past the
            // list.
            if (End > ShowData.Count) End = ShowData.Count;
            for (int i = Start; i < End; i++)
            {
                Image img = new Image { Source = ImageSource.FromFile("LoadingGif.gif"), HeightRequest = 35, HorizontalOptions = LayoutOptions.Center };
                MainStack.Children.Add(CreateGrid(ShowData[i], i));
            }
            IndexShow = End;
            if (End != listBranchData.Count) FlagLoading = true;
        }

        /// <summary>
        /// Builds one row: Thai title, a phone label with a call icon, and a 30-unit icon column,
        /// with a 1-unit gray separator spanning all three columns beneath.
        /// </summary>
        Grid CreateGrid(BranchData listBranchData, int index)
        {
            Grid gridMain = new Grid { ColumnSpacing = 0, RowSpacing = 4, Padding = new Thickness(0, 4), };
            gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            string txtBranchTH = listBranchData.TitleTH.Replace("\\t", "").Trim().TrimEnd().TrimStart();
            // Removes spaces and puts a space before each comma. For example, "02 123, 02 456"
            // becomes "02123 ,02456", which the split below turns into "02123 " and "02456".
            string txtTelephone = listBranchData.Telephone.Replace("\\t", "").Replace(" ", "").Replace(",", " ,").Trim().TrimEnd().TrimStart();
            string[] multiTel = txtTelephone.Split(',');

            Label gpBranchTH = new Label { Text = txtBranchTH, Style = (Style)Application.Current.Resources["labelStyle"], FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(0) };
            Label gpTelephone = new Label { Text = txtTelephone, Style = (Style)Application.Current.Resources["labelStyle"], FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Start, LineBreakMode = LineBreakMode.WordWrap, Margin = new Thickness(0) };

            TapGestureRecognizer tapTelephone = new TapGestureRecognizer();
            tapTelephone.Tapped += async (s, e) =>
            {
                // Several numbers open a chooser popup; a single number is dialed directly, after
                // a permission check on Android.
                if (multiTel.Count() > 1)
                {
                    PopupChooseTelNumber popup = new PopupChooseTelNumber(multiTel);
                    await Navigation.PushPopupAsync(popup);
                }
                else
                {
                    string tel = PhonewordTranslator.ToNumber(txtTelephone);
                    if (!string.IsNullOrWhiteSpace(tel))
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            permisStatus = await CustomerApp.PublicClass.CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                        }
                        if (permisStatus)
                        {
                            IDialer dialer = DependencyService.Get<IDialer>();
                            // The null-conditional call means nothing happens when no IDialer
                            // implementation is registered with DependencyService.
                            dialer?.makeCall(tel);
                        }
                    }
                }
            };
            gpTelephone.GestureRecognizers.Add(tapTelephone);

            gridMain.Children.Add(gpBranchTH, 0, 0);
            gridMain.Children.Add(new StackLayout { Spacing = 6, Orientation = StackOrientation.Horizontal, Padding = Device.Idiom == TargetIdiom.Phone ? new Thickness(0, 0, 0, 0) : new Thickness(40, 0, 0, 0)
            , Children = { new Image { Source = ImageSource.FromFile("call"), HeightRequest = 15, VerticalOptions = LayoutOptions.Start, Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(0) : new Thickness(0) },
            gpTelephone } }, 1, 0);
            gridMain.Children.Add(new Image { Source = ImageSource.FromFile("iiconBlue"), HeightRequest = Device.Idiom == TargetIdiom.Phone ? 15 : 20, VerticalOptions = LayoutOptions.Start, Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(0) : new Thickness(0) }, 2, 0);

            BoxView boxViewResult = new BoxView { BackgroundColor = Color.Gray };

            gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            gridMain.Children.Add(boxViewResult, 0, 1);
            Grid.SetColumnSpan(boxViewResult, 3);

            TapGestureRecognizer gPress = new TapGestureRecognizer();
            // The branch is captured by the lambda, so each row opens the detail page for its own
            // BranchID.
            gPress.Tapped += (s, e) => BranchDetail_Clicked(listBranchData.BranchID.ToString());
            gridMain.GestureRecognizers.Add(gPress);

            gpBranchTH.SizeChanged += LabelData1_SizeChanged;
            gpTelephone.SizeChanged += LabelData1_SizeChanged;

            return gridMain;
        }

        /// <summary>
        /// Fixes a label's HeightRequest to its measured height; if the sender is not a Label, lbl
        /// is null and the exception is swallowed.
        /// </summary>
        private void LabelData1_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                var lbl = sender as Label;
                lbl.HeightRequest = lbl.Height;
            }
            catch { }
        }

        async void SetCurrentLocationMapHospital()
        {
            try
            {
                MyMap.IsShowingUser = true;
                var locator = CrossGeolocator.Current;
                // Waits at most one second for a position; a timeout or denied permission lands in
                // the empty catch, leaving the map where it was.
                var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(1), null, true);
                MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromMiles(1)));
            }
            catch { }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Resets paging because OnDisappearing cleared the rows, so the next load must start
            // again from the first item.
            IndexShow = 0;
            IndexShowPin = 0;

            if (!PublicClass.publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                IndexShow = 0;
                RefreshData();
                // Attaches the handler that loads the next page as the user scrolls.
                ScrollMainStack.Scrolled += new EventHandler<ScrolledEventArgs>(ScrollMainStack_Scrolled);
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            if (MainStack.Children != null) MainStack.Children.Clear();
        }

        async void ScrollMainStack_Scrolled(object sender, ScrolledEventArgs e)
        {
            // The trigger point is 15 units above the bottom of the scrollable content; reaching
            // or passing it asks for the next page.
            double scrollingSpace = ScrollMainStack.ContentSize.Height - ScrollMainStack.Height - 15;
            if (e.ScrollY >= scrollingSpace)
            {
                if (FlagLoading)
                {
                    // Cleared before loading so repeated scroll events during one load cannot add
                    // the same page twice.
                    FlagLoading = false;
                    DisplayHosiptal();
                }
            }
        }

        /// <summary>
        /// Adds up to ten pins per call and returns true while items remain, which keeps the timer
        /// running; false stops it.
        /// </summary>
        bool RenderPin(List<BranchData> ShowData)
        {
            int Start = IndexShowPin;
            int End = IndexShowPin + 10;
            if (End > ShowData.Count) End = ShowData.Count;
            for (int i = Start; i < End; i++)
            {
                try
                {
                    // Entries with a zero latitude or longitude, including those whose coordinates
                    // were missing in the JSON, get no pin.
                    if (ShowData[i].Latitude != 0 && ShowData[i].Longitude != 0)
                    {
                        MyMap.Pins.Add(new Hospital.CustomPin
                        {
                            Type = PinType.Place
                            ,
                            Position = new Position(ShowData[i].Latitude, ShowData[i].Longitude)
                            ,
                            Label = ShowData[i].TitleTH
                            ,
                            Address = ShowData[i].AddressTH
                            ,
                            Id = ShowData[i].BranchID.ToString()
                            ,
                            Url = ""
                        });
                    }
                }
                catch { }
            }

            // When this was the last batch, IndexShowPin keeps its value; DisplayHosiptal resets
            // it to 0 before the next fresh render.
            if (End < ShowData.Count)
            {
                IndexShowPin = End;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adjusts the picker font and list margins on tablets, and narrows columnW to 2 on Android
        /// tablets.
        /// </summary>
        void SetResponsive()
        {
            double titleHeight = 16;
            double btnHeight = 32;
            if (Device.Idiom == TargetIdiom.Phone)
            {

            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                ddlProvice.FontSize = 30;
                MainStack.Margin = new Thickness(30, 15, 30, 15);
            }
            if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
            {
                columnW.Width = 2;
            }
        }

        async void BranchDetail_Clicked(string id)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // FlagClick is restored only after the push completes, so rapid taps during the
                // navigation are ignored.
                await Navigation.PushAsync(new BranchDetail(id), false);
                FlagClick = true;
            }
        }
    }
}
