/*
 * Shows the detail page for one privilege and lets the member add or remove it as a favourite,
 * redeem it, or open its linked description. A constructor stores the privilege data it is given.
 * Each time the page appears, OnAppearing checks the connection and the member's tier before
 * calling RefreshData. The tap handlers share the FlagClick flag so that only one of them runs at
 * a time. Closing the coupon popup opened by a redeem calls RefreshData again, and the image
 * carousel and its dot indicator are both bound to the same Pages and CurrentPage properties.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CustomerApp.Controller;
using Controls = CustomerApp.Controls;
using CustomerApp.PublicClass;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using CustomerApp.Utilitys;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.Model;
using CustomerApp.Controls;
using System.Linq;
using CustomerApp.Utilitys.Extensions;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeDetailV3 : ContentPage
    {
        PriV3Model viewModel;
        private privilegeByCategory _Cat_Data = new privilegeByCategory();
        PrivilegeDataModel _Data = new PrivilegeDataModel();
        PrivilegeDataModel _ResPri_Data = new PrivilegeDataModel();
        List<PrivilegeDataModel> _List_Data = new List<PrivilegeDataModel>();
        List<HomeViewModel> lstData = new List<HomeViewModel>();
        /// <summary>
        /// Parsed from the device width string once, when the page is built; a non-numeric value
        /// makes construction throw.
        /// </summary>
        double MaxWidth = Double.Parse(CustomerApp.PublicClass.WidthDevice.MyProperty);
        bool Flag_fav = false;
        /// <summary>
        /// Guards the favourite, redeem and description handlers: each one clears it while it works
        /// and sets it back afterwards, so a second tap during an await is ignored.
        /// </summary>
        bool FlagClick = true;

        /// <summary>
        /// Holds the first natural height measured for the detail WebView. While it is 0, the
        /// height handler is still sizing that view; once it is set, any later HeightRequest change
        /// is reset to auto.
        /// </summary>
        double FirstHeight = 0;
        /// <summary>
        /// The minimum height that both WebView height handlers enforce before a natural height is
        /// accepted.
        /// </summary>
        double height_DC = 0;
        /// <summary>
        /// Does the same job as FirstHeight, but for the condition WebView.
        /// </summary>
        double FirstHeight_C = 0;

        PriRedeem Redeem_Data = new PriRedeem();
        /// <summary>
        /// Picks what a successful redeem does: 1 opens the coupon popup, 2 opens the tier card
        /// page, and any other value, including the starting 3, does nothing more.
        /// </summary>
        int TypeRedeem = 3;
        /// <summary>
        /// The target opened by ViewDescription_Tapped; its file extension decides which viewer is
        /// used.
        /// </summary>
        string Url = "";
        bool IsUnlimited = true;
        /// <summary>
        /// Must be true for a tap to start a new redeem request.
        /// </summary>
        bool IsCanRedeem = true;
        string Detail_ori = "";
        string Condition_ori = "";
        string TappedIs = "D";
        /// <summary>
        /// Set to false each time the page appears and to true after the coupon popup closes, just
        /// before the refresh it triggers.
        /// </summary>
        bool FormClosePopup = false;
        /// <summary>
        /// Becomes "MyCoupon" after a code-based redeem succeeds, so later taps on the redeem
        /// button reopen the coupon popup instead of redeeming again.
        /// </summary>
        string _PrivilegeMenuName = "";
        private IEventTracker eventTracker;

        /// <summary>
        /// Builds the page from a single privilege. All three constructors run the same setup and
        /// differ only in which extra data they keep.
        /// </summary>
        public PrivilegeDetailV3(PrivilegeDataModel Data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            // The helper takes the existing TabMenuModel and returns the one the page keeps, with
            // both member bars turned on.
            TabMenuModel = MainControl.SetTierMainMenuPage(TabMenuModel, Navigation, "PrivilegeDetail", this, enInformMemberBar: true, enMemberBar: true);
            eventTracker = DependencyService.Get<IEventTracker>();
            _Data = Data;
            _PrivilegeMenuName = "";
        }
        /// <summary>
        /// Keeps a list of privileges alongside the one being shown.
        /// </summary>
        public PrivilegeDetailV3(PrivilegeDataModel Data, List<PrivilegeDataModel> List_Data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetTierMainMenuPage(TabMenuModel, Navigation, "PrivilegeDetail", this, enInformMemberBar: true, enMemberBar: true);
            eventTracker = DependencyService.Get<IEventTracker>();
            _List_Data = List_Data;
            _Data = Data;
            _PrivilegeMenuName = "";

        }
        /// <summary>
        /// Keeps a second privilege object whose favourite flags are updated together with _Data in
        /// Fav_Tapped.
        /// </summary>
        public PrivilegeDetailV3(PrivilegeDataModel Data, PrivilegeDataModel ResPri_Data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetTierMainMenuPage(TabMenuModel, Navigation, "PrivilegeDetail", this, enInformMemberBar: true, enMemberBar: true);
            eventTracker = DependencyService.Get<IEventTracker>();
            _Data = Data;
            _ResPri_Data = ResPri_Data;
            _PrivilegeMenuName = "";

        }

        /// <summary>
        /// Runs on every appearance, including a return from pushed pages. It stops early with a
        /// popup when there is no connection. It sends the member back to the root page with an
        /// alert when the tier is 0 or less. Otherwise it loads the data through RefreshData. Any
        /// exception is shown to the user as an alert.
        /// </summary>
        protected async override void OnAppearing()
        {
            eventTracker.SetScreenName("privilage_detail");

            base.OnAppearing();

            try
            {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }

                // The tier is fetched again before TierLevel is read, so the check below uses
                // up-to-date data.
                await Utility.GetDataCustomerTier(true);

            if (TierLevel.MyProperty <= 0)
            {
                await DisplayAlert("แจ้งเตือน", "สิทธิพิเศษไม่ตรงตามเงื่อนไขที่กำหนด", "OK");
                await Navigation.PopToRootAsync();
                return;
            }

            FormClosePopup = false;
            await RefreshData();
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the text cannot be parsed, for example "12" gives
        /// 12, while "" or "null" gives null. This keeps one bad field in the redeem response from
        /// failing the whole redeem. Parsing follows the current culture.
        /// </summary>
        private Int32? ParseIntJson(String json)
        {
            try
            {
                return Int32.Parse(json);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Does the same as ParseIntJson for doubles: text that cannot be parsed gives null.
        /// Parsing follows the current culture, so the decimal separator depends on the device
        /// settings.
        /// </summary>
        private double? ParseDoubleJson(String json)
        {
            try
            {
                return Double.Parse(json);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Accepts "True" or "false" in any letter case; any other text, including empty text,
        /// gives false rather than an error.
        /// </summary>
        private bool ParseBoolJson(String json)
        {
            try
            {
                return Boolean.Parse(json);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Makes lbDetail as tall as the whole allocated page height each time the page is laid
            // out.
            lbDetail.HeightRequest = height;
        }

        void ScrollViewPri_SizeChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sizes the detail WebView to its content. Example with height_DC at 200: a measured
        /// height of 150 is raised to 200. A height of 400 is stored in FirstHeight and requested.
        /// That change to HeightRequest fires this handler again, and since FirstHeight is now set,
        /// the request is reset to -1 (auto). Every property change shows and then hides the
        /// loading popup.
        /// </summary>
        private async void WebTestHtml_Detail_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            await PopupExtension.ShowLoading();
            if (e.PropertyName == VisualElement.HeightProperty.PropertyName)
            {
            var ele = sender as WebView;

            if (FirstHeight == 0)
            {
                if (ele.Height == height_DC)
                {
                    // The view already matches the minimum, so the request is set to auto.
                    ele.HeightRequest = -1;
                }
                else if (ele.Height < height_DC || ele.Height == 0)
                {
                    ele.HeightRequest = height_DC;
                }
                else
                {
                    FirstHeight = ele.Height;
                    ele.HeightRequest = ele.Height;
                }
            }
            }

            if (e.PropertyName == VisualElement.HeightRequestProperty.PropertyName)
            {
            // Only after a natural height has been recorded does the request go back to auto.
            // Before that, the minimum height set above must be kept.
            if (FirstHeight != 0)
            {
                var ele = sender as WebView;
                ele.HeightRequest = -1;
                }
            }
            await PopupExtension.HideLoading();
        }

        /// <summary>
        /// Works the same way as the detail handler, but uses FirstHeight_C so that the two
        /// WebViews keep separate state while sharing the height_DC minimum.
        /// </summary>
        private async void WebTestHtml_Condition_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            await PopupExtension.ShowLoading();
            if (e.PropertyName == VisualElement.HeightProperty.PropertyName)
            {
                var ele = sender as WebView;
                if (FirstHeight_C == 0)
                {
                    if (ele.Height == height_DC)
                    {
                        ele.HeightRequest = -1;
                    }
                    else if (ele.Height < height_DC || ele.Height == 0)
                    {
                        ele.HeightRequest = height_DC;
                    }
                    else
                    {
                        FirstHeight_C = ele.Height;
                        ele.HeightRequest = ele.Height;
                    }
                }
            }

            if (e.PropertyName == VisualElement.HeightRequestProperty.PropertyName)
            {
                if (FirstHeight_C != 0)
                {
                    var ele = sender as WebView;
                    ele.HeightRequest = -1;
                }
            }
            await PopupExtension.HideLoading();
        }

        /// <summary>
        /// Toggles the favourite state on the server. If _Data.FlagFav is already set it calls the
        /// remove endpoint, otherwise the add endpoint. The local state and icon change only when
        /// the response reports Successed. An empty response or an exception shows an alert and
        /// leaves the flags unchanged.
        /// </summary>
        async void Fav_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {                
                eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("click-add_to_favourite-" + _Data.PrivilegeName, "privilege_detail"));

                FlagClick = false;
                await PopupExtension.ShowLoading();

                if (_Data.FlagFav)
                {
                    try
                    {
                        // A missing MenuId is sent as a null CATEGORY_ID.
                        int? MENU_ID = _Data.MenuId != null ? _Data.MenuId.Value : (int?)null;
                        var paramPolicyId = new { PRIVILEGE_ID = _Data.PrivilegeID, MEMBER_NO = CustomerApp.PublicClass.UserId.MyProperty, CATEGORY_ID = MENU_ID };
                        var json_save = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "LORNEVIA/RemoveFavouritePrivilegeV2/", paramPolicyId);
                        if ((json_save != null) && (json_save != ""))
                        {
                            var jsonDoc = JObject.Parse(json_save);
                            // The "output" member is parsed a second time with System.Json so that
                            // Successed can be read directly as a bool.
                            var Datas = System.Json.JsonValue.Parse(jsonDoc["output"].ToString());
                            if (Datas["Successed"])
                            {
                                Flag_fav = false;
                                _Data.FlagFav = false;
                                // flag_check is set on both objects so that whoever holds them can
                                // tell that the favourite state was changed here.
                                _Data.flag_check = true;
                                Fav.Source = "heart_FV2";

                                // _ResPri_Data is updated along with _Data so both show the same
                                // favourite state.
                                _ResPri_Data.flag_check = true;
                                _ResPri_Data.FlagFav = false;
                                PopupExtension.HideLoading();
                            }
                            else
                            {
                                PopupExtension.HideLoading();
                                await DisplayAlert("แจ้งเตือน", (String)Datas["ErrorMessage"], "OK");
                            }
                        }
                        else
                        {
                            PopupExtension.HideLoading();
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                        }
                    }
                    catch (Exception ex)
                    {
                        PopupExtension.HideLoading();
                        await DisplayAlert("แจ้งเตือน", ex.ToString(), "OK");
                    }
                }
                else
                {
                    await PopupExtension.ShowLoading();
                    try
                    {
                        int? MENU_ID = _Data.MenuId != null ? _Data.MenuId.Value : (int?)null;
                        var paramPolicyId = new { PRIVILEGE_ID = _Data.PrivilegeID, MEMBER_NO = CustomerApp.PublicClass.UserId.MyProperty, CATEGORY_ID = MENU_ID };
                        var json_save = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "LORNEVIA/AddFavouritePrivilegeV2/", paramPolicyId);
                        if ((json_save != null) && (json_save != ""))
                        {
                            var jsonDoc = JObject.Parse(json_save);
                            var Datas = System.Json.JsonValue.Parse(jsonDoc["output"].ToString());
                            if (Datas["Successed"])
                            {
                                Flag_fav = true;
                                _Data.FlagFav = true;
                                Fav.Source = "heart_B";

                                _ResPri_Data.flag_check = true;
                                _ResPri_Data.FlagFav = true;
                                _Data.flag_check = true;

                                PopupExtension.HideLoading();
                            }
                            else
                            {
                                PopupExtension.HideLoading();
                                await DisplayAlert("แจ้งเตือน", (String)Datas["ErrorMessage"], "OK");
                            }
                        }
                        else
                        {
                            PopupExtension.HideLoading();
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                        }
                    }
                    catch (Exception ex)
                    {
                        PopupExtension.HideLoading();
                        await DisplayAlert("แจ้งเตือน", ex.ToString(), "OK");
                    }

                    FlagClick = true;
                }

                FlagClick = true;
            }
        }

        /// <summary>
        /// Asks the member to confirm, then posts the redeem request and builds a PriRedeem from
        /// the returned "Data" object. What happens next depends on TypeRedeem. When a redeem is
        /// not allowed but a coupon already exists, the tap reopens the coupon popup instead. Any
        /// exception is logged to Sentry without waiting, FlagClick is reset, and the message is
        /// shown.
        /// </summary>
        async void Redeem_Tapped(object sender, EventArgs e)
        {
            try
            {

            if (FlagClick && IsCanRedeem)
            {
                eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("click-get_privilege-" + _Data.PrivilegeName, "privilege_detail"));

                FlagClick = false;
                var result = await DisplayAlert("แจ้งเตือน", "กรุณากด \"ยืนยัน\" การรับสิทธิ์", "ยืนยัน", "ยกเลิก");
                if (result)
                {
                    eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("click-confirm-" + _Data.PrivilegeName, "privilege_detail"));

                    var paramPolicyId = new { userMembershipID = CustomerApp.PublicClass.UserId.MyProperty, privilegeId = _Data.PrivilegeID };
                    var json_save = await publicClassApi.PostDataApiAsyncEddy(publicClassApi.UrlApiEddy_Privilege, "api/privilege/redeem", paramPolicyId);
                    // JObject.Parse throws when json_save is null or not JSON, and the catch below
                    // handles that case.
                    var jsonDoc = JObject.Parse(json_save);
                    if (jsonDoc != null)
                    {
                        if (jsonDoc["Data"] != null && jsonDoc["Data"].ToString() != "")
                        {
                            JToken resource_redeem = JToken.Parse(jsonDoc["Data"].ToString());
                            if (resource_redeem != null)
                            {
                                // This is a local variable, so the Redeem_Data field used when the
                                // popup is reopened is not changed here.
                                PriRedeem Redeem_Data = new PriRedeem() { IsUserUsed = false };
                                Redeem_Data.NameId = resource_redeem["NameId"].ToString();
                                Redeem_Data.PrivilegeId = ParseIntJson(resource_redeem["PrivilegeId"].ToString());
                                Redeem_Data.RedeemByCode = ParseIntJson(resource_redeem["RedeemByCode"].ToString());
                                Redeem_Data.RedeemCode = resource_redeem["RedeemCode"].ToString();
                                Redeem_Data.IsRedeem = ParseBoolJson(resource_redeem["IsRedeem"].ToString());
                                // The image comes from the first entry of lstData rather than from
                                // the redeem response.
                                Redeem_Data.PrivilegeImage = lstData.FirstOrDefault().ImageUrl;
                                Redeem_Data.PrivilegeMobileDes = resource_redeem["PrivilegeMobileDes"].ToString();
                                Redeem_Data.CodeId = ParseIntJson(resource_redeem["CodeId"].ToString());
                                Redeem_Data.CodeExpiredDateTime = resource_redeem["CodeExpiredDateStringDisplay"].ToString();

                                if (TypeRedeem == 1)
                                {
                                    // A coupon is shown only when the server marks the privilege
                                    // as redeemed and returns a code type. Otherwise the server's
                                    // RedeemAlert text is shown.
                                    if (Redeem_Data.IsRedeem && Redeem_Data.RedeemByCode != null)
                                    {
                                        _PrivilegeMenuName = "MyCoupon";
                                        _Data.CodeId = Redeem_Data.CodeId;
                                        PopupRedeemPrivilegeV2 couponPopup = new PopupRedeemPrivilegeV2(_Data, Redeem_Data);
                                        // Removing the handler before adding it keeps a single
                                        // subscription, so RefreshData runs only once when the
                                        // popup closes.
                                        couponPopup.Disappearing -= CouponPopup_Disappearing;
                                        couponPopup.Disappearing += CouponPopup_Disappearing;
                                        await PopupExtension.PushPopup(couponPopup);
                                    }
                                    else
                                    {
                                        string Alert_text = resource_redeem["RedeemAlert"].ToString();
                                        await DisplayAlert("คำเตือน", Alert_text, "ตกลง");
                                    }
                                }
                                else if (TypeRedeem == 2)
                                {
                                    await Navigation.PushAsync(new PrivilegeCardTier(true), false);
                                }
                                else
                                {

                                }
                            }
                        }
                        await PopupExtension.HideLoading();
                    }
                }
                else
                {
                    eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("click-cancel-" + _Data.PrivilegeName, "privilege_detail"));
                }

                FlagClick = true;
            }
            else if (FlagClick && _Data.PrivilegeMenuName == "MyCoupon" || _PrivilegeMenuName == "MyCoupon")
            {
                FlagClick = false;
                PopupRedeemPrivilegeV2 couponPopup = new PopupRedeemPrivilegeV2(_Data, Redeem_Data);
                couponPopup.Disappearing -= CouponPopup_Disappearing;
                couponPopup.Disappearing += CouponPopup_Disappearing;
                await PopupExtension.PushPopup(couponPopup);
                FlagClick = true;
            }
            }

            catch (Exception ex)
            {
                _ = publicClassApi.SendLogSentry("privilege-redeem", ex);
                FlagClick = true;
                await DisplayAlert("Error", ex.Message, "ตกลง");
            }
        }


        /// <summary>
        /// Runs when the coupon popup closes. It marks that the popup was closed, waits 100 ms and
        /// then reloads the page data, so the page shows the state after the redeem.
        /// </summary>
        async void CouponPopup_Disappearing(object sender, EventArgs e)
        {
            FormClosePopup = true;
            await Task.Delay(100);
            await RefreshData();
        }

        /// <summary>
        /// Opens Url in a viewer chosen by a substring test, checked in order: ".png" or ".jpg"
        /// opens the picture page, then ".pdf" opens the PDF page, and anything else opens the web
        /// page. For example, "file.pdf?x=1" opens the PDF page, but a URL that contains both
        /// ".jpg" and ".pdf" opens the picture page.
        /// </summary>
        private async void ViewDescription_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                var _Url = Url;
                if (_Url.Contains(".png") || _Url.Contains(".jpg"))
                {
                    await Navigation.PushAsync(new WebShowPicture(_Url));
                }
                else if (_Url.Contains(".pdf"))
                {
                    await Navigation.PushAsync(new WebShowPDF(_Url, ""));
                }
                else
                {
                    await Navigation.PushAsync(new WebViewLanding(_Url));
                }
            }

            // FlagClick is restored only after the page push has finished, so a quick second tap
            // cannot push the page twice.
            FlagClick = true;
        }

        /// <summary>
        /// Builds an auto-sliding image carousel whose slides are as wide as the device and half as
        /// tall: a width of 360 gives 180-high images cropped to fill. ItemsSource and the two-way
        /// SelectedItem are bound to the Pages and CurrentPage properties of the BindingContext.
        /// </summary>
        CarouselLayout CreatePagesCarousel()
        {
            // This local copy hides the field and reads the device width again each time the
            // carousel is built.
            double MaxWidth = Double.Parse(CustomerApp.PublicClass.WidthDevice.MyProperty);
            var CarouselList = new CarouselLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FlagClick = true,
                AutoSlide = true,
                DelayTime = 5000,
                ItemTemplate = new DataTemplate(() =>
                {
                    var view = new ContentView
                    {
                        WidthRequest = MaxWidth,
                    };

                    var image = new CachedImage
                    {
                        WidthRequest = MaxWidth,
                        HeightRequest = MaxWidth / 2,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Aspect = Aspect.AspectFill,
                    };
                    // Each slide item must have an ImageUrl property for its image to load.
                    image.SetBinding(CachedImage.SourceProperty, "ImageUrl");

                    view.Content = new StackLayout
                    {
                        Children = { image }
                    };
                    return view;
                })
            };
            CarouselList.SetBinding(CarouselLayout.ItemsSourceProperty, "Pages");
            CarouselList.SetBinding(CarouselLayout.SelectedItemProperty, "CurrentPage", BindingMode.TwoWay);
            return CarouselList;
        }

        /// <summary>
        /// Wraps the dot indicator with a 13-unit bottom margin so it sits apart from the content
        /// below.
        /// </summary>
        View CreatePagerIndicatorContainer()
        {
            var stackLayout = new StackLayout();

            stackLayout.Margin = new Thickness(0, 0, 0, 13);
            stackLayout.Children.Add(CreatePagerIndicators());

            return stackLayout;
        }

        /// <summary>
        /// The dots bind to the same Pages and CurrentPage as the carousel, so the highlighted dot
        /// follows the slide on screen; their CurrentPage binding uses the default mode, while the
        /// carousel's is two-way.
        /// </summary>
        View CreatePagerIndicators()
        {
            var dots = new PagerIndicatorDots
            {
                DotSize = 5,
                DotColor = Color.Black
            };
            dots.SetBinding(PagerIndicatorDots.ItemsSourceProperty, "Pages");
            dots.SetBinding(PagerIndicatorDots.SelectedItemProperty, "CurrentPage");

            return dots;
        }

    }
}
