/*
 * Loads the detail of one privilege or coupon from a web API and fills the page's banner, quota,
 * progress, redeem button and favourite icon from the reply. RefreshData picks the coupon-detail
 * endpoint when the menu name is "MyCoupon" and the product endpoint otherwise. Both branches
 * parse the JSON, build lstData for the banner and set shared fields such as TypeRedeem, Url,
 * height_DC, Detail_ori and IsUnlimited before queuing InitData on the main thread. For category
 * and EveryCare menus a second request then decides whether the privilege is a favourite. A
 * loading popup is shown at the start and hidden on every exit path, including errors.
 */
using Acr.UserDialogs;
using CustomerApp.Model;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace CustomerApp.Views.HappyLifeClub
{
    public partial class PrivilegeDetailV3 : ContentPage
    {
        #region "Properties"
        /// <summary>
        /// Index of the banner image currently shown; not assigned anywhere in this method.
        /// </summary>
        public int CurrentImageIndex { get; set; }
        private bool FirstLoadBanner { get; set; }
        /// <summary>
        /// Keeps the badge image that the coupon branch adds to Stack_FullCode when the user has
        /// already used the code. It is replaced on each refresh that takes that path.
        /// </summary>
        private CachedImage CodeFullPic { get; set; }
        /// <summary>
        /// Keeps the badge image added to Stack_FullCode when IsFullCode is true, in either the
        /// coupon or the product branch.
        /// </summary>
        private CachedImage NotAvailablePic { get; set; }
        #endregion
        /// <summary>
        /// Must run where it can touch page controls, because most UI properties are set directly
        /// rather than through the main-thread queue. Any exception, including a failed parse or a
        /// missing JSON key, ends in the catch block, which hides the loading popup and shows the
        /// exception text.
        /// </summary>
        private async System.Threading.Tasks.Task RefreshData()
        {
            try
            {
                // The device width is stored as a string and parsed with the current culture. A
                // value such as "411.43" gives MaxWidth 411.43, and every banner and badge size
                // below is derived from it. A malformed value throws and goes to the catch block.
                MaxWidth = double.Parse(PublicClass.WidthDevice.MyProperty);

                // The loading popup is queued to the main thread and not awaited, so the request
                // below may start before the popup appears.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    PopupExtension.ShowLoading();
                });

                // Both the model's menu name and the page's own _PrivilegeMenuName field are
                // checked, so the coupon path is used if either one says "MyCoupon".
                if (_Data.PrivilegeMenuName == "MyCoupon" || _PrivilegeMenuName == "MyCoupon")
                {
                    // The coupon request is keyed by the current user and the coupon's CodeId, not
                    // by the privilege id.
                    var param = new
                    {
                        NameId = PublicClass.UserId.MyProperty,
                        CodeId = _Data.CodeId,
                    };

                    var strResult = await PublicClass.publicClassApi.PostDataApiAsyncEddy(PublicClass.publicClassApi.UrlApiEddy_Privilege, "api/privilege/coupondetail", param);

                    // JObject.Parse throws if the reply is not a JSON object, for example an empty
                    // string. That exception goes to the catch block.
                    JObject jObject = JObject.Parse(strResult);
                    if (jObject != null)
                    {
                        // ErrorCode "01" closes only this page, while "02" pops the whole
                        // navigation stack back to the root. Any other code, or none, falls
                        // through to the Data check.
                        if (jObject["ErrorCode"] != null)
                        {
                            var txtErrorCode = jObject["ErrorCode"].ToString();
                            if (txtErrorCode == "01")
                            {
                                // The loading popup is hidden before the alert, because the method
                                // returns right after navigating and never reaches the final hide.
                                await PopupExtension.HideLoading();

                                await DisplayAlert("แจ้งเตือน", "สิทธิพิเศษไม่ตรงตามเงื่อนไขที่กำหนด", "OK");
                                await this.Navigation.PopAsync();

                                return;
                            }
                            else if(txtErrorCode == "02")
                            {
                                await PopupExtension.HideLoading();

                                await DisplayAlert("แจ้งเตือน", "สิทธิพิเศษไม่ตรงตามเงื่อนไขที่กำหนด", "OK");
                                await this.Navigation.PopToRootAsync();

                                return;
                            }
                        }
                        // Data may arrive as a nested object or as a string holding JSON.
                        // Converting it to text and parsing again handles both, and an empty value
                        // skips all UI updates.
                        if (jObject["Data"] != null && jObject["Data"].ToString() != "")
                        {
                            JToken jData = JToken.Parse(jObject["Data"].ToString());
                            if (jData != null)
                            {
                                // A coupon is always treated as redeem type 1 with its button
                                // shown. The used-code case further down may hide the button
                                // again.
                                TypeRedeem = 1;

                                ButtonRedeemT.IsVisible = true;

                                viewModel = new PriV3Model();
                                lstData = new List<HomeViewModel>();

                                // If CouponDetail itself is missing, the chained indexer yields
                                // null and the next lookup throws. With no images, the banner gets
                                // one placeholder entry carrying the PrivilegeId as both ids and
                                // the privilege URL.
                                if (jData["CouponDetail"]["PrivilegeImages"] == null || jData["CouponDetail"]["PrivilegeImages"].Count() == 0)
                                {
                                    lstData.Add(new HomeViewModel
                                    {
                                        ImageUrl = "http://media.example/Club/Upload/Images/ad30ef46879f4ff181d2bf3f3ea2095d.jpg",
                                        ImageSource = ImageSource.FromUri(new Uri("http://media.example/Club/Upload/Images/ad30ef46879f4ff181d2bf3f3ea2095d.jpg")),
                                        PrivilegeID = int.Parse(jData["CouponDetail"]["PrivilegeId"].ToString()),
                                        ActivityID = int.Parse(jData["CouponDetail"]["PrivilegeId"].ToString()),
                                        Url = jData["CouponDetail"]["PrivilegeUrl"].ToString()
                                    });
                                }
                                else
                                {
                                    // The image array is parsed again with System.Json so that
                                    // each element's PrivilegeImage can be read by index. A
                                    // relative or malformed image URL makes new Uri throw.
                                    var fullImage = JsonValue.Parse(jData["CouponDetail"]["PrivilegeImages"].ToString());
                                    if (fullImage != null)
                                    {
                                        // The banner containers are cleared only when server
                                        // images exist, so placeholder entries do not remove views
                                        // left from an earlier refresh.
                                        StkBanner.Children.Clear();
                                        RelativeBanner.Children.Clear();

                                        for (int i = 0; i < fullImage.Count; i++)
                                        {
                                            // Server images are display-only, so their ids are
                                            // null and their link is empty, unlike the placeholder
                                            // entry.
                                            lstData.Add(new HomeViewModel
                                            {
                                                ImageUrl = (string)fullImage[i]["PrivilegeImage"],
                                                ImageSource = ImageSource.FromUri(new Uri((string)fullImage[i]["PrivilegeImage"])),
                                                PrivilegeID = null,
                                                ActivityID = null,
                                                Url = ""
                                            });
                                        }
                                    }

                                    fullImage = null;
                                }
                                // A missing PrivilegeUrl key counts as empty. An empty URL hides
                                // the view-description section and leaves the Url field unchanged.
                                var txtPrivilegeUrl = jData["CouponDetail"]["PrivilegeUrl"] == null ? "" : jData["CouponDetail"]["PrivilegeUrl"].ToString();
                                if (txtPrivilegeUrl == "")
                                {
                                    Stack_ViewDescription.IsVisible = false;
                                }
                                else
                                {
                                    Url = jData["CouponDetail"]["PrivilegeUrl"] == null ? "" : jData["CouponDetail"]["PrivilegeUrl"].ToString();
                                    Stack_ViewDescription.IsVisible = true;
                                }
                                // The banner keeps a 2:1 ratio. A width of 400 gives a banner 200
                                // high.
                                StkBanner.HeightRequest = MaxWidth / 2;
                                StkBanner.IsVisible = true;
                                RelativeBanner.IsVisible = true;

                                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                                // height_DC is the screen height in device-independent units minus
                                // the banner and a fixed 347-unit block. Example: MaxWidth 400, a
                                // screen 2400 px high at density 3 gives 800 - (200 + 347) = 253.
                                var px_DevideCarouselHeight = (MaxWidth / 2) + 347;
                                var height = DeviceDisplay.MainDisplayInfo.Height;
                                height_DC = (height / mainDisplayInfo.Density) - px_DevideCarouselHeight;

                                HtmlWebViewSource WebSourceDC = new HtmlWebViewSource();
                                string TextlogoDC = "";
                                string TextCssDC = null;
                                var TextDC = jData["CouponDetail"]["PrivilegeDetail"].ToString();
                                // Detail_ori and Condition_ori keep the raw server text before any
                                // cleanup below, so later code on the page can still read the
                                // original.
                                Detail_ori = jData["CouponDetail"]["PrivilegeDetail"].ToString();

                                HtmlWebViewSource WebSourceTermAndCondition = new HtmlWebViewSource();
                                string TextlogoTermAndCondition = "";
                                string TextCssTermAndCondition = null;
                                var TextTermAndCondition = jData["CouponDetail"]["PrivilegeCondition"].ToString();
                                Condition_ori = jData["CouponDetail"]["PrivilegeCondition"].ToString();
                                if (TextTermAndCondition != "")
                                {
                                    // Real carriage returns and line feeds become spaces first.
                                    // The split that follows only deals with escape sequences
                                    // written as literal backslash text.
                                    TextTermAndCondition = TextTermAndCondition.Replace('\r', ' ').Replace('\n', ' ').Replace('"', '"');
                                    StringBuilder Result = new StringBuilder();

                                    // The text is cut at every backslash and the backslashes
                                    // themselves are dropped. Empty pieces and lone r, n or t
                                    // pieces are discarded. Every other piece, including the
                                    // first, loses a leading r, n or t. Example: Line1\r\nLine2
                                    // splits into "Line1", "r", "nLine2" and becomes "Line1Line2".
                                    var total = TextTermAndCondition.Split('\\');
                                    foreach (var z in total)
                                    {
                                        if (z.Length == 0 || ((z == "r" || z == "n" || z == "t") && z.Length == 1)) { }
                                        else
                                        {
                                            var stralY = z;
                                            if (z[0] == 'r' || z[0] == 'n' || z[0] == 't')
                                            {
                                                stralY = stralY.Substring(1, stralY.Length - 1);
                                                Result.Append(stralY);
                                            }
                                            else
                                            {
                                                Result.Append(z);
                                            }
                                        }
                                    }
                                    TextTermAndCondition = Result.ToString();
                                }

                                // The cleaned conditions are wrapped in a full HTML page. It has a
                                // fixed, non-zoomable viewport, images stretched to full width,
                                // and hidden body scrolling so the page height comes from the
                                // content.
                                TextlogoTermAndCondition =
                                "<html> <head>\n" +
                                "                                  <meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>\n" +
                                "                            </head><link href='' rel='stylesheet'><body><style> img { width:100% !important; height: auto !important;} html { scroll-behavior: smooth;} body {overflow-x: hidden;overflow-y: hidden;padding:0px 0px 0px 0px;height:100%; }</style>" + TextTermAndCondition + "</body></html>";
                                // String.Replace changes every "<body>", so a body tag inside the
                                // server text would also get the inline style.
                                TextlogoTermAndCondition = TextlogoTermAndCondition.Replace("<body>", "<body style='padding: 0px; margin: 0px; font-family: dbozonex;  font-size: 20; '>");
                                // Two @font-face rules with one family name are put in front of
                                // every "</style>". They embed the regular and bold fonts as
                                // base64 data URLs returned by GetFontDB and GetFontDBBold, so the
                                // page needs no external font file.
                                TextlogoTermAndCondition = TextlogoTermAndCondition.Replace("</style>",
                                                                                         "    @font-face {\n" +
                                                                                         "                                                                                font-family: dbozonex;\n" +
                                                                                         "                                                                                src: url(data:font/truetype;charset=utf-8;base64," + GetFontDB() + ") format('truetype'); \n" +
                                                                                         "                                                                                font-weight:normal;\n" +
                                                                                         "                                                                                font-style:normal;\n" +
                                                                                         "                                                                           }\n" +
                                                                                         "                                                                           @font-face {\n" +
                                                                                         "                                                                                font-family: dbozonex;\n" +
                                                                                         "                                                                                src: url(data:font/truetype;charset=utf-8;base64," + GetFontDBBold() + ") format('truetype'); \n" +
                                                                                         "                                                                                font-weight:bold;\n" +
                                                                                         "                                                                                font-style:normal;\n" +
                                                                                         "                                                                           }\n" +
                                                                                         "                                                         </style>");

                                WebSourceTermAndCondition.Html = TextlogoTermAndCondition;

                                // Each flag and count is read by converting the token to text and
                                // passing it to the parse helpers. A missing key gives a null
                                // token and throws at ToString.
                                var IsFullCode = ParseBoolJson(jData["CouponDetail"]["IsFullCode"].ToString());
                                var IsRedeem = ParseBoolJson(jData["CouponDetail"]["IsRedeem"].ToString());
                                var IsUserUsed = ParseBoolJson(jData["CouponDetail"]["IsUserUsed"].ToString());
                                var UserMaxQuota = ParseIntJson(jData["CouponDetail"]["UserMaxQuota"].ToString());
                                var UserUsedQuota = ParseIntJson(jData["CouponDetail"]["UserUsedQuota"].ToString());
                                var UserRemainingQuota = ParseIntJson(jData["CouponDetail"]["UserRemainingQuota"].ToString());
                                IsUnlimited = ParseBoolJson(jData["CouponDetail"]["IsUnlimited"].ToString());
                                var ProgressV = ParseDoubleJson(jData["CouponDetail"]["PercentRemainingCode"].ToString());
                                var ProgressColor = jData["CouponDetail"]["PercentColorCode"].ToString();
                                var RemainingFullCode = ParseIntJson(jData["CouponDetail"]["RemainingFullCode"].ToString());
                                var RedeemByCode = ParseIntJson(jData["CouponDetail"]["RedeemByCode"].ToString());

                                // Visibility starts from IsFullCode. The used-code branch below
                                // then forces the section visible whatever IsFullCode says.
                                Stack_FullCode.IsVisible = IsFullCode;

                                // A used code takes priority over a full one. Only one badge is
                                // shown, and the used badge also hides the redeem button.
                                if (IsUserUsed == true)
                                {
                                    // The badge area is emptied before each new badge, so repeated
                                    // refreshes do not stack images.
                                    if (Stack_FullCode.Children != null)
                                        Stack_FullCode.Children.Clear();

                                    Stack_FullCode.IsVisible = true;
                                    // The badge matches the banner's size: full width and half as
                                    // tall, filled with AspectFill so it may crop rather than
                                    // letterbox.
                                    CachedImage img3 = new CachedImage
                                    {
                                        Source = "code_used_badge.png",
                                        WidthRequest = MaxWidth,
                                        HeightRequest = MaxWidth / 2,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        Aspect = Aspect.AspectFill
                                    };

                                    CodeFullPic = img3;

                                    Stack_FullCode.Children.Add(img3);

                                    ButtonRedeemT.IsVisible = false;

                                    Stack_FullCode.IsVisible = true;

                                    img3 = null;
                                }
                                else if (IsFullCode)
                                {
                                    // Reached only when the user has not used the code and the
                                    // privilege is full; the other badge image is shown in the
                                    // same container.
                                    if (Stack_FullCode.Children != null)
                                        Stack_FullCode.Children.Clear();

                                    Stack_FullCode.IsVisible = true;
                                    CachedImage img4 = new CachedImage
                                    {
                                        Source = "code_gone_badge.png",
                                        WidthRequest = MaxWidth,
                                        HeightRequest = MaxWidth / 2,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        Aspect = Aspect.AspectFill
                                    };

                                    NotAvailablePic = img4;

                                    Stack_FullCode.Children.Add(img4);

                                    img4 = null;
                                }

                                // RemainingFullCode is a nullable int, so a null count shows only
                                // the label text with nothing after it.
                                lbQuota.Text = "สิทธิ์คงเหลือ " + RemainingFullCode;
                                // The server sends a percentage and the progress bar wants 0 to 1.
                                // For example, 75 becomes 0.75, and a missing value becomes 0.
                                ValueProgress.Progress = ProgressV.GetValueOrDefault() / 100;
                                // The bar colour changes only when the server sends a non-empty
                                // hex string; otherwise it keeps its current colour.
                                if (!string.IsNullOrEmpty(ProgressColor))
                                    ValueProgress.ProgressColor = Color.FromHex(ProgressColor);
                                // Unlimited privileges hide the quota bar and set its height to 0,
                                // so it takes no layout space.
                                if (IsUnlimited == false)
                                {
                                    tProgress.IsVisible = true;
                                }
                                else if (IsUnlimited)
                                {
                                    tProgress.IsVisible = false;
                                    tProgress.HeightRequest = 0;
                                }

                                // In the coupon view the button only shows the code and cannot
                                // redeem, whatever the server's IsRedeem flag says.
                                IsCanRedeem = false;
                                lbRedeem.Text = "แสดงสิทธิ์";

                                // InitData is queued, not called, so it runs after this method
                                // yields, once lstData, viewModel and the other fields above have
                                // been set.
                                Device.BeginInvokeOnMainThread(InitData);

                                // The heart icon reflects the model's FlagFav as it stands now.
                                // The favourite lookup at the end of the method runs later and
                                // does not change this icon.
                                if (_Data.FlagFav == true)
                                {
                                    Fav.Source = "heart_B.png";
                                }
                                else
                                {
                                    Fav.Source = "heart_FV2.png";
                                }

                                await PopupExtension.HideLoading();

                                // The redeem payload for the popup is built from the coupon
                                // detail. NameId is left empty and IsRedeem is always true here.
                                Redeem_Data = new PriRedeem();
                                Redeem_Data.NameId = "";
                                Redeem_Data.PrivilegeId = ParseIntJson(jData["CouponDetail"]["PrivilegeId"].ToString());
                                Redeem_Data.RedeemByCode = ParseIntJson(jData["CouponDetail"]["RedeemByCode"].ToString());
                                Redeem_Data.RedeemCode = jData["CouponDetail"]["RedeemCode"].ToString();
                                Redeem_Data.IsRedeem = true;
                                Redeem_Data.PrivilegeImage = lstData.FirstOrDefault().ImageUrl;
                                Redeem_Data.PrivilegeMobileDes = jData["CouponDetail"]["PrivilegeMobileDes"].ToString();
                                Redeem_Data.CodeId = ParseIntJson(jData["CouponDetail"]["CodeId"].ToString());
                                Redeem_Data.CodeExpiredDateTime = jData["CouponDetail"]["CodeExpiredDateStringDisplay"].ToString();
                                Redeem_Data.IsUserUsed = ParseBoolJson(jData["CouponDetail"]["IsUserUsed"].ToString());

                                // The coupon popup opens automatically on refresh unless
                                // FormClosePopup is set.
                                if (FormClosePopup == false)
                                {
                                    var CouponPopup = new PopupRedeemPrivilegeV2(_Data, Redeem_Data);
                                    // Detaching before attaching keeps at most one Disappearing
                                    // subscription to CouponPopup_Disappearing on this popup.
                                    CouponPopup.Disappearing -= CouponPopup_Disappearing;
                                    CouponPopup.Disappearing += CouponPopup_Disappearing;
                                    await PopupExtension.PushPopup(CouponPopup);
                                    CouponPopup = null;
                                }        

                                txtPrivilegeUrl = null;
                                mainDisplayInfo = default(DisplayInfo);
                                WebSourceDC = null;
                                TextlogoDC = null;
                                TextCssDC = null;
                                TextDC = null;
                                WebSourceTermAndCondition = null;
                                TextlogoTermAndCondition = null;
                                TextCssTermAndCondition = null;
                                TextTermAndCondition = null;
                                UserMaxQuota = default(Int32?);
                                UserUsedQuota = default(Int32?);
                                UserRemainingQuota = default(Int32?);
                                ProgressV = default(Double?);
                                ProgressColor = null;
                                RemainingFullCode = default(Int32?);
                                RedeemByCode = default(Int32?);
                            }
                            jData = null;
                        }
                    }

                    param = null;
                    strResult = null;
                    jObject = null;
                }
                else
                {
                    // The non-coupon request is keyed by user and PrivilegeID and goes to the
                    // product endpoint. The reply carries its fields under PrivilegeByProduct
                    // instead of CouponDetail.
                    var param = new
                    {
                        NameId = PublicClass.UserId.MyProperty,
                        PrivilegeId = _Data.PrivilegeID,
                    };

                    var strResult = await PublicClass.publicClassApi.PostDataApiAsyncEddy(PublicClass.publicClassApi.UrlApiEddy_Privilege, "api/privilege/product", param);

                    JObject jObject = JObject.Parse(strResult);
                    if (jObject != null)
                    {
                        // Same error handling as the coupon branch: "01" pops this page and "02"
                        // pops to root, each after hiding the loading popup.
                        if (jObject["ErrorCode"] != null)
                        {
                            var txtErrorCode = jObject["ErrorCode"].ToString();
                            if (txtErrorCode == "01")
                            {
                                await PopupExtension.HideLoading();

                                await DisplayAlert("แจ้งเตือน", "สิทธิพิเศษไม่ตรงตามเงื่อนไขที่กำหนด", "OK");
                                await this.Navigation.PopAsync();

                                return;
                            }
                            else if (txtErrorCode == "02")
                            {
                                await PopupExtension.HideLoading();

                                await DisplayAlert("แจ้งเตือน", "สิทธิพิเศษไม่ตรงตามเงื่อนไขที่กำหนด", "OK");
                                await this.Navigation.PopToRootAsync();

                                return;
                            }
                        }
                        if (jObject["Data"] != null && jObject["Data"].ToString() != "")
                        {
                            JToken jData = JToken.Parse(jObject["Data"].ToString());
                            if (jData != null)
                            {
                                // The server's group type overwrites the model's MenuId and,
                                // through the switch, its menu name. This decides whether the
                                // favourite lookup at the end runs: types 1 and 2 give names that
                                // trigger it. Type 3 also clears MenuId.
                                _Data.MenuId = jData["PrivilegeByProduct"]["PrivilegeGroupType"] == null ? default(int?) : int.Parse(jData["PrivilegeByProduct"]["PrivilegeGroupType"].ToString());
                                var menuId = _Data.MenuId;
                                if (menuId.HasValue)
                                {
                                    switch (menuId.GetValueOrDefault())
                                    {
                                        case 1:
                                            _Data.PrivilegeMenuName = "PrivilegeByCategory";
                                            break;
                                        case 2:
                                            _Data.PrivilegeMenuName = "EveryCare";
                                            break;
                                        case 3:
                                            _Data.PrivilegeMenuName = "PrivilegeByProduct";
                                            _Data.MenuId = default(Int32?);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                menuId = default(int?);

                                // Only redeem types 1 and 2 show the redeem button. Any other
                                // value hides it, and a missing or non-numeric value throws.
                                TypeRedeem = int.Parse(jData["PrivilegeByProduct"]["TypeRedeem"].ToString());

                                if (TypeRedeem == 1)
                                {
                                    ButtonRedeemT.IsVisible = true;
                                }
                                else if (TypeRedeem == 2)
                                {
                                    ButtonRedeemT.IsVisible = true;
                                }
                                else
                                {
                                    ButtonRedeemT.IsVisible = false;
                                }
                                
                                viewModel = new PriV3Model();
                                lstData = new List<HomeViewModel>();

                                // Same banner rules as the coupon branch: one placeholder entry
                                // when there are no images, otherwise one display-only entry per
                                // server image.
                                if (jData["PrivilegeByProduct"]["PrivilegeImages"] == null || jData["PrivilegeByProduct"]["PrivilegeImages"].Count() == 0)
                                {
                                    lstData.Add(new HomeViewModel
                                    {
                                        ImageUrl = "http://media.example/Club/Upload/Images/ad30ef46879f4ff181d2bf3f3ea2095d.jpg",
                                        ImageSource = ImageSource.FromUri(new Uri("http://media.example/Club/Upload/Images/ad30ef46879f4ff181d2bf3f3ea2095d.jpg")),
                                        PrivilegeID = int.Parse(jData["PrivilegeByProduct"]["PrivilegeId"].ToString()),
                                        ActivityID = int.Parse(jData["PrivilegeByProduct"]["PrivilegeId"].ToString()),
                                        Url = jData["PrivilegeByProduct"]["PrivilegeUrl"].ToString()
                                    });
                                }
                                else
                                {

                                    var fullImage = JsonValue.Parse(jData["PrivilegeByProduct"]["PrivilegeImages"].ToString());
                                    if (fullImage != null)
                                    {
                                        // As in the coupon branch, the banner containers are
                                        // cleared only when server images are present.
                                        StkBanner.Children.Clear();
                                        RelativeBanner.Children.Clear();

                                        for (int i = 0; i < fullImage.Count; i++)
                                        {
                                            lstData.Add(new HomeViewModel
                                            {
                                                ImageUrl = (string)fullImage[i]["PrivilegeImage"],
                                                ImageSource = ImageSource.FromUri(new Uri((string)fullImage[i]["PrivilegeImage"])),
                                                PrivilegeID = null,
                                                ActivityID = null,
                                                Url = ""
                                            });
                                        }
                                    }

                                    fullImage = null;

                                }

                                // An empty or missing URL hides the description link. A non-empty
                                // one is stored in Url for later use by the page.
                                var txtPrivilegeUrl = jData["PrivilegeByProduct"]["PrivilegeUrl"] == null ? "" : jData["PrivilegeByProduct"]["PrivilegeUrl"].ToString();
                                if (txtPrivilegeUrl == "")
                                {
                                    Stack_ViewDescription.IsVisible = false;
                                }
                                else
                                {
                                    Url = jData["PrivilegeByProduct"]["PrivilegeUrl"] == null ? "" : jData["PrivilegeByProduct"]["PrivilegeUrl"].ToString();
                                    Stack_ViewDescription.IsVisible = true;
                                }
                                // Banner and remaining-height sizing repeat the coupon branch: a
                                // 2:1 banner and height_DC = screen height in units - (MaxWidth /
                                // 2 + 347).
                                StkBanner.HeightRequest = MaxWidth / 2;
                                StkBanner.IsVisible = true;
                                RelativeBanner.IsVisible = true;

                                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                                var px_DevideCarouselHeight = (MaxWidth / 2) + 347;
                                var height = DeviceDisplay.MainDisplayInfo.Height;
                                height_DC = (height / mainDisplayInfo.Density) - px_DevideCarouselHeight;

                                HtmlWebViewSource WebSourceDC = new HtmlWebViewSource();
                                string TextlogoDC = "";
                                string TextCssDC = null;
                                var TextDC = jData["PrivilegeByProduct"]["PrivilegeDetail"].ToString();
                                Detail_ori = jData["PrivilegeByProduct"]["PrivilegeDetail"].ToString();

                                HtmlWebViewSource WebSourceTermAndCondition = new HtmlWebViewSource();
                                string TextlogoTermAndCondition = "";
                                string TextCssTermAndCondition = null;
                                var TextTermAndCondition = jData["PrivilegeByProduct"]["PrivilegeCondition"].ToString();
                                Condition_ori = jData["PrivilegeByProduct"]["PrivilegeCondition"].ToString();
                                if (TextTermAndCondition != "")
                                {
                                    TextTermAndCondition = TextTermAndCondition.Replace('\r', ' ').Replace('\n', ' ').Replace('"', '"');
                                    StringBuilder Result = new StringBuilder();

                                    // Same backslash clean-up as the coupon branch. The pieces
                                    // between backslashes are joined, lone r, n and t pieces are
                                    // dropped, and one leading r, n or t is stripped from the
                                    // others.
                                    var total = TextTermAndCondition.Split('\\');
                                    foreach (var z in total)
                                    {
                                        if (z.Length == 0 || ((z == "r" || z == "n" || z == "t") && z.Length == 1)) { }
                                        else
                                        {
                                            var stralY = z;
                                            if (z[0] == 'r' || z[0] == 'n' || z[0] == 't')
                                            {
                                                stralY = stralY.Substring(1, stralY.Length - 1);
                                                Result.Append(stralY);
                                            }
                                            else
                                            {
                                                Result.Append(z);
                                            }
                                        }
                                    }
                                    TextTermAndCondition = Result.ToString();
                                }

                                // The conditions HTML is built exactly as in the coupon branch,
                                // with embedded fonts put in before every closing style tag.
                                TextlogoTermAndCondition =
                                "<html> <head>\n" +
                                "                                  <meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>\n" +
                                "                            </head><link href='' rel='stylesheet'><body><style> img { width:100% !important; height: auto !important;} html { scroll-behavior: smooth;} body {overflow-x: hidden;overflow-y: hidden;padding:0px 0px 0px 0px;height:100%; }</style>" + TextTermAndCondition + "</body></html>";
                                TextlogoTermAndCondition = TextlogoTermAndCondition.Replace("<body>", "<body style='padding: 0px; margin: 0px; font-family: dbozonex;  font-size: 20; '>");
                                TextlogoTermAndCondition = TextlogoTermAndCondition.Replace("</style>",
                                                                                          "    @font-face {\n" +
                                                                                         "                                                                                font-family: dbozonex;\n" +
                                                                                         "                                                                                src: url(data:font/truetype;charset=utf-8;base64," + GetFontDB() + ") format('truetype'); \n" +
                                                                                         "                                                                                font-weight:normal;\n" +
                                                                                         "                                                                                font-style:normal;\n" +
                                                                                         "                                                                           }\n" +
                                                                                         "                                                                           @font-face {\n" +
                                                                                         "                                                                                font-family: dbozonex;\n" +
                                                                                         "                                                                                src: url(data:font/truetype;charset=utf-8;base64," + GetFontDBBold() + ") format('truetype'); \n" +
                                                                                         "                                                                                font-weight:bold;\n" +
                                                                                         "                                                                                font-style:normal;\n" +
                                                                                         "                                                                           }\n" +
                                                                                         "                                                         </style>");

                                WebSourceTermAndCondition.Html = TextlogoTermAndCondition;

                                // Unlike the coupon detail, no IsUserUsed flag is read here, so
                                // only the full-code badge can appear in this branch.
                                var IsFullCode = ParseBoolJson(jData["PrivilegeByProduct"]["IsFullCode"].ToString());
                                var IsRedeem = ParseBoolJson(jData["PrivilegeByProduct"]["IsRedeem"].ToString());
                                var UserMaxQuota = ParseIntJson(jData["PrivilegeByProduct"]["UserMaxQuota"].ToString());
                                var UserUsedQuota = ParseIntJson(jData["PrivilegeByProduct"]["UserUsedQuota"].ToString());
                                var UserRemainingQuota = ParseIntJson(jData["PrivilegeByProduct"]["UserRemainingQuota"].ToString());
                                IsUnlimited = ParseBoolJson(jData["PrivilegeByProduct"]["IsUnlimited"].ToString());
                                var ProgressV = ParseDoubleJson(jData["PrivilegeByProduct"]["PercentRemainingCode"].ToString());
                                var ProgressColor = jData["PrivilegeByProduct"]["PercentColorCode"].ToString();
                                var RemainingFullCode = ParseIntJson(jData["PrivilegeByProduct"]["RemainingFullCode"].ToString());
                                var RedeemByCode = ParseIntJson(jData["PrivilegeByProduct"]["RedeemByCode"].ToString());

                                if (IsFullCode)
                                {
                                    // The badge container is cleared before the full-code badge is
                                    // added, so a refresh replaces rather than adds.
                                    if (Stack_FullCode.Children != null)
                                        Stack_FullCode.Children.Clear();

                                    Stack_FullCode.IsVisible = IsFullCode;
                                    CachedImage img4 = new CachedImage
                                    {
                                        Source = "code_gone_badge.png",
                                        WidthRequest = MaxWidth,
                                        HeightRequest = MaxWidth / 2,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        Aspect = Aspect.AspectFill
                                    };

                                    NotAvailablePic = img4;

                                    Stack_FullCode.Children.Add(img4);

                                    img4 = null;
                                }
                                lbQuota.Text = "สิทธิ์คงเหลือ " + RemainingFullCode;
                                ValueProgress.Progress = ProgressV.GetValueOrDefault() / 100;
                                if (!string.IsNullOrEmpty(ProgressColor))
                                    ValueProgress.ProgressColor = Color.FromHex(ProgressColor);
                                // For limited privileges, the button label shows the user's
                                // remaining quota. At 0 the button turns grey and IsCanRedeem is
                                // cleared. Otherwise IsCanRedeem is not assigned in this method
                                // and keeps its earlier value.
                                if (IsUnlimited == false)
                                {
                                    tProgress.IsVisible = true;

                                    // A null UserRemainingQuota formats as an empty slot in the
                                    // label and does not match the == 0 check.
                                    lbRedeem.Text = string.Format("กดรับสิทธิ์ (คงเหลือ {0} สิทธิ์)", UserRemainingQuota);
                                    if (UserRemainingQuota == 0)
                                    {
                                        ButtonRedeemT.BackgroundColor = Color.FromHex("#A5A5A5");
                                        lbRedeem.Text = "คุณใช้สิทธิ์ครบแล้ว";
                                        IsCanRedeem = false;
                                    }

                                }
                                else if (IsUnlimited)
                                {
                                    tProgress.IsVisible = false;
                                    tProgress.HeightRequest = 0;
                                }

                                // The full-code check runs after the quota check. It overwrites
                                // the label for both limited and unlimited privileges and blocks
                                // redeeming.
                                if (IsFullCode)
                                {
                                    ButtonRedeemT.BackgroundColor = Color.FromHex("#A5A5A5");
                                    lbRedeem.Text = "สิทธิ์เต็ม";
                                    IsCanRedeem = false;
                                }

                                // InitData is queued only after all fields from this reply are
                                // set, as in the coupon branch.
                                Device.BeginInvokeOnMainThread(InitData);

                                if (_Data.FlagFav == true)
                                {
                                    Fav.Source = "heart_B.png";
                                }
                                else
                                {
                                    Fav.Source = "heart_FV2.png";
                                }

                                await PopupExtension.HideLoading();

                                txtPrivilegeUrl = null;
                                mainDisplayInfo = default(DisplayInfo);
                                WebSourceDC = null;
                                TextlogoDC = null;
                                TextCssDC = null;
                                TextDC = null;
                                WebSourceTermAndCondition = null;
                                TextlogoTermAndCondition = null;
                                TextCssTermAndCondition = null;
                                TextTermAndCondition = null;
                                UserMaxQuota = default(Int32?);
                                UserUsedQuota = default(Int32?);
                                UserRemainingQuota = default(Int32?);
                                ProgressV = default(Double?);
                                ProgressColor = null;
                                RemainingFullCode = default(Int32?);
                                RedeemByCode = default(Int32?);
                            }
                            jData = null;
                        }
                    }
                    param = null;
                    strResult = null;
                    jObject = null;
                }

                // This runs after both branches, so a product reply that set the menu name to
                // category or EveryCare also takes part. The loading popup may already be hidden
                // at this point.
                if (_Data.PrivilegeMenuName == "PrivilegeByCategory" || _Data.PrivilegeMenuName == "EveryCare")
                {
                    var param = new
                    {
                        NameId = PublicClass.UserId.MyProperty,
                    };
                    // The favourites list comes from a different service base URL and endpoint,
                    // keyed only by the current user.
                    var strResult = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "LORNEVIA/GetDataFavouritePrivilegeByNameIdV2/", param);
                    var JsonString = strResult;
                    var json = Newtonsoft.Json.Linq.JObject.Parse(JsonString);
                    if (json != null)
                    {
                        // The status is compared as text, so only the exact value "True" counts as
                        // success.
                        if (json["status"].ToString() == "True")
                        {
                            // The output is first parsed as a JObject, which throws unless it is a
                            // JSON object. It is then parsed again with System.Json for indexed
                            // access to the array.
                            var jO = Newtonsoft.Json.Linq.JObject.Parse(json["output"].ToString());

                            if (jO != null)
                            {
                                var arr = JsonValue.Parse(json["output"].ToString());

                                for (int i = 0; i < arr["DATA_FAVOURITE_PRIVILEGE_ARRAY"].Count; i++)
                                {
                                    // A missing CATEGORY_ID becomes null. Null equals null in the
                                    // comparison below, so an entry without a category matches a
                                    // model whose MenuId is null.
                                    int? _CategoryId = arr["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"] == null ? default(int?) : int.Parse(arr["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"].ToString());
                                    // An entry matches when its PRIVILEGE_ID text equals this
                                    // privilege's id and its category equals MenuId. Matches only
                                    // set the flags to true, so a non-match never clears an
                                    // existing favourite.
                                    if (arr["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["PRIVILEGE_ID"].ToString() == _Data.PrivilegeID.ToString() && _CategoryId == _Data.MenuId)
                                    {
                                        Flag_fav = true;
                                        _Data.FlagFav = true;
                                    }
                                }
                                arr = null;
                            }
                            jO = null;
                        }
                    }
                    param = null;
                    strResult = null;
                    json = null;
                }

                // A final hide is queued on the main thread for the normal paths. Branches that
                // already hid the popup make this a second hide.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupExtension.HideLoading();
                });
            }
            catch (Exception ex)
            {
                // On any failure, the popup is hidden and the full exception text, including the
                // stack trace, is shown to the user in an alert.
                await PopupExtension.HideLoading();

                await DisplayAlert("แจ้งเตือน", ex.ToString(), "OK");
            }
        }
    }
}
