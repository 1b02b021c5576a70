/*
 * Fetches the current user's payment list from the service, turns each entry into an
 * InsuranceModel and shows it as a stack of tappable policy cards under a fixed credit-card
 * registration card. Taps on a card lead to premium payment, loan payment, recurring-card
 * registration, a premium-notice PDF or a phone call. OnAppearing checks the connection and the
 * login, then calls RefreshUNLData, which rebuilds MainStack from the card builders in the
 * CreateDesignHtmlView region. CreateDesignGridRadiusN picks each card's buttons from the model's
 * Y/N flags, and every handler captures that card's own model. Each tap handler that pushes a page
 * goes through the static FlagClick guard, so a second tap while a push is pending is ignored.
 */
using CustomerApp.Controls;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions.Abstractions;
using ZXing.Net.Mobile.Forms;
using ZXing;
using CustomerApp.Utilitys.Extensions;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayMentAdhoc : ContentPage
    {
        /// <summary>
        /// Shared by every instance of this page because it is static. A handler clears it before
        /// awaiting a push and sets it again once the push finishes. While it is false, further
        /// taps on any card or button fall through the if and do nothing.
        /// </summary>
        static bool FlagClick = true;
        /// <summary>
        /// Starts true, so on non-Android platforms the dialer is reached without a permission
        /// check. On Android, BtnCallPhone_Clicked overwrites it with the result of the
        /// phone-permission check on every tap.
        /// </summary>
        bool permisStatus = true;
        /// <summary>
        /// Resolved once when the page is created. The constructor subscribes to its
        /// OnFileDownloaded event, so download results are reported on this page.
        /// </summary>
        IDownloader downloader = DependencyService.Get<IDownloader>();

        private readonly CultureInfo th = new CultureInfo("th-TH");
        
        /// <summary>
        /// The constructor only wires up layout, the menu and the download event. Data loading
        /// waits until OnAppearing, so the page is refreshed each time it comes back to the top of
        /// the stack.
        /// </summary>
        public PayMentAdhoc()
        {
            InitializeComponent();

            // On iOS this keeps the page content inside the safe area, clear of the notch and the
            // status bar.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // The helper builds the responsive main menu for this page under the key
            // "PayMentAdhoc" and returns the model, which is stored back into TabMenuModel.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PayMentAdhoc", this, true, false, true);

            // The subscription is never removed in this class, so the handler stays attached to
            // this downloader instance for as long as the page lives.
            downloader.OnFileDownloaded += OnFileDownloaded;
        }
        /// <summary>
        /// Shows one alert either way. A saved file gets a success message, and any other result
        /// gets a message that the file is still being saved.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                DisplayAlert("แจ้งเตือน", "บันทึกไฟล์สำเร็จ", "Close");
            }
            else
            {
                DisplayAlert("แจ้งเตือน", "กำลังบันทึกไฟล์อยู่", "Close");
            }
        }
        /// <summary>
        /// async void override: the base call runs first, then the open animation. No data is
        /// fetched when offline or when the login check fails.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The last entry of NavigationStack is the page currently on top. That page is passed
            // to the open animation together with this page.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            // When there is no connection, an offline popup is pushed and the method returns. The
            // existing cards stay unchanged until the next appearance.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            // RefreshUNLData runs only when ShowNavigationLogin returns true. Any other result
            // skips the data load for this appearance.
            var function = new FunctionLogin();
            if (function.ShowNavigationLogin(Navigation) == true)
            {
                RefreshUNLData();
            }
        }

        /// <summary>
        /// Plays the close animation against whatever page is now on top.
        /// </summary>
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // Guards the index below: with an empty stack, Count - 1 would be -1 and the indexer
            // would throw.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }

        /// <summary>
        /// async void, so callers cannot await it, and every failure has to end in the catch below.
        /// The service result is collected into a list first, and MainStack is cleared only after
        /// that succeeds. A failed call therefore leaves the previous cards on screen and shows the
        /// error in an alert. The loading indicator is always hidden in finally.
        /// </summary>
        async void RefreshUNLData()
        {
            try
            {
                // Shown before the request. The finally block hides it on every path, including
                // the thrown service error.
                await PopupExtension.ShowLoading();

                var DataInsuranceTest = new List<InsuranceModel>();

                #region API Call
                // The only request parameter is the user id taken from UserId.MyProperty, sent as
                // NameId.
                var paramNameId = new { NameId = UserId.MyProperty };

                // Posts to the UNL payment-list endpoint and deserializes the JSON text into
                // CustomerPolicyModel_Res. A network or JSON failure throws here and reaches the
                // catch block.
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetCustomerPaymentListAll/UNL", paramNameId);
                var cusPolicy = JsonConvert.DeserializeObject<CustomerPolicyModel_Res>(jsonDocs);

                // A false status is turned into an exception carrying textError, so it shares the
                // catch path with transport failures. A true status with a null output gives an
                // empty list, which leads to the "no items" card.
                if (cusPolicy.status == true)
                {
                    if (cusPolicy.output != null)
                    {
                        foreach (var item in cusPolicy.output)
                        {
                            // Entries without CUSTOMER_POLICY_DATA are skipped entirely and
                            // produce no card.
                            if (item.CUSTOMER_POLICY_DATA != null)
                            {
                                InsuranceModel data = new InsuranceModel();
                                // Every model built here is marked "Y". CreateDesignGridRadiusN
                                // reads this flag and sends these cards through its else branch.
                                data.InsuranceUNL_FLG = "Y";
                                // The id is kept as a string. The tap handlers turn it back into
                                // an int with Int32.Parse when the tap happens.
                                data.policY_ID = item.CUSTOMER_POLICY_DATA.POLICY_ID.ToString();
                                // Empty or null text fields become "-", so the card labels never
                                // show a bare caption.
                                data.InsuranceNumber = !string.IsNullOrEmpty(item.CUSTOMER_POLICY_DATA.POLICY) ? item.CUSTOMER_POLICY_DATA.POLICY.ToString() : "-";
                                data.InsuranceName = !string.IsNullOrEmpty(item.CUSTOMER_POLICY_DATA.TITLE) ? item.CUSTOMER_POLICY_DATA.TITLE.ToString() : "-";
                                // Starts as "-". It is replaced by the formatted ADH amount
                                // further down only when that amount is present and non-zero.
                                data.InsuranceText1 = "-";
                                // A missing PAY_PREMIUM_FLG counts as "N". On cards that reach the
                                // non-UNL branch, this shows the call-center block instead of the
                                // premium button.
                                data.PayPremiumFlag = !string.IsNullOrEmpty(item.CUSTOMER_POLICY_DATA.PAY_PREMIUM_FLG) ? item.CUSTOMER_POLICY_DATA.PAY_PREMIUM_FLG.ToString() : "N";

                                // When the payment collection is null, PayLoan, PayPremium, the
                                // token and InsuranceText2 to InsuranceText5 keep whatever
                                // defaults InsuranceModel has.
                                if (item.V_PAYMENT_LIST_Collection != null)
                                {
                                    // A loan is payable when either LNP or LNA is anything other
                                    // than "0" in string form. For example, LNP 0 with LNA 1500
                                    // gives "Y".
                                    if (item.V_PAYMENT_LIST_Collection.LNP.ToString() != "0" ||
                                        item.V_PAYMENT_LIST_Collection.LNA.ToString() != "0")
                                    {
                                        data.PayLoan = "Y";
                                    }
                                    else
                                    {
                                        data.PayLoan = "N";
                                    }

                                    // Works the same way for premiums with PPM and PMI. The
                                    // premium button also needs PayPremiumFlag "Y", which
                                    // CreateDesignGridRadiusN checks.
                                    if (item.V_PAYMENT_LIST_Collection.PPM.ToString() != "0" ||
                                        item.V_PAYMENT_LIST_Collection.PMI.ToString() != "0")
                                    {
                                        data.PayPremium = "Y";
                                    }
                                    else
                                    {
                                        data.PayPremium = "N";
                                    }

                                    data.InsuranceText2 = !string.IsNullOrEmpty(item.V_PAYMENT_LIST_Collection.P_MODE_DESC) ? item.V_PAYMENT_LIST_Collection.P_MODE_DESC.ToString() : "-";

                                    // Joins the policy year and the installment into one display
                                    // string. For example, POL_YR 3 and POL_LT 2 give "3/2", shown
                                    // after the year/installment caption.
                                    string YR = item.V_PAYMENT_LIST_Collection.POL_YR.ToString();
                                    string LT = item.V_PAYMENT_LIST_Collection.POL_LT.ToString();
                                    data.InsuranceText3 = YR + "/" + LT;

                                    data.InsuranceText4 = !string.IsNullOrEmpty(item.V_PAYMENT_LIST_Collection.DESCRIPTION) ? item.V_PAYMENT_LIST_Collection.DESCRIPTION.ToString() : "-";
                                    data.InsuranceText5 = !string.IsNullOrEmpty(item.V_PAYMENT_LIST_Collection.ISU_DT) ? item.V_PAYMENT_LIST_Collection.ISU_DT.ToString() : "-";

                                    // The token is copied only when it is non-empty.
                                    // GridLable_Clicked later appends it to the notice URL from
                                    // the service.
                                    if (!string.IsNullOrEmpty(item.V_PAYMENT_LIST_Collection.PREMIUM_NOTIC_TOKEN))
                                        data.PREMIUM_NOTIC_TOKEN = item.V_PAYMENT_LIST_Collection.PREMIUM_NOTIC_TOKEN.ToString();

                                    // ADH is compared with both null and 0. Only a real non-zero
                                    // amount replaces the "-" premium-per-installment text with
                                    // PublicClassConvert.StringToMoney's formatting.
                                    if (item.V_PAYMENT_LIST_Collection.ADH != null && item.V_PAYMENT_LIST_Collection.ADH != 0)
                                    {
                                        data.InsuranceText1 = PublicClassConvert.StringToMoney(item.V_PAYMENT_LIST_Collection.ADH.ToString());
                                    }
                                }
                                DataInsuranceTest.Add(data);
                            }
                        }
                    }
                }
                else
                {
                    // Thrown before MainStack is touched, so the old cards survive and the catch
                    // block shows textError.
                    throw new Exception(cusPolicy.textError);
                }
                #endregion

                #region SET DATA LIST
                // Cleared before rebuilding, so each refresh replaces the cards instead of adding
                // duplicates below the old ones.
                if (MainStack.Children != null)
                    MainStack.Children.Clear();

                // The registration card is always first. After it come one card per model in
                // service order, or a single "no items" card when the list is empty.
                if (DataInsuranceTest.Count > 0)
                {
                    // คอนเทนเมนูด้านบน
                    MainStack.Children.Add(CreateDesignGridRadiusRecurring());
                    // สร้างรายการประกัน
                    foreach (var item in DataInsuranceTest)
                    {
                        MainStack.Children.Add(CreateDesignGridRadiusN(item));
                    }
                }
                else //ถ้าไม่พบรายการ
                {
                    // คอนเทนเมนูด้านบน
                    MainStack.Children.Add(CreateDesignGridRadiusRecurring());
                    // Reached when the service succeeded but no entry had CUSTOMER_POLICY_DATA, or
                    // when output was null.
                    MainStack.Children.Add(CreateDesignGridRadiusNotHave());
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Shows the exception message, which is textError for a failed status. MainStack
                // keeps its previous content.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs after success, after a handled failure, and after the alert is dismissed.
                await PopupExtension.HideLoading();
            }
        }

        #region CreateDesignHtmlView
        /// <summary>
        /// Builds a white, rounded card with a white border and a one-cell grid. The grid holds a
        /// centered header label saying that no payment items were found.
        /// </summary>
        private GridRadius CreateDesignGridRadiusNotHave()
        {
            GridRadius Main_Grid = new GridRadius()
            {
                BorderColor = Color.White,
                BorderWidth = 2,
            };

            Main_Grid.BackgroundColor = Color.Transparent;
            Main_Grid.RoundedCornerRadius = 8;

            GridRadius NewGridHtmlView = Main_Grid;

            var MainGrid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0

            //Item 0,0
            var ltNotHave = new Label
            {
                Text = "ไม่พบรายการที่ต้องชำระ",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            MainGrid.Children.Add(ltNotHave, 0, 0); //Col,Row

            NewGridHtmlView.Children.Add(MainGrid);

            return NewGridHtmlView;
        }
        /// <summary>
        /// Builds the fixed top card: three centered lines that invite the user to register a
        /// credit card for future premiums, followed by a blue tappable button. It has no data
        /// input, so it looks the same whatever the service returns.
        /// </summary>
        private GridRadius CreateDesignGridRadiusRecurring()
        {
            GridRadius Main_Grid = new GridRadius()
            {
                BorderColor = Color.White,
                BorderWidth = 2,
            };

            Main_Grid.BackgroundColor = Color.Transparent;
            Main_Grid.RoundedCornerRadius = 8;

            GridRadius NewGridHtmlView = Main_Grid;

            var MainGrid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0

            //Item 0,0
            var stRecurring = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White
            };
            stRecurring.Children.Add(new Label
            {
                Text = "เพื่อความสะดวกในการชำระเบี้ยงวดถัดไป",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            });
            stRecurring.Children.Add(new Label
            {
                Text = "ท่านสามารถลงทะเบียนชำระเบี้ยประกัน",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            });
            stRecurring.Children.Add(new Label
            {
                Text = "ผ่านบัตรเครดิตได้",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            });

            // The button is a rounded GridRadius wrapping a blue StackLayout with a white label.
            // The whole GridRadius carries the tap gesture, so the frame around the label responds
            // too.
            var gvRecurring = new GridRadius
            {
                BorderColor = Color.FromHex("#4fc3f7"),
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
                Margin = new Thickness(0),
                Children =
                {
                    new StackLayout
                    {
                        BackgroundColor = Color.FromHex("#4fc3f7"),
                        Padding = new Thickness(0, 4),
                        Children =
                        {
                            new Label
                            {
                                Text = "ชำระผ่านบัตรเครดิต (งวดถัดไป)",
                                Style = (Style)Application.Current.Resources["labelHeaderStyle"] ,
                                TextColor = Color.White,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                Margin = new Thickness(0,0),
                            }
                        }
                    }
                }
            };
            // The command runs on each tap. Only the FlagClick guard stops a second tap from
            // pushing a second landing page.
            gvRecurring.GestureRecognizers.Add(
                new TapGestureRecognizer()
                {
                    Command = new Command(async () =>
                    {
                        // The guard is static, so a push started from any card on this page also
                        // blocks this button until that push completes.
                        if (FlagClick)
                        {
                            FlagClick = false;
                            // Opens WebViewLanding with the recurring URL, the user id, the
                            // encrypted string "0" and the mode "RE". The false argument pushes
                            // without animation.
                            await Navigation.PushAsync(new WebViewLanding(publicClassApi.UrlRecurring
                                        , UserId.MyProperty
                                        ,publicClassApi.EncryptQueryString("0"),
                                        "RE"), false);
                            // Runs only after PushAsync completes. If the push throws, the
                            // exception escapes the async command and the flag stays false.
                            FlagClick = true;
                        }
                    })
                });

            stRecurring.Children.Add(gvRecurring);
            NewGridHtmlView.Children.Add(stRecurring);

            return NewGridHtmlView;
        }
        /// <summary>
        /// Builds one policy card: row 0 is a blue header with the policy number and an arrow, and
        /// row 1 is a white detail stack. The detail stack gets payment buttons chosen from
        /// InsuranceUNL_FLG, PayLoan, PayPremium and PayPremiumFlag. Each handler closes over Data,
        /// so taps act on that card's policy. A tap anywhere else on the card goes to
        /// FrameSelect_Clicked.
        /// </summary>
        private GridRadius CreateDesignGridRadiusN(InsuranceModel Data)
        {
            GridRadius Main_Grid = new GridRadius()
            {
                BorderColor = Color.Transparent,
                BorderWidth = 2,
            };

            Main_Grid.BackgroundColor = Color.Transparent;
            Main_Grid.RoundedCornerRadius = 8;

            GridRadius NewGridHtmlView = Main_Grid;

            var MainGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // Column 0 takes the remaining width for the policy-number label. Column 1 is sized to
            // the arrow image.
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }); //Row0;Col0
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); //Row0;Col1
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row1

            //ช่องหัวข้อชื่อสินค้า
            var _boxView = new BoxView
            {
                BackgroundColor = Color.FromHex("#4fc3f7"),
            };
            //Item 0,0
            MainGrid.Children.Add(_boxView, 0, 0);
            // The blue BoxView spans both columns, so it paints the whole header row behind the
            // label and the arrow placed in the same row.
            Grid.SetColumnSpan(_boxView, 2);

            //Item 0,0
            var lt = new Label
            {
                Text = "กรมธรรม์เลขที่ " + Data.InsuranceNumber,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Placed in cell (0,0) after the BoxView, so it draws on top of the blue background.
            MainGrid.Children.Add(lt, 0, 0); //Col,Row

            var imgArrow = new Image
            {
                HeightRequest = 15,
                Source = ImageSource.FromFile("ArrowWhite.png"),
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            MainGrid.Children.Add(imgArrow, 1, 0);

            //Col,Row                            
            var stlt = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White
            };
            // The detail labels show, in order, the name, InsuranceText1 (premium per
            // installment), InsuranceText2 (mode), InsuranceText3 (year/installment),
            // InsuranceText4 (status) and InsuranceText5 (due date).
            stlt.Children.Add(new Label
            {
                Text = Data.InsuranceName,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(5, 0, 5, 0)
            });
            // InsuranceText1 is either "-" or the money-formatted ADH amount set in
            // RefreshUNLData.
            stlt.Children.Add(new Label
            {
                Text = "เบี้ยประกันต่องวด : " + Data.InsuranceText1,
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0)
            });
            stlt.Children.Add(new Label
            {
                Text = "ราย : " + Data.InsuranceText2,
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0)
            });
            // Shows the combined year/installment string, for example "3/2".
            stlt.Children.Add(new Label
            {
                Text = "ปีที่ / งวดที่ : " + Data.InsuranceText3,
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0)

            });
            stlt.Children.Add(new Label
            {
                Text = "สถานะ : " + Data.InsuranceText4,
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0)
            });
            stlt.Children.Add(new Label
            {
                Text = "วันที่ถึงกำหนดชำระเบี้ย : " + Data.InsuranceText5,
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0)
            });

            // Models that are not marked "Y" go through this branch. The ones built by
            // RefreshUNLData are always marked "Y" and take the else branch further down.
            if (Data.InsuranceUNL_FLG != "Y")
            {
                // The button row appears when a loan is payable, or when a premium is both payable
                // and allowed. For example, PayLoan "N", PayPremium "Y" and PayPremiumFlag "N"
                // give no row here.
                if (Data.PayLoan == "Y" || (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y"))
                {
                    // คอนเทนเมมูปุ่ม
                    var stMenu = new Grid
                    {
                        Margin = new Thickness(0, 10, 0, 10),
                        ColumnSpacing = (Device.Idiom == TargetIdiom.Tablet) ? 20 : 5,
                        RowSpacing = 0
                    };
                    // Three equal columns. The premium button always takes column 0, and the loan
                    // button's column depends on the device idiom.
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0


                    // The premium button needs both flags. A payable premium with PayPremiumFlag
                    // "N" gets no button, and the call-center block below is shown instead.
                    if (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y")
                    {
                        var btnPayPremium = new GridRadius
                        {
                            BorderColor = Color.FromHex("#4fc3f7"),
                            BorderWidth = 2,
                            BackgroundColor = Color.Transparent,
                            RoundedCornerRadius = 8,
                            Margin = new Thickness(0),
                            Children =
                            {
                                new StackLayout
                                {
                                    BackgroundColor = Color.FromHex("#4fc3f7"),
                                    Padding = new Thickness(0, 4),
                                    Children =
                                    {
                                        new Label
                                        {
                                            Text = "ชำระเบี้ย",
                                            Style = (Style)Application.Current.Resources["labelStyle"],
                                            TextColor = Color.White,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            Margin = new Thickness(0,0),
                                        }
                                    }
                                }
                            }
                        };
                        btnPayPremium.GestureRecognizers.Add(
                            new TapGestureRecognizer()
                            {
                                Command = new Command(async () =>
                                {
                                    if (FlagClick)
                                    {
                                        FlagClick = false;
                                        // policY_ID is parsed when the tap happens.
                                        // InsurancePayment gets the same id as a tap on the card
                                        // body.
                                        await Navigation.PushAsync(new InsurancePayment(Int32.Parse(Data.policY_ID)), false);
                                        FlagClick = true;
                                    }
                                })
                            });

                        stMenu.Children.Add(new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Children = { btnPayPremium } }, 0, 0);
                    }

                    // The loan button depends only on PayLoan, so it can appear on its own in the
                    // row.
                    if (Data.PayLoan == "Y")
                    {
                        var Gridbtn = new GridRadius
                        {
                            BorderColor = Color.FromHex("#c9eefb"),
                            BorderWidth = 2,
                            BackgroundColor = Color.Transparent,
                            RoundedCornerRadius = 8,
                            Margin = new Thickness(0),
                            Children =
                            {
                                new StackLayout
                                {
                                    BackgroundColor = Color.FromHex("#c9eefb"),
                                    Padding = new Thickness(0, 4),
                                    Children =
                                    {
                                        new Label
                                        {
                                            Text = "ชำระเงินกู้",
                                            Style = (Style)Application.Current.Resources["labelStyle"],
                                            TextColor =  Color.FromRgb(0, 77, 157),
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            Margin = new Thickness(0,0),
                                        }
                                    }
                                }
                            }
                        };

                        Gridbtn.GestureRecognizers.Add(
                        new TapGestureRecognizer()
                        {
                            Command = new Command(async () =>
                            {
                                if (FlagClick)
                                {
                                    FlagClick = false;
                                    await Navigation.PushAsync(new InsurancePaydayloan(Int32.Parse(Data.policY_ID), Data.InsuranceName), false);
                                    FlagClick = true;
                                }
                            })
                        });

                        // On a tablet the loan button goes into column 1, next to the premium
                        // button. On a phone it goes into column 2 and leaves column 1 as an empty
                        // gap. Both cases of HorizontalOptions set Fill.
                        stMenu.Children.Add(new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Children = { Gridbtn },
                            HorizontalOptions = (Device.Idiom == TargetIdiom.Tablet) ? LayoutOptions.Fill : LayoutOptions.Fill
                        }, (Device.Idiom == TargetIdiom.Tablet) ? 1 : 2, 0);
                    }

                    stlt.Children.Add(stMenu);

                    // Uses the same two-flag condition as the premium button, so the download link
                    // appears only alongside it.
                    if (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y")
                    {
                        var gesterPremiumNotice = new TapGestureRecognizer();
                        // Uses Tapped instead of a command. GridLable_Clicked runs its own
                        // FlagClick check and receives the card's id, number and stored token.
                        gesterPremiumNotice.Tapped += (s, e) => GridLable_Clicked(Int32.Parse(Data.policY_ID), Data.InsuranceNumber, Data.PREMIUM_NOTIC_TOKEN);

                        var stNew = new Grid
                        {
                            Padding = new Thickness(0, 0, 0, 10),
                            ColumnSpacing = 0,
                            RowSpacing = 0
                        };
                        stNew.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                        stNew.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                        stNew.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0

                        var imgNewA = new Image { Source = ImageSource.FromFile("downloadBlue.png"), HeightRequest = 15, Margin = new Thickness(0, 2, 3, 0) };
                        stNew.Children.Add(imgNewA, 0, 0);

                        // The label is followed by a 1-pixel BoxView with a -8 top margin. This
                        // pulls the line up under the text so it looks like an underline.
                        var stNewA = new StackLayout { Children = {
                              new Label { Text = "ดาวน์โหลดใบแจ้งเตือนชำระเบี้ย" ,
                                    Style = (Style)Application.Current.Resources["labelStyle"],
                                    TextColor = Color.FromHex("#0057a8"),
                                    Margin = new Thickness(0, 0, 0, 0)
                              },
                              new BoxView
                              {
                                  BackgroundColor = Color.FromHex("#0057a8"),
                                  HeightRequest = 1,
                                  Margin = new Thickness(0, -8, 0, 0)
                              }
                          }
                        };
                        stNew.Children.Add(stNewA, 1, 0);
                        stNew.GestureRecognizers.Add(gesterPremiumNotice);

                        stlt.Children.Add(stNew);
                    }
                }

                // Checked independently of the button row above. A card with PayLoan "Y" and
                // PayPremiumFlag "N" shows both the loan button and this call-center block.
                if (Data.PayPremiumFlag == "N")
                {
                    // คอนเทนเมมูปุ่ม
                    var stMenu = new Grid
                    {
                        Padding = new Thickness(5, 0),
                        ColumnSpacing = 5,
                        RowSpacing = 0,
                        VerticalOptions = LayoutOptions.StartAndExpand
                    };
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0
                    stMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row1

                    // The first row spans both columns with the call-center text. The second row
                    // holds a caption in the auto-width column and the number in the star column.
                    var lblPayPremium = new Label
                    {
                        Text = "หากต้องการชำระเบี้ยประกันภัย สอบถามข้อมูล CALL CENTER",
                        Style = (Style)Application.Current.Resources["labelStyle"],
                        TextColor = Color.Gray
                    };
                    stMenu.Children.Add(lblPayPremium, 0, 0);
                    Grid.SetColumnSpan(lblPayPremium, 2);

                    var lblTelH = new Label
                    {
                        Text = "โทร.",
                        Style = (Style)Application.Current.Resources["labelStyle"],
                        TextColor = Color.Gray
                    };
                    stMenu.Children.Add(lblTelH, 0, 1);

                    var lblTel = new Label
                    {
                        Text = "02-555-0123",
                        Style = (Style)Application.Current.Resources["labelStyle"],
                        TextColor = Color.FromHex("#0057a8")
                    };
                    stMenu.Children.Add(lblTel, 1, 1);

                    var btnCallPhone = new TapGestureRecognizer();
                    // Only the number label gets the tap gesture. A tap there calls
                    // BtnCallPhone_Clicked, which dials a fixed number and does not use this
                    // label's text.
                    btnCallPhone.Tapped += BtnCallPhone_Clicked;
                    lblTel.GestureRecognizers.Add(btnCallPhone);

                    stlt.Children.Add(stMenu);
                }
            }
            else
            {
                // This is the path for every model built by RefreshUNLData. The condition and the
                // button layout are the same as in the branch above, but there is no call-center
                // block.
                if (Data.PayLoan == "Y" || (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y"))
                {
                    // คอนเทนเมมูปุ่ม
                    var stMenu = new Grid
                    {
                        Margin = new Thickness(0, 10, 0, 10),
                        ColumnSpacing = (Device.Idiom == TargetIdiom.Tablet) ? 20 : 5,
                        RowSpacing = 0
                    };
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0


                    if (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y")
                    {
                        var btnPayPremium = new GridRadius
                        {
                            BorderColor = Color.FromHex("#4fc3f7"),
                            BorderWidth = 2,
                            BackgroundColor = Color.Transparent,
                            RoundedCornerRadius = 8,
                            Margin = new Thickness(0),
                            Children =
                            {
                                new StackLayout
                                {
                                    BackgroundColor = Color.FromHex("#4fc3f7"),
                                    Padding = new Thickness(0, 4),
                                    Children =
                                    {
                                        new Label
                                        {
                                            Text = "ชำระเบี้ย",
                                            Style = (Style)Application.Current.Resources["labelStyle"],
                                            TextColor = Color.White,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            Margin = new Thickness(0,0),
                                        }
                                    }
                                }
                            }
                        };
                        btnPayPremium.GestureRecognizers.Add(
                            new TapGestureRecognizer()
                            {
                                Command = new Command(async () =>
                                {
                                    if (FlagClick)
                                    {
                                        FlagClick = false;
                                        await Navigation.PushAsync(new InsurancePayment(Int32.Parse(Data.policY_ID)), false);
                                        FlagClick = true;
                                    }
                                })
                            });

                        stMenu.Children.Add(new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Children = { btnPayPremium } }, 0, 0);
                    }

                    if (Data.PayLoan == "Y")
                    {
                        var Gridbtn = new GridRadius
                        {
                            BorderColor = Color.FromHex("#c9eefb"),
                            BorderWidth = 2,
                            BackgroundColor = Color.Transparent,
                            RoundedCornerRadius = 8,
                            Margin = new Thickness(0),
                            Children =
                            {
                                new StackLayout
                                {
                                    BackgroundColor = Color.FromHex("#c9eefb"),
                                    Padding = new Thickness(0, 4),
                                    Children =
                                    {
                                        new Label
                                        {
                                            Text = "ชำระเงินกู้",
                                            Style = (Style)Application.Current.Resources["labelStyle"],
                                            TextColor =  Color.FromRgb(0, 77, 157),
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            Margin = new Thickness(0,0),
                                        }
                                    }
                                }
                            }
                        };
                        Gridbtn.GestureRecognizers.Add(
                        new TapGestureRecognizer()
                        {
                            Command = new Command(async () =>
                            {
                                if (FlagClick)
                                {
                                    FlagClick = false;
                                    await Navigation.PushAsync(new InsurancePaydayloan(Int32.Parse(Data.policY_ID), Data.InsuranceName), false);
                                    FlagClick = true;
                                }
                            })
                        });

                        // Same placement as the other branch: column 1 on a tablet, column 2 on a
                        // phone.
                        stMenu.Children.Add(new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Children = { Gridbtn },
                                HorizontalOptions = (Device.Idiom == TargetIdiom.Tablet) ? LayoutOptions.Fill : LayoutOptions.Fill }, 
                                (Device.Idiom == TargetIdiom.Tablet) ? 1 : 2, 0);
                    }

                    stlt.Children.Add(stMenu);

                    if (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y")
                    {
                        var gesterPremiumNotice = new TapGestureRecognizer();
                        gesterPremiumNotice.Tapped += (s, e) => GridLable_Clicked(Int32.Parse(Data.policY_ID), Data.InsuranceNumber, Data.PREMIUM_NOTIC_TOKEN);

                        var stNew = new Grid
                        {
                            Padding = new Thickness(0, 0, 0, 10),
                            ColumnSpacing = 0,
                            RowSpacing = 0
                        };
                        stNew.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                        stNew.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                        stNew.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0

                        var imgNewA = new Image { Source = ImageSource.FromFile("downloadBlue.png"), HeightRequest = 15, Margin = new Thickness(0, 2, 3, 0) };
                        stNew.Children.Add(imgNewA, 0, 0);

                        var stNewA = new StackLayout { Children = {
                              new Label { Text = "ดาวน์โหลดใบแจ้งเตือนชำระเบี้ย" ,
                                    Style = (Style)Application.Current.Resources["labelStyle"],
                                    TextColor = Color.FromHex("#0057a8"),
                                    Margin = new Thickness(0, 0, 0, 0)
                              },
                              new BoxView
                              {
                                  BackgroundColor = Color.FromHex("#0057a8"),
                                  HeightRequest = 1,
                                  Margin = new Thickness(0, -8, 0, 0)
                              }
                          }
                        };
                        stNew.Children.Add(stNewA, 1, 0);
                        stNew.GestureRecognizers.Add(gesterPremiumNotice);

                        stlt.Children.Add(stNew);
                    }
                }
                else
                {
                    // คอนเทนเมมูปุ่ม
                    var stMenu = new Grid
                    {
                        Margin = new Thickness(0, 10, 0, 10),
                        ColumnSpacing = (Device.Idiom == TargetIdiom.Tablet) ? 20 : 5,
                        RowSpacing = 0
                    };
                    // Reached when no loan is payable and the premium is either not payable or not
                    // allowed. The card still gets a premium button, together with a note that
                    // only the adhoc top-up premium can be paid outside the main premium period.
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0

                    // This button has no flag condition and pushes the same InsurancePayment page
                    // for the card's policy.
                    var btnPayPremium = new GridRadius
                    {
                        BorderColor = Color.FromHex("#4fc3f7"),
                        BorderWidth = 2,
                        BackgroundColor = Color.Transparent,
                        RoundedCornerRadius = 8,
                        Margin = new Thickness(0),
                        Children =
                            {
                                new StackLayout
                                {
                                    BackgroundColor = Color.FromHex("#4fc3f7"),
                                    Padding = new Thickness(0, 4),
                                    Children =
                                    {
                                        new Label
                                        {
                                            Text = "ชำระเบี้ย",
                                            Style = (Style)Application.Current.Resources["labelStyle"],
                                            TextColor = Color.White,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            Margin = new Thickness(0,0),
                                        }
                                    }
                                }
                            }
                    };
                    btnPayPremium.GestureRecognizers.Add(
                        new TapGestureRecognizer()
                        {
                            Command = new Command( async () =>
                            {
                                if (FlagClick)
                                {
                                    FlagClick = false;
                                    await Navigation.PushAsync(new InsurancePayment(Int32.Parse(Data.policY_ID)), false);
                                    FlagClick = true;
                                }
                            })
                        });

                    stMenu.Children.Add(new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Children = { btnPayPremium } }, 0, 0);

                    stlt.Children.Add(stMenu);

                    // Two auto-width columns. The note goes into column 1, and column 0 stays
                    // empty.
                    var stNew = new Grid
                    {
                        Padding = new Thickness(0, 0, 0, 10),
                        ColumnSpacing = 0,
                        RowSpacing = 0
                    };
                    stNew.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    stNew.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    stNew.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Row0

                    var stNewA = new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = "สามารถชำระได้เฉพาะเบี้ยประกันภัยเพิ่มเติมพิเศษ (Adhoc Top-Up Premium) เนื่องจากไม่อยู่ในช่วงของการชำระเบี้ยประกันภัยหลัก",
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                TextColor = Color.FromHex("#0057a8"),
                                Margin = new Thickness(0, 0, 0, 0)
                            }
                        }
                    };
                    stNew.Children.Add(stNewA, 1, 0);

                    // A recognizer with no Tapped handler or command attached, so tapping the note
                    // runs nothing from this recognizer.
                    var gesterPremiumNotice = new TapGestureRecognizer();
                    stNew.GestureRecognizers.Add(gesterPremiumNotice);

                    stlt.Children.Add(stNew);
                }
            }

            // The detail stack fills row 1 across both columns, under the blue header.
            MainGrid.Children.Add(stlt, 0, 1);
            Grid.SetColumnSpan(stlt, 2);

            NewGridHtmlView.Children.Add(MainGrid);

            // The tap recognizer sits on the outer GridRadius, so a tap on any part of the card
            // can open the payment page through FrameSelect_Clicked.
            var gesterClickClose = new TapGestureRecognizer();
            gesterClickClose.Tapped += (s, e) => FrameSelect_Clicked(Int32.Parse(Data.policY_ID), Data.PayPremiumFlag, Data.PayPremium, Data.PayLoan);
            NewGridHtmlView.GestureRecognizers.Add(gesterClickClose);

            return NewGridHtmlView;
        }
        #endregion
        /// <summary>
        /// Only id is used. PayPremiumFlag, PayPremium and PayLoan are passed in but do not affect
        /// the result, so every card tap opens InsurancePayment for that policy whatever its flags.
        /// </summary>
        private async void FrameSelect_Clicked(int id,string PayPremiumFlag,string PayPremium,string PayLoan)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new InsurancePayment(id), false);
                FlagClick = true;
            }
        }
        /// <summary>
        /// Asks the service for a premium-notice URL and opens a PDF view built from the prefix of
        /// that URL plus the card's stored token. FlagClick is set to true again on every path that
        /// reaches the end or one of the early returns. Each failure shows an alert with the
        /// message or the policy number.
        /// </summary>
        private async void GridLable_Clicked(int id, string InsuranceNumber,string PREMIUM_NOTIC_TOKEN) 
        {
            if (FlagClick)
            {
                FlagClick = false;

                try
                {
                    await PopupExtension.ShowLoading();

                    // The policy id is encrypted before sending, and the user id is sent as it is.
                    var paramPolicyId = new { PolicyId = publicClassApi.EncryptQueryString(id.ToString()), NameId = UserId.MyProperty };

                    // A transport failure or unparsable JSON throws here or in Parse and reaches
                    // the catch block. There the loading popup is hidden and the message is shown.
                    string jsonBenefit = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetPremiumNoticeURL/", paramPolicyId);
                    var jsonBenefitJs = Newtonsoft.Json.Linq.JObject.Parse(jsonBenefit);
                    if (jsonBenefitJs != null)
                    {
                        // Newtonsoft writes a JSON boolean true as "True", so a boolean status and
                        // the string "True" both pass. A missing "status" key makes the indexer
                        // return null and ToString throw, which goes to the catch block.
                        if (jsonBenefitJs["status"].ToString() == "True")
                        {
                            // output is turned into text and parsed again. This reads it the same
                            // way whether the service sends an object or a string that contains
                            // JSON.
                            var resourceSer = Newtonsoft.Json.Linq.JToken.Parse(jsonBenefitJs["output"].ToString());
                            if (resourceSer != null)
                            {
                                // This check reads a nested ProcessResult.Successed value and
                                // compares it with "True" in the same way.
                                if (resourceSer["ProcessResult"]["Successed"].ToString() == "True")
                                {
                                    var Url = resourceSer["URL"].ToString();
                                    // Everything up to and including the first "=" is kept, and
                                    // the stored token replaces the rest. For example, "a?t=b"
                                    // becomes "a?t=" plus the token. A URL with no "=" gives index
                                    // -1 and an empty prefix, so the token is used alone.
                                    int indexurl = Url.IndexOf("=");
                                    string _url = Url.Substring(0, indexurl+1);

                                    // This is the success path. Loading is hidden further down,
                                    // after the push has completed.
                                    await Navigation.PushAsync(new WebShowPDF(_url+ PREMIUM_NOTIC_TOKEN, ""));
                                }
                                else
                                {
                                    // Pops the topmost Rg popup instead of calling HideLoading as
                                    // the other failure branches do. Then it shows the service's
                                    // ErrorMessage.
                                    await Navigation.PopPopupAsync();
                                    await DisplayAlert("แจ้งเตือน", resourceSer["ProcessResult"]["ErrorMessage"].ToString(), "OK");
                                    // The early return skips the reset at the end of the method,
                                    // so each early exit sets FlagClick to true itself.
                                    FlagClick = true;
                                    return;
                                }
                            }
                            else
                            {
                                await PopupExtension.HideLoading();

                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการดาวน์โหลดใบแจ้งเตือนชำระเบี้ย  " + InsuranceNumber, "OK");
                                FlagClick = true;
                                return;
                            }

                        }
                        else
                        {
                            await PopupExtension.HideLoading();

                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการดาวน์โหลดใบแจ้งเตือนชำระเบี้ย " + InsuranceNumber, "OK");
                            FlagClick = true;
                            return;
                        }
                    }

                    // Hides loading after a successful push, and also when the null check above
                    // falls through without an alert.
                    await PopupExtension.HideLoading();
                }
                catch (Exception ex)
                {
                    await PopupExtension.HideLoading();

                    await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                }
                // Reached after success and after the catch block, so the guard is released
                // whichever way the request ended.
                FlagClick = true;
            }
        }
        /// <summary>
        /// Dials a fixed call-center number. On Android it first asks for phone permission and
        /// stores the result in permisStatus. Then it uses the platform IDialer if one is
        /// registered, and does nothing when none is.
        /// </summary>
        private async void BtnCallPhone_Clicked(object sender, EventArgs e) {
            // PhonewordTranslator.ToNumber converts the constant to a dialable string. An empty or
            // whitespace result skips the whole call.
            var tel = PhonewordTranslator.ToNumber("025550123");
            if (!string.IsNullOrWhiteSpace(tel))
            {
                // Only Android runs the permission check. Other platforms reuse the current
                // permisStatus, which starts as true and is not changed on those platforms.
                if (Device.RuntimePlatform == "Android")
                {
                    permisStatus = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                }

                // A denied Android permission stops the call here. The next tap checks the
                // permission again.
                if (permisStatus)
                {
                    // The dialer comes from DependencyService, and a null result means no platform
                    // implementation is registered.
                    IDialer dialer = DependencyService.Get<IDialer>();
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
        }
    }
}
