/*
 * Shows a privilege code as text, a QR code and an ITF barcode, with two tappable labels that
 * switch which of the two codes is on screen. The string constructor adjusts the close button
 * margin for the platform and device type, wires the close button, and then calls CreateBarCode.
 * CreateBarCode adds one ZXing image view to each of the qrResult and barcodeResult containers,
 * then attaches the label tap handlers that resize the layout rows. The parameterless constructor
 * only loads the XAML, so it has no codes, no tap handlers and no close handler.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeCode : ContentPage
    {
        /// <summary>
        /// Guard that each tap handler checks, clears and sets back to true. The handler lambdas
        /// never await, so each one runs to completion before it returns and the guard is always
        /// true again afterwards.
        /// </summary>
        bool FlagClick = true;

        public PrivilegeCode()
        {
            InitializeComponent();
        }

        public PrivilegeCode(string privilegeCode)
        {
            InitializeComponent();

            // This platform-specific call only affects iOS and keeps the content inside the
            // safe-area insets.
            On<iOS>().SetUseSafeArea(true);

            // An iOS phone gets a 10-unit top and bottom margin, and a tablet on either platform
            // gets 200 top and 50 bottom. An Android phone keeps the margin set in the XAML.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    btClose.Margin = new Thickness(0, 10, 0, 10);
                }

                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    btClose.Margin = new Thickness(0, 200, 0, 50);
                }
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    btClose.Margin = new Thickness(0, 200, 0, 50);
                }
            }

            // The close handler is attached only by this constructor.
            btClose.Clicked += BtClose_Clicked;

            CreateBarCode(privilegeCode);
        }

        /// <summary>
        /// Any exception thrown while the code views are built is replaced by a new Exception
        /// carrying only the message below. The tap recognizers after the try block are therefore
        /// added only when both views were created. Calling this method again would add second
        /// copies of both views and both recognizers.
        /// </summary>
        void CreateBarCode(string privilegeCode)
        {
            try
            {
                lbId.Text = privilegeCode;

                // กำหนดขนาดของบาร์โค้ด
                int barcodeWidth = 400;
                int barcodeHeight = 400;

                // The QR code defaults to 400x400. An iOS phone, or an Android phone, TV, watch or
                // unsupported idiom, gets 200x200, so tablets keep 400.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        barcodeWidth = 200;
                        barcodeHeight = 200;
                    }
                }
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.TV || Device.Idiom == TargetIdiom.Unsupported || Device.Idiom == TargetIdiom.Watch)
                    {
                        barcodeWidth = 200;
                        barcodeHeight = 200;
                    }
                }

                // สร้าง QR Code
                var BarcodeResult = new ZXing.Net.Mobile.Forms.ZXingBarcodeImageView
                {
                    BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BarcodeOptions = new ZXing.Common.EncodingOptions
                    {
                        Width = barcodeWidth,
                        Height = barcodeHeight
                    }
                };

                // The layout request matches the encoder size, so the view asks for the same space
                // as the rendered bitmap.
                BarcodeResult.WidthRequest = barcodeWidth;
                BarcodeResult.HeightRequest = barcodeHeight;
                // Trim removes surrounding whitespace from the encoded value only; lbId shows the
                // untrimmed text. A null code throws here and is rethrown by the catch block
                // below.
                BarcodeResult.BarcodeValue = privilegeCode.Trim();

                qrResult.Children.Add(BarcodeResult);

                // กำหนดขนาดของบาร์โค้ด
                int barWidth = 600;
                int barHeight = 200;

                // The barcode keeps a 3:1 ratio: 600x200 by default and 300x100 on the same
                // phone-sized idioms as above.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        barWidth = 300;
                        barHeight = 100;
                    }
                }

                if (Device.RuntimePlatform == Device.Android)
                {
                    if (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.TV || Device.Idiom == TargetIdiom.Unsupported || Device.Idiom == TargetIdiom.Watch)
                    {
                        barWidth = 300;
                        barHeight = 100;
                    }
                }

                // สร้าง Barcode
                var BarcodeResult2 = new ZXing.Net.Mobile.Forms.ZXingBarcodeImageView
                {
                    BarcodeFormat = ZXing.BarcodeFormat.ITF,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BarcodeOptions = new ZXing.Common.EncodingOptions
                    {
                        Width = barWidth,
                        Height = barHeight
                    }
                };

                BarcodeResult2.WidthRequest = barWidth;
                BarcodeResult2.HeightRequest = barHeight;
                BarcodeResult2.BarcodeValue = privilegeCode.Trim();

                barcodeResult.Children.Add(BarcodeResult2);
            }
            catch (Exception)
            {
                throw new Exception("ไม่สามารถสร้าง QRCode/Barcode ได้!");
            }

            // A tap on lbBr hides the QR view and collapses Row3 to 0 while opening Row2 to 250,
            // which brings the barcode into view. It also swaps the background colors of B1 and
            // B2.
            lbBr.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;

                        qrResult.IsVisible = false;

                        Row3.Height = 0;
                        Row2.Height = 250;
                        lbBr.TextColor = Color.White;
                        B1.BackgroundColor = Color.FromHex("#4fc3f7");
                        B2.BackgroundColor = Color.FromHex("#CAD400");

                        FlagClick = true;
                    }
                })
            });

            // This mirrors the lbBr handler: Row3 opens to 250 and Row2 collapses, and the B1/B2
            // colors are swapped back.
            lbQr.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;

                        qrResult.IsVisible = true;

                        Row3.Height = 250;
                        Row2.Height = 0;
                        lbQr.TextColor = Color.White;
                        B2.BackgroundColor = Color.FromHex("#4fc3f7");
                        B1.BackgroundColor = Color.FromHex("#CAD400");
                    }

                    FlagClick = true;
                })
            });
        }

        /// <summary>
        /// PrivilegeFinish is pushed without animation on top of this page, which stays on the
        /// navigation stack.
        /// </summary>
        async void BtClose_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PrivilegeFinish(), false);
        }
    }
}
