/*
 * Shows the result of redeeming a privilege as a popup: the privilege image, its mobile
 * description and the redeem code, which can be viewed as plain text, a QR code or a Code 128
 * barcode. The constructor stores the privilege and redeem data, logs an analytics event and wires
 * the close button. When the popup appears, and only if a connection is available, it fetches the
 * touch-point survey and builds the image and code views at the same time. On close, every popup
 * is dismissed, and if the survey came back with a link, a touch-point popup is shown and the main
 * page is replaced by a web view of that link.
 */
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Views.CustomerProfile;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
using ModelRequestRedeem = CustomerApp.Model.HappyLifeClub.PrivilegeRedeemResponse;
using ModelTouchPoint = CustomerApp.Model.TouchPointSurvey.TouchPointResponse;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupRedeemPrivilege : PopupPage
    {
        /// <summary>
        /// Both initial instances are overwritten in the constructor by the arguments passed in.
        /// </summary>
        private readonly PrivilegeDataModel _Data = new PrivilegeDataModel();
        private readonly ModelRequestRedeem _Redeem_Data = new ModelRequestRedeem();

        private string _lbDetail;
        private int _TypeRedeem;

        private IEventTracker eventTracker;
        /// <summary>
        /// Guards the close handler so that a second tap while the close sequence is still awaiting
        /// does nothing until the flag is reset.
        /// </summary>
        private bool FlagClick = true;

        /// <summary>
        /// Stays null until OnAppearing finishes fetching the survey, and stays null with no
        /// connection, so the close handler then skips the survey step.
        /// </summary>
        private ModelTouchPoint dataTouchPoint;

        public PopupRedeemPrivilege(PrivilegeDataModel Data, ModelRequestRedeem redeemResponse)
        {
            InitializeComponent();
            _Data = Data;
            _Redeem_Data = redeemResponse;

            eventTracker = DependencyService.Get<IEventTracker>();

            //Log Event
            eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("privilege_completed-" + Data.PrivilegeName,
                "privilege_detail"));

            btClose.Clicked += BtClose_Clicked;
        }

        /// <summary>
        /// Runs as async void, so every await is wrapped in try/catch and failures are shown in an
        /// alert rather than escaping the event.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                if (publicClassApi.CheckConnect())
                {
                    // RefreshData also shows and hides the loading indicator, and the finally
                    // block below hides it again after both tasks finish.
                    await PopupExtension.ShowLoading();

                    Task<ModelTouchPoint> taskTouchPoint = publicClassApi.GetDataTouchPointSurvey("redempt");
                    // Starting both tasks before awaiting lets the survey request and the view
                    // building run concurrently.
                    Task taskRefreshData = RefreshData();

                    // RefreshData catches its own errors, so an exception from WhenAll here comes
                    // from the survey request and reaches the alert below.
                    await Task.WhenAll(taskTouchPoint, taskRefreshData);
                    // Reading Result does not block, because WhenAll has already completed this
                    // task.
                    dataTouchPoint = taskTouchPoint.Result;
                }
                else
                {
                    await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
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
        /// Builds a rounded, bordered frame holding the privilege image, fills the description
        /// label and then generates the code views. Any failure, including one from CreateBarCode,
        /// is shown in an alert and not rethrown.
        /// </summary>
        private async Task RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                StackLayout StLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };


                GridRadius gridRadius = new GridRadius
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BorderWidth = 2,
                    BorderColor = Color.FromHex("#52C2F3"),
                    RoundedCornerRadius = 15
                };
                CachedImage cachedImage = new CachedImage
                {
                    Source = ImageSource.FromUri(new Uri(_Redeem_Data.PrivilegeImage)),
                    Aspect = Aspect.Fill,
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                gridRadius.Children.Add(cachedImage);
                StLayout.Children.Add(gridRadius);
                // Each call appends another layout, so the image appears once per run of this
                // method.
                Images.Children.Add(StLayout);
                lbDetail.Text = _Redeem_Data.PrivilegeMobileDes;

                await CreateBarCode(_Redeem_Data.RedeemCode.ToString());

                await Task.Delay(100);

                StLayout = null;
                gridRadius = null;
                cachedImage = null;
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
        /// Puts the code into the text label and adds a QR view to STQr and a barcode view to STBr.
        /// The generated images encode the trimmed code, while the label shows it untrimmed.
        /// </summary>
        async Task CreateBarCode(string privilegeCode)
        {
            try
            {
                lbCode.Text = privilegeCode;

                //เอาไว้สร้าง QRCode 
                int WidthWR = 400, HeightWR = 400;

                // The QR size starts at 400x400 and is halved to 200x200 on an iOS phone or an
                // Android phone, unsupported, watch or TV idiom; for example, an Android tablet
                // keeps 400x400.
                if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
                {
                    WidthWR = 200;
                    HeightWR = 200;
                }
                if (Device.RuntimePlatform == "Android" && (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Unsupported || Device.Idiom == TargetIdiom.Watch || Device.Idiom == TargetIdiom.TV))
                {
                    WidthWR = 200;
                    HeightWR = 200;
                }

                var QRGenerator = new ZXingBarcodeImageView
                {
                    BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // EncodingOptions sets the pixel size of the rendered bitmap, and
                // WidthRequest/HeightRequest below give the view the same size in layout.
                QRGenerator.BarcodeOptions = new EncodingOptions
                {
                    Width = WidthWR,
                    Height = HeightWR,
                };
                QRGenerator.BarcodeValue = privilegeCode.Trim();
                QRGenerator.BackgroundColor = Color.Transparent;
                QRGenerator.IsOpaque = true;

                QRGenerator.WidthRequest = WidthWR;
                QRGenerator.HeightRequest = HeightWR;

                STQr.Children.Add(QRGenerator);

                #region สร้าง Barcode ของส่วนลด

                //เอาไว้สร้าง Barcode
                int WidthWB = 600, HeightWB = 200;
                // The barcode defaults to 600x200 and drops to 300x100 under the same device
                // checks as the QR code, keeping its 3:1 ratio.
                if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
                {
                    WidthWB = 300;
                    HeightWB = 100;
                }
                if (Device.RuntimePlatform == "Android" && (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Unsupported || Device.Idiom == TargetIdiom.Watch || Device.Idiom == TargetIdiom.TV))
                {
                    WidthWB = 300;
                    HeightWB = 100;
                }

                var BConeGenerator = new ZXingBarcodeImageView
                {
                    BarcodeFormat = ZXing.BarcodeFormat.CODE_128,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                BConeGenerator.BarcodeOptions = new EncodingOptions
                {
                    Width = WidthWB,
                    Height = HeightWB
                };

                BConeGenerator.BarcodeValue = privilegeCode.Trim();
                BConeGenerator.BackgroundColor = Color.Transparent;

                BConeGenerator.WidthRequest = WidthWB;
                BConeGenerator.HeightRequest = HeightWB;

                STBr.Children.Add(BConeGenerator);
                #endregion

            }
            catch (Exception)
            {
                // Any failure is replaced by a fixed message, so RefreshData's alert shows that
                // text instead of the underlying error.
                throw new Exception("ไม่สามารถสร้าง QRCode/Barcode ได้!");
            }
        }
        /// <summary>
        /// จับภาพหน้าจอ
        /// </summary>
        /// <returns></returns>
        private async Task CaptureScreenshot()
        {
            // capture
            ScreenshotResult screenshot = await Screenshot.CaptureAsync();

            var stream = await screenshot.OpenReadAsync();
        }



        /// <summary>
        /// สำหรับปิด PopUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void BtClose_Clicked(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;

                // Removes every popup on the stack, this one included, before any follow-up
                // navigation.
                await Navigation.PopAllPopupAsync();

                if (dataTouchPoint != null && dataTouchPoint.Link.IsNotNull())
                {
                    // The delays space out the steps: the touch-point popup appears, the main page
                    // is swapped for a navigation page showing the survey link in a web view, and
                    // then the topmost popup is popped on the main thread.
                    await Task.Delay(500);

                    await Navigation.PushPopupAsync(new PopupTouchPoint(), false);

                    await Task.Delay(1000);

                    Application.Current.MainPage = new CustomNavigationPage(new WebViewEloan_Ewithdraw(dataTouchPoint.Link));

                    await Task.Delay(1000);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PopupNavigation.Instance.PopAsync(true);
                    });
                }

                // Reset only after the whole sequence finishes, so taps are accepted again.
                FlagClick = true;
            }
        }

        /// <summary>
        /// The three tap handlers switch between the code panels: each one shows its own panel,
        /// hides the other two and marks its label with #f2f2f2 while the other two labels get
        /// #D3D3D3. lbD goes with the text code, lbD1 with the barcode and lbD2 with the QR code.
        /// </summary>
        private void QRcode_Tapped(object sender, EventArgs e)
        {
            lbD.TextColor = Color.FromHex("#D3D3D3");
            lbD1.TextColor = Color.FromHex("#D3D3D3");
            lbD2.TextColor = Color.FromHex("#f2f2f2");
            STCode.IsVisible = false;
            STBr.IsVisible = false;
            STQr.IsVisible = true;

        }

        private void Barcode_Tapped(object sender, EventArgs e)
        {
            lbD.TextColor = Color.FromHex("#D3D3D3");
            lbD1.TextColor = Color.FromHex("#f2f2f2");
            lbD2.TextColor = Color.FromHex("#D3D3D3");
            STCode.IsVisible = false;
            STBr.IsVisible = true;
            STQr.IsVisible = false;
        }


        private void Code_Tapped(object sender, EventArgs e)
        {

            lbD.TextColor = Color.FromHex("#f2f2f2");
            lbD1.TextColor = Color.FromHex("#D3D3D3");
            lbD2.TextColor = Color.FromHex("#D3D3D3");
            STCode.IsVisible = true;
            STBr.IsVisible = false;
            STQr.IsVisible = false;
        }


    }
}
