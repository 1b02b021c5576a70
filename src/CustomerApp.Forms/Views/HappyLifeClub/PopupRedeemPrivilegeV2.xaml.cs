/*
 * Shows a redeemed privilege as a popup, with its image, description, expiry date, and the redeem
 * code as text, a QR code and a CODE_128 barcode. The constructor stores the privilege and redeem
 * data and wires the three buttons. OnAppearing then loads the screen and fetches a touch-point
 * survey in parallel. The close button may follow a survey link, the use button marks the coupon
 * as used through the privilege API, and the copy button puts the code on the clipboard. All three
 * handlers share FlagClick, so while one of them awaits, clicks on any of them are ignored.
 */
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.Model.TouchPointSurvey;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Drawing;
using Rg.Plugins.Popup.Services;
using System.Net.Http;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Views.CustomerProfile;
using FFImageLoading.Forms;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupRedeemPrivilegeV2 : Rg.Plugins.Popup.Pages.PopupPage
    {
        private string _lbDetail;
        /// <summary>
        /// Read only for its PrivilegeName, which is placed in analytics event names.
        /// </summary>
        private PrivilegeDataModel _Data = new PrivilegeDataModel();
        /// <summary>
        /// Supplies everything drawn on screen: image URL, description, expiry, redeem code, used
        /// flag, and the CodeId that is sent when the coupon is used.
        /// </summary>
        private PriRedeem _Redeem_Data = new PriRedeem();

        private int _TypeRedeem;
        /// <summary>
        /// Shared re-entry guard for the close, use and copy handlers. Each handler sets it false
        /// before awaiting and true again afterwards.
        /// </summary>
        bool FlagClick = true;
        private IEventTracker eventTracker;
        /// <summary>
        /// Filled by OnAppearing. The close handler reads it to decide whether to open the survey
        /// link.
        /// </summary>
        private TouchPointResponse dataTouchPoint;
        public PopupRedeemPrivilegeV2(PrivilegeDataModel Data, PriRedeem Redeem_Data)
        {
            InitializeComponent();
            _Data = Data;
            _Redeem_Data = Redeem_Data;
            eventTracker = DependencyService.Get<IEventTracker>();
            eventTracker.SendEvent("privilege", CustomerApp.Utilitys.Utility.SetFirebaseAnalyticParam($"privilege_completed-{Data.PrivilegeName}", "privilege_detail"));
            // Removing each handler before adding it keeps exactly one subscription per button,
            // even if this code runs twice.
            btClose.Clicked -= BtClose_Clicked;
            btUseCode.Clicked -= BtUseCode_Clicked;
            btCopy.Clicked -= BtCopy_Clicked;
            btClose.Clicked += BtClose_Clicked;
            btUseCode.Clicked += BtUseCode_Clicked;
            btCopy.Clicked += BtCopy_Clicked;
            
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (PublicClass.publicClassApi.CheckConnect())
                {
                    await PopupExtension.ShowLoading();
                    // The survey fetch and RefreshData run concurrently. RefreshData handles its
                    // own errors, so an exception reaching the catch below comes from the survey
                    // task or the loading calls.
                    var taskTouchPoint = PublicClass.publicClassApi.GetDataTouchPointSurvey("redempt");
                    var taskRefreshData = RefreshData();

                    await Task.WhenAll(taskTouchPoint, taskRefreshData);
                    // Reading Result is safe here because WhenAll has already completed both
                    // tasks.
                    dataTouchPoint = taskTouchPoint.Result;
                }
                else
                {
                    // Without a connection, nothing is drawn and dataTouchPoint stays null, so
                    // closing the popup then skips the survey.
                    await this.Navigation.PushPopupAsync(new PopUpInternetPage());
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

        async Task RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // The image and QR containers are cleared first, so each run replaces their
                // content instead of stacking it.
                Images.Children.Clear();
                STQr.Children.Clear();

                var SBDetail = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions =  LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new GridRadius{
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions =  LayoutOptions.FillAndExpand,
                            BorderWidth = 2,
                            BorderColor = Xamarin.Forms.Color.FromHex("#52C2F3"),
                            RoundedCornerRadius = 15,
                            Children =
                            {
                                new CachedImage
                                {
                                    // new Uri throws on a null or malformed PrivilegeImage. The
                                    // catch then alerts, and the description, expiry and codes
                                    // below are not filled in.
                                    Source = ImageSource.FromUri(new Uri(_Redeem_Data.PrivilegeImage)),
                                    Aspect = Aspect.AspectFit,
                                    Margin = new Thickness(0),
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalOptions =  LayoutOptions.FillAndExpand,
                                },
                            },
                        }
                    }
                };
                Images.Children.Add(SBDetail);
                lbDetail.Text = _Redeem_Data.PrivilegeMobileDes;
                lbExiperd.Text = $"วันหมดอายุ {_Redeem_Data.CodeExpiredDateTime}";

                // Only hides the button. Nothing in this class makes it visible again.
                if (_Redeem_Data.IsUserUsed)
                    btUseCode.IsVisible = false;

                await CreateBarCode(_Redeem_Data.RedeemCode.ToString());
                await Task.Delay(100);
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

        async Task CreateBarCode(string privilegeCode)
        {
            try
            {
                int widthDevice = GetWidthDeviceInt();
                // Worked sizes for a stored width of 400: the QR code is round(400*0.4)=160 square
                // by default, and 240 on iOS phones and the listed Android idioms. The barcode is
                // round(400*0.8)=320 wide and 60 high.
                lbCode.Text = privilegeCode;

                var width = (int)Math.Round(widthDevice * 0.4);
                var height = (int)Math.Round(widthDevice * 0.4);
                // Only the Phone idiom matches on iOS, so iOS tablets keep the 0.4 size.
                if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
                {
                    // Do iPad and iPhone specific stuff here
                    width = (int)Math.Round(widthDevice * 0.6);
                    height = (int)Math.Round(widthDevice * 0.6);
                }

                // Android tablets and desktop idioms are not listed, so they keep the 0.4 size.
                if (Device.RuntimePlatform == "Android" && (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.TV || Device.Idiom == TargetIdiom.Unsupported|| Device.Idiom == TargetIdiom.Watch))
                {
                    width = (int)Math.Round(widthDevice * 0.6);
                    height = (int)Math.Round(widthDevice * 0.6);
                }

                var QrView = new ZXingBarcodeImageView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions =  LayoutOptions.FillAndExpand,
                    BarcodeOptions = new ZXing.Common.EncodingOptions()
                    {
                        Width = width, Height = height
                    },
                    BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                    BarcodeValue = privilegeCode.Trim(),
                    BackgroundColor  = Xamarin.Forms.Color.Transparent,
                    IsOpaque = true
                };

                // The request sizes match the encoding sizes, so the rendered bitmap is laid out
                // at the size it was generated.
                QrView.WidthRequest = width;
                QrView.HeightRequest = height;
                STQr.Children.Add(QrView);

                width = (int)Math.Round(widthDevice * 0.8);
                height = 60;

                var BarView = new ZXingBarcodeImageView
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions =  LayoutOptions.FillAndExpand,
                    BarcodeOptions = new ZXing.Common.EncodingOptions()
                    {
                        Width = width, Height = height
                    },
                    BarcodeFormat = ZXing.BarcodeFormat.CODE_128,
                    BarcodeValue = privilegeCode.Trim(),
                    BackgroundColor  = Xamarin.Forms.Color.Transparent
                };
                BarView.WidthRequest = width;
                BarView.HeightRequest = height;
                STBr.Children.Add(BarView);
            }
            catch (Exception ex)
            {
                // Any failure while building either code is replaced by this fixed message.
                // RefreshData then shows it in its alert.
                throw new Exception("ไม่สามารถสร้าง QRCode/Barcode ได้!");
            }
        }
        
        /// <summary>
        /// Parses the width string stored in PublicClass and rounds it, so "412.7" becomes 413. It
        /// returns -1 when the string cannot be parsed.
        /// </summary>
        int GetWidthDeviceInt()
        {
            try
            {
                double doubleValue = double.Parse(PublicClass.WidthDevice.MyProperty);
                double roundedValue = Math.Round(doubleValue);
                return (int)roundedValue;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        private async Task CaptureScreenshot()
        {
            var screenshot = await Screenshot.CaptureAsync();
            var stream = await screenshot.OpenReadAsync();
        }
       
        private async void BtClose_Clicked(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // All popups are dismissed first, so the survey popup pushed below is the only one
                // on the stack.
                await this.Navigation.PopAllPopupAsync();

                // The survey only opens when OnAppearing obtained survey data with a link.
                if (dataTouchPoint != null && dataTouchPoint.Link.IsNotNull())
                {
                    await Task.Delay(500);
                    // The delays pace the sequence: show PopupTouchPoint, replace the whole
                    // MainPage with a web view of the survey link, then pop the popup on the main
                    // thread. That popup is the PopupTouchPoint pushed here.
                    await this.Navigation.PushPopupAsync(new PopupTouchPoint(), false);
                    await Task.Delay(1000);
                    Application.Current.MainPage = new CustomerApp.Controls.CustomNavigationPage(new WebViewEloan_Ewithdraw(dataTouchPoint.Link));
                    await Task.Delay(1000);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PopupNavigation.Instance.PopAsync();
                    });
                }

                FlagClick = true;
            }
        }

        private async void BtUseCode_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (FlagClick)
                {
                    // Three analytics events can follow: this click, then either confirm or cancel
                    // depending on the dialog answer.
                    eventTracker.SendEvent("privilege", CustomerApp.Utilitys.Utility.SetFirebaseAnalyticParam($"click-use_coupon-{_Data.PrivilegeName}", "privilege_detail"));
                    FlagClick = false;

                    // DisplayAlert with two buttons returns true only for the confirm choice.
                    var res = await DisplayAlert("แจ้งเตือน", "กรุณากด \"ยืนยัน\" การใช้สิทธิ์", "ยืนยัน", "ยกเลิก");
                    if (res)
                    {
                        eventTracker.SendEvent("privilege", CustomerApp.Utilitys.Utility.SetFirebaseAnalyticParam($"click-use_coupon-confirm-{_Data.PrivilegeName}", "privilege_detail"));

                        // The request body carries the signed-in user's mobile number and the
                        // code's CodeId.
                        var paramPolicyId = new
                        {
                            mobileNo = PublicClass.UserId.MyProperty,
                            codeId = _Redeem_Data.CodeId
                        };

                        // A response that is not valid JSON makes JObject.Parse throw. The catch
                        // below then reports it.
                        var jsonDocs_redeem = await PublicClass.publicClassApi.PostDataApiAsyncEddy(PublicClass.publicClassApi.UrlApiEddy_Privilege, "api/privilege/usedcoupon", paramPolicyId);
                        JObject jsonDoc_redeem = JObject.Parse(jsonDocs_redeem);
                        if (jsonDoc_redeem != null)
                        {
                            // The popups close only when the response has a non-empty Data value.
                            // Otherwise this popup stays open and the button can be pressed again.
                            if (jsonDoc_redeem["Data"] != null && jsonDoc_redeem["Data"].ToString() != "")
                            {
                                await this.Navigation.PopAllPopupAsync();
                            }

                            await PopupExtension.HideLoading();
                        }
                    }
                    else
                    {
                        eventTracker.SendEvent("privilege", CustomerApp.Utilitys.Utility.SetFirebaseAnalyticParam($"click-cancel-use_coupon-{_Data.PrivilegeName}", "privilege_detail"));
                    }
                    FlagClick = true;
                }
            }
            catch (Exception ex)
            {
                // Resetting the guard here keeps the three buttons usable after an error. The
                // failure is logged to Sentry under a handler-specific tag and shown to the user.
                FlagClick = true;
                var processSentry = PublicClass.publicClassApi.SendLogSentry("privilege-used-code", ex);
                await DisplayAlert("Error", ex.Message, "ตกลง");
            }
        }

        private async void BtCopy_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    // The clipboard receives the code untrimmed, unlike the barcode values.
                    await Clipboard.SetTextAsync(_Redeem_Data.RedeemCode.ToString());
                    await DisplayAlert("แจ้งเตือน", "คัดลอกสำเร็จ", "OK");

                    FlagClick = true;
                }
            }
            catch (Exception ex)
            {
                // Same recovery pattern as the use handler: reset the guard, log under its own
                // tag, then alert.
                FlagClick = true;
                var processSentry = PublicClass.publicClassApi.SendLogSentry("privilege-copy-code", ex);
                await DisplayAlert("Error", ex.Message, "ตกลง");
            }
        }
    }
}
