/*
 * Shows a Thai-language history of medical claims for the signed-in customer, filtered by an
 * optional year and a start and end month chosen in three pickers. The constructor fills the year
 * picker and wires the taps, and OnAppearing or the search button turn the picker state into a
 * start/end date pair held in SDate and EDate. RefreshData posts that range to the claims API and
 * hands the parsed rows to CreateTableDesign, which rebuilds GridClaim with a header, one row per
 * claim and a detail button that opens DetailClaim. FlagCall keeps requests from overlapping, and
 * FlagClick blocks repeated navigation taps.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryClaim : ContentPage
    {
        /// <summary>
        /// Analytics sink resolved through DependencyService; used for the screen name and the
        /// tab-click event.
        /// </summary>
        IEventTracker eventTracker;
        /// <summary>
        /// Static, so every HistoryClaim instance shares it: while one navigation from this page is
        /// in progress, taps on the detail buttons and the payment label are ignored.
        /// </summary>
        static bool FlagClick = true;
        /// <summary>
        /// True when a new API request may start; RefreshData clears it while a request runs, and
        /// OnDisappearing clears it when the page leaves the screen.
        /// </summary>
        bool FlagCall = true;
        /// <summary>
        /// The last computed range, in the form PublicClassConvert produces, kept so OnAppearing
        /// can reload the same range after the page comes back.
        /// </summary>
        string SDate = "";
        string EDate = "";

        public HistoryClaim()
        {
            InitializeComponent();
            // Keeps content out of the notch and home-indicator areas on iOS.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            // The menu model is built with this page's navigation and then hidden, so the page
            // shows no tab menu.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "HistoryClaim", this, true, true);
            TabMenuModel.Showmenu = false;
            eventTracker = DependencyService.Get<IEventTracker>();
            // Tapping the payment label leaves this page; see LabelPayMent_Clicked.
            LabelPayMent.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { LabelPayMent_Clicked(); }) });
            LbUrl.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { Device.OpenUri(new Uri("https://portal.example/sites/customer")); }) });

            Responsive();
            // Converts a Gregorian device year to the Thai Buddhist Era by adding 543; a year
            // already above 2500 is taken as Buddhist Era and left alone.
            int Year = ((DateTime.Now.Year < 2500) ? DateTime.Now.Year + 543 : DateTime.Now.Year);
            // Index 0 is a prompt item; the filter logic treats index 0 of every picker as nothing
            // chosen, and the next three items are the current year and the two years before it.
            Con1.Items.Add("เลือกปี");
            Con1.Items.Add(Year.ToString());
            Con1.Items.Add((Year - 1).ToString());
            Con1.Items.Add((Year - 2).ToString());
            Con1.SelectedIndex = 0;
            Con2.SelectedIndex = 0;
            Con3.SelectedIndex = 0;

            // Tapping anywhere on the picker's row focuses that picker, which opens its selection
            // list.
            GdR1.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { Con1.Focus(); }) });
            GdR2.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { Con2.Focus(); }) });
            GdR3.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { Con3.Focus(); }) });
            // Forces FlagCall back on so the search always runs, even after OnDisappearing or a
            // failed request left it off.
            BtnSearchClaim.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { FlagCall = true; Con_SelectedIndexChanged(); }) }); 
            // On iOS only, each picker grid gets a second column holding an arrow image placed at
            // column 1, row 0.
            if (Device.RuntimePlatform == Device.iOS)
            {
                GDCon1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                GDCon2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                GDCon3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                Image TempI1 = new Image { Source = "arrow", HeightRequest = 30, WidthRequest = 30};
                Image TempI2 = new Image { Source = "arrow", HeightRequest = 30, WidthRequest = 30 };
                Image TempI3 = new Image { Source = "arrow", HeightRequest = 30, WidthRequest = 30 };
                GDCon1.Children.Add(TempI1,1,0);
                GDCon2.Children.Add(TempI2, 1, 0);
                GDCon3.Children.Add(TempI3, 1, 0);
            }
        }

        /// <summary>
        /// Maps the three picker indexes to a date range and starts a reload. Con2 and Con3 indexes
        /// are used directly as month numbers, so 1 to 12 mean January to December. A missing year
        /// falls back to the current device year. For example, Con2 at 2 and Con3 at 4 with no year
        /// chosen give the 1st of February through the last day of April of this year.
        /// </summary>
        async void Con_SelectedIndexChanged()
        {
            // Nothing chosen: the default range runs from one year ago up to now, the same range
            // OnAppearing uses on first load.
            if (Con1.SelectedIndex == 0 && Con2.SelectedIndex == 0 && Con3.SelectedIndex == 0)
            {
                SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DateTime.Now.AddYears(-1));
                EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DateTime.Now);
            }
            else if (Con1.SelectedIndex != 0 && Con2.SelectedIndex == 0 && Con3.SelectedIndex == 0)
            {
                int Yy = int.Parse(Con1.SelectedItem.ToString());
                // Turns the Buddhist Era item back into a Gregorian year before building DateTime
                // values.
                if (Yy > 2500) Yy = Yy - 543;
                DateTime DS = new DateTime(Yy, 1, 1);
                DateTime DE = new DateTime(Yy, 12, 31);
                SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
                EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
            }
            else if (Con1.SelectedIndex != 0 && Con2.SelectedIndex != 0 && Con3.SelectedIndex == 0)
            {
                int Yy = int.Parse(Con1.SelectedItem.ToString());
                if (Yy > 2500) Yy = Yy - 543;
                DateTime DS = new DateTime(Yy, Con2.SelectedIndex, 1);
                DateTime DE = new DateTime(Yy, Con2.SelectedIndex, DateTime.DaysInMonth(Yy, Con2.SelectedIndex));
                SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
                EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
            }
            else if (Con1.SelectedIndex != 0 && Con2.SelectedIndex != 0 && Con3.SelectedIndex != 0)
            {
                int Yy = int.Parse(Con1.SelectedItem.ToString());
                if (Yy > 2500) Yy = Yy - 543;
                if (Con2.SelectedIndex <= Con3.SelectedIndex)
                {
                    DateTime DS = new DateTime(Yy, Con2.SelectedIndex, 1);
                    DateTime DE = new DateTime(Yy, Con3.SelectedIndex, DateTime.DaysInMonth(Yy, Con3.SelectedIndex));
                    SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
                    EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
                }
                else
                {
                    // Start month after end month: the alert is shown and the method returns
                    // without reloading, so SDate and EDate keep their previous range.
                    await DisplayAlert("แจ้งเตือน", "กรุณาเลือกเดือน เริ่มต้นให้มากกว่า เดือนสิ้นสุด", "OK");
                    return;
                }
            }

            else if (Con1.SelectedIndex == 0 && Con2.SelectedIndex != 0 && Con3.SelectedIndex == 0)
            {
                int Yy = DateTime.Now.Year;
                DateTime DS = new DateTime(Yy, Con2.SelectedIndex, 1);
                DateTime DE = new DateTime(Yy, Con2.SelectedIndex, DateTime.DaysInMonth(Yy, Con2.SelectedIndex));
                SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
                EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
            }
            else if (Con1.SelectedIndex == 0 && Con2.SelectedIndex != 0 && Con3.SelectedIndex != 0)
            {
                int Yy = DateTime.Now.Year;
                if (Con2.SelectedIndex <= Con3.SelectedIndex)
                {
                    DateTime DS = new DateTime(Yy, Con2.SelectedIndex, 1);
                    DateTime DE = new DateTime(Yy, Con3.SelectedIndex, DateTime.DaysInMonth(Yy, Con3.SelectedIndex));
                    SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
                    EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "กรุณาเลือกเดือน เริ่มต้นให้มากกว่า เดือนสิ้นสุด", "OK");
                    return;
                }
            }
            else if (Con1.SelectedIndex != 0 && Con2.SelectedIndex == 0 && Con3.SelectedIndex != 0)
            {
                int Yy = int.Parse(Con1.SelectedItem.ToString());
                if (Yy > 2500) Yy = Yy - 543;
                DateTime DS = new DateTime(Yy, Con3.SelectedIndex, 1);
                DateTime DE = new DateTime(Yy, Con3.SelectedIndex, DateTime.DaysInMonth(Yy, Con3.SelectedIndex));
                SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
                EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
            }
            else if (Con1.SelectedIndex == 0 && Con2.SelectedIndex == 0 && Con3.SelectedIndex != 0)
            {
                int Yy = DateTime.Now.Year;
                DateTime DS = new DateTime(Yy, Con3.SelectedIndex, 1);
                DateTime DE = new DateTime(Yy, Con3.SelectedIndex, DateTime.DaysInMonth(Yy, Con3.SelectedIndex));
                SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
                EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
            }
            RefreshData(SDate, EDate);
        }

        /// <summary>
        /// Fetches claims for the range and redraws the table. It does nothing while FlagCall is
        /// false, so a second call during a running request is dropped. The loading popup is hidden
        /// in the finally block on every call, including when the request throws.
        /// </summary>
        private async void RefreshData(string SDate,string Edate)
        {
            try
            {
                if (FlagCall)
                {
                    FlagCall = false;
                    await PopupExtension.ShowLoading();
                    string NameId = "";
                    try
                    {
                        // A numeric user id is zero-padded to 12 digits, so 12345 becomes
                        // 000000012345. An id that int.Parse rejects is sent unchanged.
                        int aaa = int.Parse(UserId.MyProperty);
                        NameId = aaa.ToString("D12");
                    }
                    catch
                    {
                        NameId = UserId.MyProperty;
                    }
                    // Both dates pass through EncryptQueryString before they are sent; the
                    // customer key is sent as built above.
                    var paramClaimHistory = new
                    {
                        clntkey = NameId,
                        start_dt = publicClassApi.EncryptQueryString(SDate),
                        end_dt = publicClassApi.EncryptQueryString(Edate),
                    };

                    string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ClaimsMedicalHistory/", paramClaimHistory);
                    JObject jsonDoc = JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        // The status is compared as text, so only the exact string True is treated
                        // as success. On any other status the grid is not rebuilt and the previous
                        // rows stay on screen.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            if (jsonDoc["output"].ToString() != "")
                            {
                                // The output field is itself parsed as JSON and read as an array
                                // of claim objects.
                                var resource = JToken.Parse(jsonDoc["output"].ToString());
                                if (resource != null)
                                {
                                    var list = new List<HistoryClaimModel>();
                                    for (int i = 0; i < resource.Count(); i++)
                                    {
                                        // Empty text fields are replaced with '-', or with '0' for
                                        // the amount, so the table never shows a blank cell.
                                        // claimDate is cast to a nullable DateTime before it is
                                        // formatted with a Thai year.
                                        list.Add(new HistoryClaimModel()
                                        {
                                            nameCode = resource[i]["nameCode"].ToString() != "" ? resource[i]["nameCode"].ToString() : "-",
                                            clmDocNo = resource[i]["clmDocNo"].ToString() != "" ? resource[i]["clmDocNo"].ToString() : "-",
                                            claimDate = PublicClassConvert.ConvertDateNumThaiYear((DateTime?)resource[i]["claimDate"]),
                                            recieptAmounts = resource[i]["recieptAmounts"].ToString() != "" ? resource[i]["recieptAmounts"].ToString() : "0"
                                        });
                                    }
                                    CreateTableDesign(list);
                                }
                            }
                            else
                            {
                                // An empty output builds an empty list, and CreateTableDesign then
                                // shows its no-data row.
                                CreateTableDesign(new List<HistoryClaimModel>());
                            }
                        }
                    }
                    // FlagCall is only re-enabled on this path; if an exception is thrown above,
                    // it stays false until the search button sets it again.
                    FlagCall = true;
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
        /// Rebuilds GridClaim from nothing: it clears old children and rows, adds a header and a
        /// separator, then adds a content row and a one-unit separator row for each claim. RowCount
        /// tracks the last row used. With the two header rows and separator of the non-tablet
        /// layout and two claims, the rows used are 3 and 4 for the first claim and 5 and 6 for the
        /// second.
        /// </summary>
        private void CreateTableDesign(List<HistoryClaimModel> list)
        {
            if (GridClaim.Children != null)
                GridClaim.Children.Clear();
            if (GridClaim.RowDefinitions != null)
                GridClaim.RowDefinitions.Clear();
            int RowCount = -1;
            // Tablets get a single header row with full column titles, followed by a one-unit grey
            // separator in row 1.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

                var BoxView = new BoxView { BackgroundColor = Color.WhiteSmoke };
                GridClaim.Children.Add(BoxView, 0, 0);
                // The header background spans all four columns, including the detail-button
                // column, which has no title.
                Grid.SetColumnSpan(BoxView, 4);

                GridClaim.Children.Add(new Label { Text = "เลขที่เรียกร้อง", TextColor =Color.Black,
                VerticalTextAlignment=TextAlignment.Center,HorizontalTextAlignment=TextAlignment.Center,Margin=new Thickness(50,10,50,10),Style = (Style)Application.Current.Resources["labelStyle"] }, 0, 0);

                GridClaim.Children.Add(new Label { Text = "วันที่เกิดเหตุ", TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(50, 10, 50, 10),Style = (Style)Application.Current.Resources["labelStyle"] }, 1, 0);

                GridClaim.Children.Add(new Label { Text = "เงินตามใบเสร็จ", TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(50, 10, 50, 10),Style = (Style)Application.Current.Resources["labelStyle"] }, 2, 0);


                var BoxView2 = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
                GridClaim.Children.Add(BoxView2, 0, 1);
                Grid.SetColumnSpan(BoxView2, 4);
                RowCount = 1;
            }
            else
            {
                // On other devices each column title is split over two rows, so the header uses
                // rows 0 and 1 and the separator sits in row 2.
                GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

                var BoxView = new BoxView { BackgroundColor = Color.WhiteSmoke };
                GridClaim.Children.Add(BoxView, 0, 0);
                // The background covers both header rows so they read as one band.
                Grid.SetColumnSpan(BoxView, 4); Grid.SetRowSpan(BoxView, 2); 

                GridClaim.Children.Add(new Label
                {
                    Text = "เลขที่",
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 10, 10, 0),
                    Style = (Style)Application.Current.Resources["labelStyle"]
                }, 0, 0);

                GridClaim.Children.Add(new Label { Text = "วันที่", TextColor = Color.Black,VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,Margin=new Thickness(10,10,10,0) ,Style = (Style)Application.Current.Resources["labelStyle"] }, 1, 0);

                GridClaim.Children.Add(new Label { Text = "จำนวนเงิน", TextColor = Color.Black,VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,Margin=new Thickness(10,10,10,0) ,Style = (Style)Application.Current.Resources["labelStyle"]}, 2, 0);

                // The negative top margin pulls the second half of each title up against the first
                // half.
                GridClaim.Children.Add(new Label { Text = "เรียกร้อง", TextColor = Color.Black,VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,Margin=new Thickness(10,-4,10,10) ,Style =(Style)Application.Current.Resources["labelStyle"]}, 0, 1);

                GridClaim.Children.Add(new Label { Text = "เกิดเหตุ", TextColor = Color.Black,VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,Margin=new Thickness(10,-4,10,10) ,Style = (Style)Application.Current.Resources["labelStyle"] }, 1, 1);

                GridClaim.Children.Add(new Label { Text = "ตามใบเสร็จ", TextColor = Color.Black,VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center ,Margin=new Thickness(10,-4,10,10),Style = (Style)Application.Current.Resources["labelStyle"]}, 2, 1);


                var BoxView2 = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
                GridClaim.Children.Add(BoxView2, 0, 2);
                Grid.SetColumnSpan(BoxView2, 4);
                RowCount = 2;
            }
            if (list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Moves to the next free row index; the row definition is added before
                    // children are placed in it.
                    RowCount++;
                    GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    var LbClaimDate = new Label { Text = item.clmDocNo ,Style = (Style)Application.Current.Resources["labelStyle"], TextColor = Color.FromHex("#0057a8"), 
                        HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center,Margin=new Thickness(15,0,15,0)};
                    GridClaim.Children.Add(LbClaimDate, 0, RowCount);

                    var LbTotalPaid = new Label { Text = item.claimDate, Style = (Style)Application.Current.Resources["labelStyle"], TextColor = Color.FromHex("#666666"),
                        HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center,Margin=new Thickness(10,0) };
                    GridClaim.Children.Add(LbTotalPaid, 1, RowCount);

                    // The amount goes through StringToMoneyMinDotTwo and is right-aligned in
                    // column 2.
                    var LbDay = new Label {Text = PublicClassConvert.StringToMoneyMinDotTwo(item.recieptAmounts),Style = (Style)Application.Current.Resources["labelStyle"],
                        TextColor = Color.FromHex("#0057a8"), HorizontalOptions = LayoutOptions.EndAndExpand,
                        HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center,Margin=new Thickness(10,0) };
                    GridClaim.Children.Add(LbDay, 2, RowCount);
                    // Tablets use wider margins and center the amount instead of right-aligning
                    // it.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        LbClaimDate.Margin = new Thickness(50, 10, 10, 10);
                        LbTotalPaid.Margin = new Thickness(50, 10, 10, 10);
                        LbDay.Margin = new Thickness(35, 10, 15, 10);
                        LbDay.HorizontalTextAlignment = TextAlignment.Center;
                    }


                    // A bordered, rounded container holding a filled label acts as the detail
                    // button in column 3.
                    var GD = new Controls.GridRadius { BorderColor = Color.FromHex("#0057a8"), BorderWidth = 1, BackgroundColor = Color.Transparent, RoundedCornerRadius = 5, HorizontalOptions = LayoutOptions.Center, 
                        Margin = new Thickness(0, 10, 0, 10) ,
                    };
                    GD.Children.Add(new StackLayout
                    {
                        BackgroundColor = Color.FromHex("#0057a8"),
                        HorizontalOptions = LayoutOptions.Start,
                        Children =
                        {
                            new Label
                            {
                                Text = "รายละเอียด", HorizontalOptions = LayoutOptions.Start ,TextColor = Color.White,
                                Margin=new Thickness(10,3),Style = (Style)Application.Current.Resources["labelStyle"]
                            }
                        }
                    });
                    GridClaim.Children.Add(GD, 3, RowCount);
                    // The lambda captures this row's item, so each button opens DetailClaim for
                    // its own clmDocNo.
                    GD.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => {
                        if (FlagClick)
                        {
                            // The shared static flag stays off until the push finishes, so a
                            // double tap cannot push the detail page twice.
                            FlagClick = false;
                            await Navigation.PushAsync(new DetailClaim(item.clmDocNo), false); 
                            FlagClick = true;
                        }
                    }) });
                    // Each claim row is followed by a one-unit grey line across all four columns.
                    RowCount++;
                    GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

                    var BoxView3 = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
                    GridClaim.Children.Add(BoxView3, 0, RowCount);
                    Grid.SetColumnSpan(BoxView3, 4);
                }
            }
            else
            {
                // With no claims, a single message row spanning all four columns is added,
                // followed by one separator row.
                RowCount++;
                GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                var LbClaimDate = new Label {Text = "ไม่พบข้อมูล",Style = (Style)Application.Current.Resources["labelStyle"], TextColor = Color.FromHex("#0057a8"),
                    HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(15) };
                GridClaim.Children.Add(LbClaimDate, 0, RowCount);
                Grid.SetColumnSpan(LbClaimDate, 4); 
                RowCount++;
                GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

                var BoxView3 = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
                GridClaim.Children.Add(BoxView3, 0, RowCount);
                Grid.SetColumnSpan(BoxView3, 4);
            }
        }

        /// <summary>
        /// Changes sizes only on tablets: a taller title row, larger picker fonts and extra
        /// padding. Other devices keep the values set in the XAML layout.
        /// </summary>
        private void Responsive()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                RowTitle.Height = 65;
                LbTitle.Margin = new Thickness(0, 25, 0, 15);
                GdR1.Padding = new Thickness(10, 0, 0, 0);
                GdR2.Padding = new Thickness(10, 0, 0, 0);
                GdR3.Padding = new Thickness(10, 0, 0, 0);
                StkFilter.Spacing = 15;
                GridEnd.HorizontalOptions = LayoutOptions.Center;
                LbEnd.HorizontalOptions = LayoutOptions.Center;
                Con1.FontSize = 30;
                Con2.FontSize = 30;
                Con3.FontSize = 30;
                GDCon1.Padding = new Thickness(10, 0);
                GDCon2.Padding = new Thickness(10, 0);
                GDCon3.Padding = new Thickness(10, 0);
                LbTo.Margin =  new Thickness(0);
            }
        }

        /// <summary>
        /// Pops this page without animation, then records the tab click. FlagClick blocks repeated
        /// taps until both steps have finished.
        /// </summary>
        async void LabelPayMent_Clicked()
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PopAsync(false);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-medical_tab-เคลมล่าสุด", "cliam_medical_fee_history"));
                FlagClick = true;
            }
        }

        /// <summary>
        /// Sets the analytics screen name. Without a connection it shows the internet popup and
        /// loads nothing. Otherwise it reloads the stored range if the IsNotNull extension accepts
        /// both dates, or else uses the default range of one year ago up to now.
        /// </summary>
        protected override async void OnAppearing()
        {
            eventTracker.SetScreenName("cliam_medical_fee_history");
            base.OnAppearing();
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                if (SDate.IsNotNull() && EDate.IsNotNull())
                {
                    // This reload only runs if FlagCall is true; after OnDisappearing has cleared
                    // it, returning to the page keeps the rows already shown until the search
                    // button is tapped.
                    RefreshData(SDate, EDate);
                }
                else
                {
                    SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DateTime.Now.AddYears(-1));
                    EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DateTime.Now);
                    RefreshData(SDate, EDate);
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Blocks new requests while the page is off screen, for example while DetailClaim is
            // pushed on top of it.
            FlagCall = false;
        }
    }
}
