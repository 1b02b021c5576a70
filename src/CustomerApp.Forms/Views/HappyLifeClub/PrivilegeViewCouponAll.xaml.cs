/*
 * Shows the signed-in customer's redeemed coupons as cards built in code, loaded from the
 * privilege API in pages of ten and added to StkShowSub. The constructor that takes a tab name
 * loads page 1 and hooks the scroll handler. Scrolling near the bottom bumps nowPage and loads the
 * next page, while flagLoad stops overlapping loads. Tapping a usable card opens
 * PrivilegeDetailV3, and when that page disappears the list is rebuilt from page 1. FlagClick is
 * shared by every tap handler, so only one navigation can be in progress at a time.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading;
using FFImageLoading.Forms;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeViewCouponAll : ContentPage
    {
        private List<PrivilegeByCategoryEveryCare> ListCateEve_Data = new List<PrivilegeByCategoryEveryCare>();

        /// <summary>
        /// Stored from the constructor argument as the list passed in by the caller.
        /// </summary>
        private List<PrivilegeDataModel> _List_PordFav = new List<PrivilegeDataModel>();
        /// <summary>
        /// Collects every coupon loaded so far across pages; SetBinding replaces it with an empty
        /// list whenever it loads page 1.
        /// </summary>
        private List<PrivilegeDataModel> ListMyCoupon_Data = new List<PrivilegeDataModel>();
        private PrivilegeDataModel _ResPri_Data = new PrivilegeDataModel();

        private StackLayout stackLayout_menu = new StackLayout();

        /// <summary>
        /// Shared tap guard: each click handler clears it before navigating and sets it again
        /// afterwards, so a second tap during navigation is ignored.
        /// </summary>
        private bool FlagClick = true;

        private string _TabName = "";

        private int _Index_Cat = 0;

        private bool flagFirst = true;
        private bool flagChange = false;

        /// <summary>
        /// True while no page load is pending; the scroll handler clears it before loading, and
        /// SetBinding sets it again on success or failure.
        /// </summary>
        private bool flagLoad = true;
        /// <summary>
        /// 1-based page number sent as PageNumber; it is reset to 1 to reload the list from the
        /// start.
        /// </summary>
        private int nowPage = 1;
        /// <summary>
        /// Total page count reported by the last response; it stays 0 until the first page has been
        /// parsed.
        /// </summary>
        private int totalPage = 0;
        /// <summary>
        /// Sets up the safe area and the tier menu only; this constructor neither loads coupons nor
        /// subscribes to scrolling.
        /// </summary>
        public PrivilegeViewCouponAll()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // The helper receives the current TabMenuModel, the navigation stack and this page,
            // and its return value replaces TabMenuModel.
            TabMenuModel = MainControl.SetTierMainMenuPage(TabMenuModel, Navigation, "PrivilegeViewCouponAll", this, true, true, true, true, true);
        }

        /// <summary>
        /// Stores the caller's tab name and list, starts loading page 1 with nowPage at its initial
        /// value, and wires infinite scrolling.
        /// </summary>
        public PrivilegeViewCouponAll(string TabName, List<PrivilegeDataModel> List_PordFav)
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            TabMenuModel = MainControl.SetTierMainMenuPage(TabMenuModel, Navigation, "PrivilegeViewCouponAll", this, true, true, true, true, true);
            _List_PordFav = List_PordFav;
            _TabName = TabName;
            ListMyCoupon_Data = new List<PrivilegeDataModel>();

            SetBinding();
            // Removing the handler before adding it keeps exactly one subscription on SCSubCat.
            SCSubCat.Scrolled -= SCSubCat_Scrolled;
            SCSubCat.Scrolled += SCSubCat_Scrolled;
        }

        /// <summary>
        /// Loads the next page once the scroll position comes within 35 units of the bottom of the
        /// content.
        /// </summary>
        private async void SCSubCat_Scrolled(object sender, ScrolledEventArgs e)
        {
            // This is the largest offset minus 35; e.g. content 1200 high in a 700-high view gives
            // 465, so ScrollY of 465 or more triggers a load.
            double scrollingSpace = SCSubCat.ContentSize.Height - (SCSubCat).Height - 35;
            if (e.ScrollY >= scrollingSpace && flagLoad)
            {
                // Cleared before the await so that further Scrolled events during the request do
                // not start a second load.
                flagLoad = false;
                nowPage++;
                // Past the last page it returns without setting flagLoad back, so no further loads
                // happen until SetBinding runs again; e.g. totalPage 3 and nowPage becoming 4
                // stops here.
                if (nowPage > totalPage)
                {
                    return;
                }
                await SetBinding();
            }
        }

        /// <summary>
        /// Each time the page appears, it either shows the no-internet popup or refreshes the
        /// customer tier data; any exception is shown as an alert with its message.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (!publicClassApi.CheckConnect())
                {
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                }
                else
                {
                    await Utility.GetDataCustomerTier(true);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Fetches the coupon page given by nowPage, maps each JSON entry to a PrivilegeDataModel,
        /// and adds cards for just that page; on error it rolls nowPage back so the same page can
        /// be requested again.
        /// </summary>
        private async Task SetBinding()
        {
            try
            {

                // The loading popup is hidden on both the success path and the catch path.
                await PopupExtension.ShowLoading();
                // Request body: the current customer id, the page to fetch and a fixed page size
                // of 10.
                var paramPolicyId = new
                {
                    CustomerId = UserId.MyProperty,
                    PageNumber = nowPage,
                    PageSize = 10
                };

                // Page 1 means a fresh list, so both the accumulated data and the cards already on
                // screen are discarded before new ones are added.
                if (nowPage == 1)
                {
                    ListMyCoupon_Data = new List<PrivilegeDataModel>();
                    if (StkShowSub.Children != null)
                        StkShowSub.Children.Clear();
                }
                // Holds only this page's coupons, so only new cards are appended on later pages
                // instead of every card being redrawn.
                List<PrivilegeDataModel> PageData = new List<PrivilegeDataModel>();

                // Posts the body to the my-coupon endpoint on the privilege API base URL and gets
                // the raw JSON text back.
                var data = await PublicClass.publicClassApi.PostDataApiAsyncEddy(PublicClass.publicClassApi.UrlApiEddy_Privilege, "api/privilege/mycoupon", paramPolicyId);

                var jsonDocs_MyCoupon = data;

                var jsonDoc_MyCoupon = System.Json.JsonValue.Parse(jsonDocs_MyCoupon);

                if (jsonDoc_MyCoupon != null)
                {
                    // The expected shape is Data.Data.TotalPage plus a Data.Data.MyCoupon array;
                    // if either Data level is null, no coupons are added but the empty page still
                    // goes through display and flagLoad is reset.
                    if (jsonDoc_MyCoupon["Data"] != null)
                    {
                        System.Json.JsonValue json_MyCoupon = jsonDoc_MyCoupon["Data"];

                        if (json_MyCoupon["Data"] != null)
                        {
                            // Refreshed on every page, so the scroll handler always compares
                            // against the latest total.
                            totalPage = int.Parse(json_MyCoupon["Data"]["TotalPage"].ToString());

                            for (int i = 0; i < json_MyCoupon["Data"]["MyCoupon"].Count; i++)
                            {
                                PrivilegeDataModel Pri_Data = new PrivilegeDataModel();

                                Pri_Data.PrivilegeMenuName = "MyCoupon";
                                // Index and seqNo are positions within this page (0 to 9), not
                                // across all loaded pages.
                                Pri_Data.Index = i;
                                Pri_Data.CodeId = int.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["CodeId"].ToString());
                                Pri_Data.PrivilegeID = int.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["PrivilegeId"].ToString());
                                Pri_Data.PrivilegeName = json_MyCoupon["Data"]["MyCoupon"][i]["PrivilegeMobileDes"];
                                // Short display name: names longer than 12 characters keep the
                                // first 12 plus "..."; e.g. a 15-character name becomes 12
                                // characters followed by "...", while a 12-character name stays
                                // unchanged.
                                Pri_Data.PrivilegeName_Show = (Pri_Data.PrivilegeName.Length > 12) ? Pri_Data.PrivilegeName.Substring(0, 12) + "..." : Pri_Data.PrivilegeName;
                                Pri_Data.isHot = false;
                                Pri_Data.IsNew = false;
                                Pri_Data.seqNo = i;
                                Pri_Data.PrivilegeImage = json_MyCoupon["Data"]["MyCoupon"][i]["PrivilegeImage"];
                                Pri_Data.FlagFav = false;
                                // The status flags are read through their string form, so a value
                                // that bool.Parse cannot read throws and ends up in the catch
                                // below.
                                Pri_Data.IsExpired = bool.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["IsExpired"].ToString());
                                Pri_Data.IsUserUsed = bool.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["IsUserUsed"].ToString());
                                Pri_Data.RedeemDateTime = json_MyCoupon["Data"]["MyCoupon"][i]["RedeemDateStringDisplay"];
                                Pri_Data.CodeExpiredDateTime = json_MyCoupon["Data"]["MyCoupon"][i]["CodeExpiredDateStringDisplay"];
                                Pri_Data.IsNearExpired = bool.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["IsNearExpired"].ToString());
                                PageData.Add(Pri_Data);
                                ListMyCoupon_Data.Add(Pri_Data);
                            }

                        }
                    }

                }

                // Cards are built synchronously here before the loading popup is hidden.
                DisplayMyCouponValidate(PageData);
                await PopupExtension.HideLoading();
                // Re-enables scroll loading only after the cards for this page have been added.
                flagLoad = true;
            }
            catch (Exception ex)
            {
                await PopupExtension.HideLoading();
                // Undoes the scroll handler's increment so the next scroll asks for the same page
                // again; e.g. a failed page 3 leaves nowPage at 2, and the next scroll retries 3.
                if (nowPage > 1)
                    nowPage--;
                flagLoad = true;
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }

        }

        /// <summary>
        /// Attached to each detail page opened from a card; on return the whole list is reloaded
        /// from page 1 so changed coupon states are shown.
        /// </summary>
        private async void PrivilegeDetailV3_page_Disappearing(object sender, EventArgs e)
        {
            nowPage = 1;
            await SetBinding();
        }

        /// <summary>
        /// Builds one card per coupon and appends it to StkShowSub in list order. Each card has the
        /// image in an auto-width column and a two-column detail grid in a star column.
        /// </summary>
        private async void DisplayMyCouponValidate(List<PrivilegeDataModel> List_Coupon)
        {

            foreach (var item in List_Coupon)
            {

                TapGestureRecognizer singleTap = new TapGestureRecognizer();

                #region สิทธิ์ของฉัน [Start]

                // The device width is parsed as a number for each item; the image side is a third
                // of it minus 10, e.g. 360 gives 110.
                var Demension = double.Parse(WidthDevice.MyProperty);
                var CardImageDemension = Demension / 3 - 10;
                GridRadius CardView = new GridRadius();
                CardView.BorderWidth = 2;
                CardView.BorderColor = Color.White;
                CardView.RoundedCornerRadius = (int)15.0;
                CardView.VerticalOptions = LayoutOptions.StartAndExpand;
                CardView.HorizontalOptions = LayoutOptions.FillAndExpand;
                CardView.Margin = new Thickness(0);
                CardView.Padding = new Thickness(10);

                Grid main_grid = new Grid
                {
                    BackgroundColor = Color.White,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    Padding = new Thickness(10),

                };
                main_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                main_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });


                CachedImage Cached_image = new CachedImage { Source = ImageSource.FromUri(new Uri(item.PrivilegeImage)), HeightRequest = CardImageDemension, WidthRequest = CardImageDemension, Aspect = Aspect.AspectFit, Margin = new Thickness(0), HorizontalOptions = LayoutOptions.CenterAndExpand };
                Grid.SetColumn(Cached_image, 0);
                Grid.SetRow(Cached_image, 0);
                main_grid.Children.Add(Cached_image);

                #region Expired image
                // The status badge goes into the same cell as the coupon image, so it is drawn
                // over it; a used coupon shows the used badge even if it is also expired.
                if (item.IsExpired || item.IsUserUsed)
                {
                    CachedImage Cached_image_status = new CachedImage { Source = item.IsUserUsed ? "code_used_badge_t.png" : "code_expired_badge_t.png", HeightRequest = CardImageDemension, WidthRequest = CardImageDemension, Aspect = Aspect.AspectFit, Margin = new Thickness(0), HorizontalOptions = LayoutOptions.CenterAndExpand };
                    Grid.SetColumn(Cached_image_status, 0);
                    Grid.SetRow(Cached_image_status, 0);
                    main_grid.Children.Add(Cached_image_status);
                }
                #endregion Expired image

                #region Display Detail
                Grid display_Detail_Grid = new Grid()
                {
                    RowSpacing = 1,
                    Padding = new Thickness(10),
                    ColumnDefinitions = new ColumnDefinitionCollection
                            {
                                new ColumnDefinition{Width=GridLength.Star},
                                new ColumnDefinition{Width=GridLength.Star},

                            },
                    RowDefinitions = new RowDefinitionCollection {
                            new RowDefinition{Height=GridLength.Auto},
                            new RowDefinition{Height=GridLength.Auto},
                            new RowDefinition{Height=GridLength.Auto},
                            new RowDefinition{Height=GridLength.Auto},
                        }
                };
                // Title line limit: 3 by default, 2 on iOS tablets and on every Android idiom
                // except tablet, so iOS phones and Android tablets keep 3.
                var maxLines = 3;
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
                    {
                        maxLines = 2; // for our page , there is only 2 line , so use this condition
                    }

                }
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone || Xamarin.Forms.Device.Idiom == TargetIdiom.TV || Xamarin.Forms.Device.Idiom == TargetIdiom.Unsupported || Xamarin.Forms.Device.Idiom == TargetIdiom.Watch)
                    {
                        maxLines = 2; // for our page , there is only 2 line , so use this condition
                    }
                }

                // Row 0 holds the full name across both columns; the 12-character short name is
                // not used here.
                Label PromotionName_Fav_Label = new Label
                {
                    Text = item.PrivilegeName,
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderBoldStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = maxLines,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.FromHex("#666666"),
                    StyleId = item.PrivilegeID.ToString(),
                };
                Grid.SetColumn(PromotionName_Fav_Label, 0);
                Grid.SetRow(PromotionName_Fav_Label, 0);
                Grid.SetColumnSpan(PromotionName_Fav_Label, 2);


                Label RedeemDateCollected = new Label
                {
                    Text = "วันกดรับสิทธิ์",
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.FromHex("#666666"),
                    StyleId = item.PrivilegeID.ToString(),
                };
                // The expiry heading and its value turn red when the coupon is near expiry or
                // already expired, and stay grey otherwise.
                Label codeExpiredDate = new Label
                {
                    Text = "วันหมดอายุ",
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = (item.IsNearExpired || item.IsExpired) ? Color.Red : Color.FromHex("#666666"),
                    StyleId = item.PrivilegeID.ToString(),
                };

                // Row 1 holds the two headings side by side, and row 2 below holds the matching
                // redeem and expiry date strings.
                Grid.SetColumn(RedeemDateCollected, 0);
                Grid.SetRow(RedeemDateCollected, 1);
                Grid.SetColumn(codeExpiredDate, 1);
                Grid.SetRow(codeExpiredDate, 1);

                Label redeemCollectedDate = new Label
                {
                    Text = item.RedeemDateTime,
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.FromHex("#666666"),
                    StyleId = item.PrivilegeID.ToString(),
                };
                Label codeExpiredLabel = new Label
                {
                    Text = item.CodeExpiredDateTime,
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = (item.IsNearExpired || item.IsExpired) ? Color.Red : Color.FromHex("#666666"),
                    StyleId = item.PrivilegeID.ToString(),
                };

                Grid.SetColumn(redeemCollectedDate, 0);
                Grid.SetRow(redeemCollectedDate, 2);
                Grid.SetColumn(codeExpiredLabel, 1);
                Grid.SetRow(codeExpiredLabel, 2);

                #region footer
                var footer_icon_text = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5 };
                var footer_icon = new Image() { Source = "gift.png", WidthRequest = 15, HeightRequest = 15, Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.CenterAndExpand };
                footer_icon_text.Children.Add(footer_icon); // show gift or status

                // Row 3 footer: next to the gift icon, a used or expired coupon shows a status
                // text (blue for used, red for expired, with used winning), and any other coupon
                // shows the tap prompt.
                if (item.IsExpired || item.IsUserUsed)
                {
                    Label footer_text = new Label
                    {
                        Text = item.IsUserUsed ? "ใช้สิทธิ์แล้ว" : "รหัสหมดอายุ",
                        Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                        LineBreakMode = LineBreakMode.TailTruncation,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        TextColor = item.IsUserUsed ? Color.FromHex("055eac") : Color.Red,
                        StyleId = item.PrivilegeID.ToString(),
                    };
                    footer_icon_text.Children.Add(footer_text); // show expired
                }
                else
                {

                    // The prompt is underlined by a second grid row fixed at 1 unit high, which
                    // holds a BoxView in the same colour as the text.
                    Grid footer_grid = new Grid
                    {
                        RowSpacing = 0,
                        RowDefinitions = {
                            new RowDefinition{Height=GridLength.Auto},
                            new RowDefinition{Height=new GridLength(1)},
                        },
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        Margin = new Thickness(0),
                        Padding = new Thickness(0),
                    };
                    Label footer_text_0 = new Label
                    {
                        Text = "กดเพื่อใช้รหัส",
                        Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                        LineBreakMode = LineBreakMode.TailTruncation,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        TextColor = Color.FromHex("#52C2F3"),
                        StyleId = item.PrivilegeID.ToString(),
                    };

                    Grid.SetColumn(footer_text_0, 0);
                    Grid.SetRow(footer_text_0, 0);
                    footer_grid.Children.Add(footer_text_0);

                    BoxView line_footer = new BoxView { HeightRequest = 1, BackgroundColor = Color.FromHex("#52C2F3") };
                    Grid.SetColumn(line_footer, 0);
                    Grid.SetRow(line_footer, 1);
                    footer_grid.Children.Add(line_footer);

                    footer_icon_text.Children.Add(footer_grid);
                    footer_grid = null;
                    footer_text_0 = null;
                    line_footer = null;
                }
                Grid.SetColumn(footer_icon_text, 0);
                Grid.SetRow(footer_icon_text, 3);
                Grid.SetColumnSpan(footer_icon_text, 2);
                #endregion footer

                display_Detail_Grid.Children.Add(PromotionName_Fav_Label);
                display_Detail_Grid.Children.Add(RedeemDateCollected);
                display_Detail_Grid.Children.Add(codeExpiredDate);
                display_Detail_Grid.Children.Add(redeemCollectedDate);
                display_Detail_Grid.Children.Add(codeExpiredLabel);
                display_Detail_Grid.Children.Add(footer_icon_text);
                Grid.SetColumn(display_Detail_Grid, 1);

                main_grid.Children.Add(display_Detail_Grid);
                #endregion Display Detail

                CardView.Children.Add(main_grid);
                // Only usable coupons get a tap recognizer, so used or expired cards do nothing
                // when tapped.
                if (!item.IsExpired && !item.IsUserUsed)
                {
                    // The lambda captures this item and this page's list, so the detail page
                    // receives only the coupons from the page the card was loaded with.
                    singleTap.Tapped += (object s, EventArgs e) => { PrivilegeSelect_Clicked(item, List_Coupon); };
                    CardView.GestureRecognizers.Add(singleTap);
                }

                StkShowSub.Children.Add(CardView);

                CardView = null;
                main_grid = null;
                Cached_image = null;
                display_Detail_Grid = null;
                PromotionName_Fav_Label = null;
                RedeemDateCollected = null;
                codeExpiredDate = null;
                redeemCollectedDate = null;
                codeExpiredLabel = null;
                footer_icon_text = null;
                footer_icon = null;



                #endregion สิทธิ์ของฉัน [End]
            }
        }

        /// <summary>
        /// Opens the detail page for a coupon under the FlagClick guard and subscribes to its
        /// Disappearing event so this list reloads when the user comes back.
        /// </summary>
        private async void PrivilegeSelect_Clicked(PrivilegeDataModel Data, List<PrivilegeDataModel> ListData)
        {

            if (FlagClick)
            {
                FlagClick = false;
                PrivilegeDetailV3 PrivilegeDetailV3_page = new PrivilegeDetailV3(Data, ListData);
                // A new page and a new subscription are created on every tap, so each opened
                // detail page triggers exactly one reload when it disappears.
                PrivilegeDetailV3_page.Disappearing += PrivilegeDetailV3_page_Disappearing;
                await Navigation.PushAsync(PrivilegeDetailV3_page);
                // Reset once PushAsync has finished, so taps are accepted again while the detail
                // page is showing.
                FlagClick = true;
            }
        }

        /// <summary>
        /// Builds a tile with the privilege image framed in a rounded border and, when flagged, a
        /// New or Hot badge at the top right; New takes precedence over Hot.
        /// </summary>
        private StackLayout PrivilegeDesign(PrivilegeDataModel Data, int Index)
        {

            var Demension = double.Parse(PublicClass.WidthDevice.MyProperty);
            // Computed but not used; the image size below is set directly from Demension.
            var CardImageDemension = Demension / 2;

            StackLayout StkLyMain = new StackLayout { Padding = new Thickness(0) };
            Grid gd = new Grid { Padding = new Thickness(0) };

            GridRadius gdRdNew = new GridRadius()
            {
                WidthRequest = 50,
                HeightRequest = 20,
                BorderWidth = 2,
                BorderColor = Color.White,
                RoundedCornerRadius = (int)15.0,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, -10, 8, 0)
            };


            Label lblNew = new Label
            {
                Text = "New",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#055eac"),
                BackgroundColor = Color.FromHex("#52C2F3")
            };

            Label lblHot = new Label
            {
                Text = "Hot",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#f2f2f2"),
                BackgroundColor = Color.OrangeRed
            };

            GridRadius cardContactFrame = new GridRadius()
            {
                BorderWidth = 2,
                BorderColor = Color.FromHex("#52C2F3"),
                RoundedCornerRadius = (int)15.0,
                Margin = new Thickness(0, 0, 0, 0)
            };

            // The image side is half the device width minus 15 on phones, then reduced to a third
            // minus 15 on tablets; e.g. width 360 gives 165 on a phone.
            CachedImage CI_Img = new CachedImage()
            {
                Source = ImageSource.FromUri(new Uri(Data.PrivilegeImage)),
                HeightRequest = Demension / 2 - 15,
                WidthRequest = Demension / 2 - 15,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0)
            };
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                CI_Img.WidthRequest = Demension / 3 - 15;
                CI_Img.HeightRequest = Demension / 3 - 15;
            }
            cardContactFrame.Children.Add(CI_Img);
            // The frame and the badge are each wrapped in a grid and placed in cell 0,0 of gd, so
            // the badge overlaps the image, pulled up by its -10 top margin.
            gd.Children.Add(new Grid { Children = { cardContactFrame } }, 0, 0);
            if (Data.IsNew)
            {
                gdRdNew.Children.Add(lblNew);
                gd.Children.Add(new Grid { Children = { gdRdNew } }, 0, 0);
            }
            else if (Data.isHot)
            {
                gdRdNew.Children.Add(lblHot);
                gd.Children.Add(new Grid { Children = { gdRdNew } }, 0, 0);
            }

            // The column count matches the image sizing: three tiles per row on tablets, two
            // elsewhere.
            int numColumn = Device.Idiom == TargetIdiom.Tablet ? 3 : 2;

            // Column is Index mod numColumn and row is Index divided by numColumn; e.g. Index 5
            // gives column 1, row 2 with two columns, and column 2, row 1 with three.
            Grid.SetColumn(StkLyMain, Index - numColumn * (Index / numColumn));
            Grid.SetRow(StkLyMain, Index / numColumn);

            TapGestureRecognizer G_TapGest = new TapGestureRecognizer();
            G_TapGest.Tapped += (s, e) => FrameSelect_Clicked(Data);
            gd.GestureRecognizers.Add(G_TapGest);
            StkLyMain.Children.Add(gd);

            return StkLyMain;
        }

        /// <summary>
        /// Opens the detail page for a single privilege without animation, under the shared
        /// FlagClick guard, and without the reload-on-return hook.
        /// </summary>
        private async void FrameSelect_Clicked(PrivilegeDataModel Data)
        {
            if (FlagClick)
            {
                FlagClick = false;

                await Navigation.PushAsync(new PrivilegeDetailV3(Data), false);

                FlagClick = true;
            }
        }

        /// <summary>
        /// Under the FlagClick guard, waits 100 ms, reads the number of menu children and doubles
        /// the index (e.g. 3 gives 6), and clears flagFirst after its first run.
        /// </summary>
        private async Task CategoryIconSelect_Clicked(int index)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Task.Delay(100);
                var Child_34 = (stackLayout_menu.Children).Count();
                var index_show = index * 2;
                var flag = flagFirst ? false : true;
                flagFirst = false;

                FlagClick = true;
            }
        }
    }
}
