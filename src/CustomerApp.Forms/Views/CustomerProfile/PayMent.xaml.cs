/*
 * Builds a screen listing the current user's insurance policies that still have a premium or a
 * loan to pay. When the page appears, is online and passes the login check, it fetches the payment
 * list from the service and turns each policy that owes something into an InsuranceModel. It then
 * rebuilds MainStack as a credit-card registration banner followed by one card per policy, or by a
 * single "nothing to pay" card. Depending on each policy's premium and loan flags and its
 * credit-card result, a card shows buttons that push the premium or loan payment pages, a link
 * that fetches a premium-notice URL and opens it as a PDF, or a call-centre line. All tap handlers
 * share the static FlagClick, which is cleared while a navigation or request runs and restored
 * afterwards, so taps made during that time are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows.Input;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Grid = Xamarin.Forms.Grid;
using Page = Xamarin.Forms.Page;
using Color = Xamarin.Forms.Color;
using Command = Xamarin.Forms.Command;
using Application = Xamarin.Forms.Application;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using StackLayout = Xamarin.Forms.StackLayout;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayMent : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor and used both for the screen name in OnAppearing and
        /// for the banner's click event.
        /// </summary>
        private readonly IEventTracker eventTracker;

        #region Init

        /// <summary>
        /// Starts true and is overwritten only on Android by the phone-permission check in
        /// BtnCallPhone_Clicked, so on other platforms the dialer is called without a check; the
        /// last result is kept between taps.
        /// </summary>
        private Boolean permisStatus = true;

        /// <summary>
        /// Resolved when the instance is created, before the constructor body runs, which then
        /// subscribes to its OnFileDownloaded event.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();

        /// <summary>
        /// Sets up layout, menu and services only; data is loaded later by OnAppearing, so nothing
        /// from the service is shown until the page appears.
        /// </summary>
        public PayMent()
        {
            InitializeComponent();

            // On iOS, keeps the page content inside the device's safe area.
            On<iOS>().SetUseSafeArea(true);

            // TabMenuModel is replaced by whatever SetResposiveMainMenu returns for this page, the
            // current Navigation and the passed flags.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PayMent", this, true, false,
                true);
            // Each page instance adds its own handler, so a download result is reported by an
            // alert on this page.
            downloader.OnFileDownloaded += OnFileDownloaded;

            eventTracker = DependencyService.Get<IEventTracker>();
        }


        /// <summary>
        /// Picks one of two alerts from e.FileSaved; DisplayAlert is not awaited, so the handler
        /// returns at once.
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
        /// async void, so callers cannot await it or see its errors; every exception inside is
        /// caught and shown as an alert, and the loading popup is hidden in finally on both success
        /// and failure.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                // Shown before the request and paired with HideLoading in the finally block.
                await PopupExtension.ShowLoading();

                // Collects only the policies that have something to pay; it alone decides which
                // cards are built further down.
                var dataObjectInsurances = new List<InsuranceModel>();

                // Serialized as the request body, carrying the current user's id.
                var paramNameId = new
                {
                    userID = UserId.MyProperty
                };

                string jsonDocs =
                    await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,
                        "lornevia/GetCustomerPaymentListAll/", paramNameId);

                // A response that cannot be deserialized into this model throws and lands in the
                // catch block as an alert.
                CustomerPolicyModel_Res cusPolicy = JsonConvert.DeserializeObject<CustomerPolicyModel_Res>(jsonDocs);

                // A false status throws textError, so the catch shows the server's message and
                // MainStack is never cleared: the cards from an earlier load stay on screen.
                if (cusPolicy.status)
                {
                    // A null or empty output adds nothing, which leads to the banner plus "nothing
                    // to pay" layout.
                    if (cusPolicy.output != null && cusPolicy.output.Any())
                    {
                        foreach (var item in cusPolicy.output)
                        {
                            // Policies without a payment list are skipped and never get a card.
                            if (item.V_PAYMENT_LIST_Collection != null)
                            {
                                var data = new InsuranceModel();
                                // Kept as text but later parsed with int.Parse by the buttons and
                                // the card tap, so it must hold an integer.
                                data.policY_ID = item.CUSTOMER_POLICY_DATA.POLICY_ID.ToString();
                                // Missing values become "-" so the card labels never show an empty
                                // field; the same fallback is used for the name and the other
                                // detail texts.
                                data.InsuranceNumber = item.CUSTOMER_POLICY_DATA.POLICY.IsNotNull()
                                    ? item.CUSTOMER_POLICY_DATA.POLICY.ToString()
                                    : "-";
                                data.InsuranceName = item.CUSTOMER_POLICY_DATA.TITLE.IsNotNull()
                                    ? item.CUSTOMER_POLICY_DATA.TITLE.ToString()
                                    : "-";
                                // "-" stays when PREMIUM is null or zero; otherwise the amount is
                                // formatted by StringToMoney.
                                data.InsuranceText1 = "-";
                                if (item.CUSTOMER_POLICY_DATA.PREMIUM != null && item.CUSTOMER_POLICY_DATA.PREMIUM != 0)
                                {
                                    data.InsuranceText1 = PublicClassConvert.StringToMoney(
                                        item.CUSTOMER_POLICY_DATA.PREMIUM.ToString());
                                }

                                // A missing PAY_PREMIUM_FLG counts as "Y", which allows premium
                                // payment; "N" replaces the premium button with the call-centre
                                // section.
                                data.PayPremiumFlag = item.CUSTOMER_POLICY_DATA.PAY_PREMIUM_FLG.IsNotNull()
                                    ? item.CUSTOMER_POLICY_DATA.PAY_PREMIUM_FLG.ToString()
                                    : "Y";

                                // Compares the text form, so only values that print exactly as "0"
                                // mean nothing owed. Example: LNP 0 and LNA 1500 give "1500" !=
                                // "0", so PayLoan becomes "Y".
                                if (item.V_PAYMENT_LIST_Collection.LNP.ToString() != "0" ||
                                    item.V_PAYMENT_LIST_Collection.LNA.ToString() != "0")
                                {
                                    data.PayLoan = "Y";
                                }
                                else
                                {
                                    data.PayLoan = "N";
                                }

                                // Same text rule on PPM and PMI decides whether a premium is due.
                                if (item.V_PAYMENT_LIST_Collection.PPM.ToString() != "0" ||
                                    item.V_PAYMENT_LIST_Collection.PMI.ToString() != "0")
                                {
                                    data.PayPremium = "Y";
                                }
                                else
                                {
                                    data.PayPremium = "N";
                                }

                                data.InsuranceText2 = item.V_PAYMENT_LIST_Collection.P_MODE_DESC.IsNotNull()
                                    ? item.V_PAYMENT_LIST_Collection.P_MODE_DESC.ToString()
                                    : "-";
                                string Year = item.V_PAYMENT_LIST_Collection.POL_YR.ToString();
                                string Lot = item.V_PAYMENT_LIST_Collection.POL_LT.ToString();
                                // Year and lot joined with a slash, e.g. POL_YR 3 and POL_LT 2
                                // give "3/2".
                                data.InsuranceText3 = Year + "/" + Lot;
                                data.InsuranceText4 = item.V_PAYMENT_LIST_Collection.DESCRIPTION.IsNotNull()
                                    ? item.V_PAYMENT_LIST_Collection.DESCRIPTION.ToString()
                                    : "-";
                                data.InsuranceText5 = item.V_PAYMENT_LIST_Collection.ISU_DT.IsNotNull()
                                    ? item.V_PAYMENT_LIST_Collection.ISU_DT.ToString()
                                    : "-";

                                // Left unset when absent; GridLable_Clicked later appends this
                                // token to the premium-notice URL.
                                if (item.V_PAYMENT_LIST_Collection.PREMIUM_NOTIC_TOKEN.IsNotNull())
                                {
                                    data.PREMIUM_NOTIC_TOKEN = item.V_PAYMENT_LIST_Collection.PREMIUM_NOTIC_TOKEN.ToString();
                                }

                                // Starts true and is cleared only when a credit premium result has
                                // a processStatus and a null reason; false hides the premium
                                // button and notice link and makes the card tap show a
                                // blocked-payment alert instead.
                                data.FlagPayPremium_ResultCreditCard = true;
                                if (item.V_PAYMENT_LIST_Collection.V_CREDIT_PREMIUM_RESULT != null && item.V_PAYMENT_LIST_Collection.V_CREDIT_PREMIUM_RESULT.processStatus.IsNotNull())
                                {
                                    // Makes the card add an extra status line carrying
                                    // processStatus.
                                    data.Premium_ResultCreditCard = true;
                                    data.Premium_ResultCreditCardMessgae = item.V_PAYMENT_LIST_Collection.V_CREDIT_PREMIUM_RESULT.processStatus;

                                    if (item.V_PAYMENT_LIST_Collection.V_CREDIT_PREMIUM_RESULT.reason == null)
                                    {
                                        data.FlagPayPremium_ResultCreditCard = false;
                                    }
                                }

                                // Only policies with a credit loan result get the loan status
                                // line.
                                if (item.V_PAYMENT_LIST_Collection.V_CREDIT_LOAN_RESULT != null && item.V_PAYMENT_LIST_Collection.V_CREDIT_LOAN_RESULT.processStatus.IsNotNull())
                                {
                                    // Remaining loan is LNP plus LNA. Example: LNP 1000 and LNA
                                    // 234.5 give 1234.5, which "N0" prints as "1,235" under a
                                    // culture with comma grouping.
                                    decimal PolicyLoanRemainAmount = Convert.ToDecimal(item.V_PAYMENT_LIST_Collection.LNP + item.V_PAYMENT_LIST_Collection.LNA);
                                    data.Loan_ResultCreditCard = true;
                                    data.Loan_ResultCreditCardMessgae = item.V_PAYMENT_LIST_Collection.V_CREDIT_LOAN_RESULT.processStatus + " ยอดเงินคงเหลือ " + PolicyLoanRemainAmount.ToString("N0") + " บาท";
                                }

                                // For this status/substatus pair a suffix is added to the name;
                                // the suffix then shows in the card title and is passed on to the
                                // loan page as the plan name.
                                if (item.CUSTOMER_POLICY_DATA.STATUS_CODE == "10" && item.CUSTOMER_POLICY_DATA.SUBSTATUS_CODE == "PH")
                                {
                                    data.InsuranceName = data.InsuranceName + " (หยุดพักชำระเบี้ยฯ)";
                                }

                                // A policy is kept when either a premium or a loan is due;
                                // PayPremiumFlag does not affect inclusion, only what the card
                                // offers.
                                if (data.PayPremium == "Y" || data.PayLoan == "Y")
                                {
                                    dataObjectInsurances.Add(data);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Sends the server's textError to the catch block, which shows it as an alert.
                    throw new Exception(cusPolicy.textError);
                }

                // Cleared before rebuilding so that repeated appearances do not pile up duplicate
                // cards.
                if (MainStack.Children != null)
                {
                    MainStack.Children.Clear();
                }

                // The registration banner comes first in both branches; policy cards follow in the
                // order the server returned them.
                if (dataObjectInsurances != null && dataObjectInsurances.Any())
                {
                    MainStack.Children.Add(CreateDesignGridRadiusRecurring());

                    foreach (var item in dataObjectInsurances)
                    {
                        MainStack.Children.Add(CreateDesignGridRadiusN(item));
                    }
                }
                else
                {
                    MainStack.Children.Add(CreateDesignGridRadiusRecurring());
                    // Shown only when no policy passed the filter above.
                    MainStack.Children.Add(CreateDesignGridRadiusNotHave());
                }
            }
            catch (Exception ex)
            {
                // Covers request, parse and server-status failures alike, showing the exception's
                // message.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        #endregion

        #region Page Event

        /// <summary>
        /// async void override. Order: analytics, base call, opening animation, connectivity check,
        /// login check, then RefreshData. Since loading happens here, the list is rebuilt every
        /// time the page reappears, for example after returning from a payment page.
        /// </summary>
        protected override async void OnAppearing()
        {
            #region Analytics

            eventTracker.SetScreenName("payment");

            #endregion

            base.OnAppearing();

            // Start Function Tab Animations
            await AnimationFunction.AnimationOpen(
                Navigation.NavigationStack[Navigation.NavigationStack.Count - 1],
                this);

            // Check Internet
            bool internetStatus = publicClassApi.CheckConnect();
            // When offline, only the internet popup is shown and no data is requested.
            if (!internetStatus)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                // Check Login
                var function = new FunctionLogin();

                // RefreshData runs only when ShowNavigationLogin returns true; it is not awaited,
                // so OnAppearing finishes while data is still loading.
                if (function.ShowNavigationLogin(Navigation))
                    RefreshData();
            }
        }

        /// <summary>
        /// Runs the closing animation for the top page of the stack.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // The count check keeps the indexer from running on an empty stack.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(
                    Navigation.NavigationStack[Navigation.NavigationStack.Count - 1],
                    this);
        }

        #endregion


        #region Function

        /// <summary>
        /// Builds the single-cell white card with one centered message, used when no policy has
        /// anything to pay.
        /// </summary>
        private Controls.GridRadius CreateDesignGridRadiusNotHave()
        {
            var StackHeader = new Controls.GridRadius
            {
                BorderColor = Color.White,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
            };

            var gridData = new Grid()
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            gridData.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            gridData.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            var lableTitle1 = new Label()
            {
                Text = "ไม่พบรายการที่ต้องชำระ",
                Style = (Style) Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            gridData.Children.Add(lableTitle1, 0, 0);

            StackHeader.Children.Add(gridData);

            return StackHeader;
        }
        
        /// <summary>
        /// Builds the banner: three centered lines of text and a blue button that opens
        /// WebViewLanding with the recurring-payment URL, the user id, an encrypted "0" and "RE",
        /// then logs an analytics event.
        /// </summary>
        private Controls.GridRadius CreateDesignGridRadiusRecurring()
        {
            var StackHeader = new Controls.GridRadius
            {
                BorderColor = Color.White,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
            };

            var gridData = new Grid()
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            gridData.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            gridData.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            var stackDetailsLabel = new StackLayout()
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White
            };

            var messageLabel = new Label()
            {
                Text = "เพื่อความสะดวกในการชำระเบี้งวดถัดไป",
                Style = (Style) Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            stackDetailsLabel.Children.Add(messageLabel);

            var messageLabel2 = new Label()
            {
                Text = "ท่านสามารถลงทะเบียนชำระเบี้ยประกัน",
                Style = (Style) Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            stackDetailsLabel.Children.Add(messageLabel2);

            var messageLabel1 = new Label()
            {
                Text = "ผ่านบัตรเครดิตได้",
                Style = (Style) Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            stackDetailsLabel.Children.Add(messageLabel1);

            var StackSelect = new Controls.GridRadius()
            {
                BorderColor = Color.FromHex("#4fc3f7"),
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
                Margin = new Thickness(0)
            };

            var SelectLabel = new Label()
            {
                Text = "ชำระผ่านบัตรเครดิต (งวดถัดไป)",
                Style = (Style) Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0)
            };

            StackSelect.Children.Add(new StackLayout
            {
                BackgroundColor = Color.FromHex("#4fc3f7"),
                Padding = new Thickness(0, 4),
                Children = {SelectLabel}
            });

            StackSelect.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Debounce through the shared FlagClick: a tap arriving while another handler
                    // is still awaiting is ignored.
                    if (FlagClick)
                    {
                        FlagClick = false;

                        await Navigation.PushAsync(new WebViewLanding(publicClassApi.UrlRecurring,
                            UserId.MyProperty, publicClassApi.EncryptQueryString("0"),"RE"), false);
                        
                        #region Google Analytics

                        // Sent only after the awaited push has finished.
                        eventTracker.SendEvent(
                            nameof(Page_Event_Log.payment),
                            Utility.SetFirebaseAnalyticParam("click-pay_with_credit_card",
                                "payment"));

                        #endregion

                        // Re-enables taps for all handlers once the push and the event are done.
                        FlagClick = true;
                    }
                })
            });

            stackDetailsLabel.Children.Add(StackSelect);

            gridData.Children.Add(stackDetailsLabel, 0, 0);

            StackHeader.Children.Add(gridData);

            return StackHeader;
        }

        /// <summary>
        /// Builds one policy card: a blue header row with the policy number and an arrow, then a
        /// white detail stack holding detail lines, optional status lines, the button row, the
        /// notice link and the call-centre section, with a tap on the whole card routed to
        /// FrameSelect_Clicked.
        /// </summary>
        private Controls.GridRadius CreateDesignGridRadiusN(InsuranceModel Data)
        {
            var StackHeader = new Controls.GridRadius
            {
                BorderColor = Color.Transparent,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
            };

            var gridData = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            gridData.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            gridData.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            gridData.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            gridData.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            gridData.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#4fc3f7"),
            }, 0, 0);
            // Children[0] is the BoxView just added; spanning both columns lets the blue
            // background sit behind the number in column 0 and the arrow in column 1.
            Grid.SetColumnSpan(gridData.Children[0], 2);

            gridData.Children.Add(new Label()
            {
                Text = "กรมธรรม์เลขที่ " + Data.InsuranceNumber,
                Style = (Style) Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            }, 0, 0);

            gridData.Children.Add(new Image()
            {
                Source = ImageSource.FromFile("ArrowWhite.png"),
                HeightRequest = 15,
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }, 1, 0);

            var stackDetailsLabel = new StackLayout()
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                Children =
                {
                    new Label()
                    {
                        Text = Data.InsuranceName,
                        Style = (Style) Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.FromHex("#0057a8"),
                        Margin = new Thickness(5, 0)
                    },
                    new Label()
                    {
                        Text = "เบี้ยประกันต่องวด : " + Data.InsuranceText1,
                        Style = (Style) Application.Current.Resources["labelStyle"],
                        TextColor = Color.Black,
                        Margin = new Thickness(5, 0)
                    },
                    new Label()
                    {
                        Text = "ราย : " + Data.InsuranceText2,
                        Style = (Style) Application.Current.Resources["labelStyle"],
                        TextColor = Color.Black,
                        Margin = new Thickness(5, 0)
                    },
                    new Label()
                    {
                        Text = "ปีที่ / งวดที่ : " + Data.InsuranceText3,
                        Style = (Style) Application.Current.Resources["labelStyle"],
                        TextColor = Color.Black,
                        Margin = new Thickness(5, 0)
                    },
                    new Label()
                    {
                        Text = "สถานะ : " + Data.InsuranceText4,
                        Style = (Style) Application.Current.Resources["labelStyle"],
                        TextColor = Color.Black,
                        Margin = new Thickness(5, 0)
                    },
                    new Label()
                    {
                        Text = "วันที่ถึงกำหนดชำระเบี้ย : " + Data.InsuranceText5,
                        Style = (Style) Application.Current.Resources["labelStyle"],
                        TextColor = Color.Black,
                        Margin = new Thickness(5, 0)
                    }
                }
            };

            // Only when a credit premium result with a processStatus was found while loading.
            if (Data.Premium_ResultCreditCard)
            {
                stackDetailsLabel.Children.Add(new Label()
                {
                    Text = "สถานะการชำระเงิน : " + Data.Premium_ResultCreditCardMessgae,
                    Style = (Style) Application.Current.Resources["labelStyle"],
                    TextColor = Color.Black,
                    Margin = new Thickness(5, 0)
                });
            }

            // Only when a credit loan result was found; the message already holds the remaining
            // amount.
            if (Data.Loan_ResultCreditCard)
            {
                stackDetailsLabel.Children.Add(new Label()
                {
                    Text = "สถานะการชำระเงินกู้ : " + Data.Loan_ResultCreditCardMessgae,
                    Style = (Style) Application.Current.Resources["labelStyle"],
                    TextColor = Color.Black,
                    Margin = new Thickness(5, 0)
                });
            }

            // The button row exists when a loan is due, or a premium is due, allowed and not
            // blocked by the credit-card result; the premium half of this test is repeated for the
            // premium button and the notice link. Example: PayPremium "Y", PayPremiumFlag "N",
            // PayLoan "N" give no row, only the call-centre section.
            if (Data.PayLoan == "Y" || (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y" && Data.FlagPayPremium_ResultCreditCard))
            {
                // Three equal columns with wider spacing on tablets; the premium button uses
                // column 0 and the loan button column 1 or 2.
                var gridPayment = new Grid
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    ColumnSpacing = Device.Idiom == TargetIdiom.Tablet ? 20 : 5,
                    RowSpacing = 0,
                };
                gridPayment.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                gridPayment.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                gridPayment.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });

                gridPayment.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });

                #region Payment Premium

                if (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y" &&
                    Data.FlagPayPremium_ResultCreditCard)
                {
                    var StackSelectPremium = new Controls.GridRadius()
                    {
                        BorderColor = Color.FromHex("#4fc3f7"),
                        BorderWidth = 2,
                        BackgroundColor = Color.Transparent,
                        RoundedCornerRadius = 8,
                        Margin = new Thickness(0)
                    };

                    var SelectLabelPremium = new Label()
                    {
                        Text = "ชำระเบี้ย",
                        Style = (Style) Application.Current.Resources["labelStyle"],
                        TextColor = Color.White,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Margin = new Thickness(0)
                    };

                    StackSelectPremium.Children.Add(new StackLayout()
                    {
                        BackgroundColor = Color.FromHex("#4fc3f7"),
                        Padding = new Thickness(0, 4),
                        Children = {SelectLabelPremium}
                    });

                    StackSelectPremium.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;

                                // int.Parse turns the stored policy id back into the number
                                // InsurancePayment takes.
                                await Navigation.PushAsync(new InsurancePayment(int.Parse(Data.policY_ID)), false);

                                FlagClick = true;
                            }
                        })
                    });

                    gridPayment.Children.Add(new Grid()
                    {
                        ColumnDefinitions = {
                            new ColumnDefinition()
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            }
                        },
                        Children = {
                            StackSelectPremium
                        }
                    }, 0, 0);
                }

                #endregion

                #region Payment Loan

                // The loan button depends only on PayLoan, so it can appear without the premium
                // button.
                if (Data.PayLoan == "Y")
                {
                    var StackSelectLoan = new Controls.GridRadius()
                    {
                        BorderColor = Color.FromHex("#c9eefb"),
                        BorderWidth = 2,
                        BackgroundColor = Color.Transparent,
                        RoundedCornerRadius = 8,
                        Margin = new Thickness(0)
                    };

                    var SelectLabelLoan = new Label()
                    {
                        Text = "ชำระเงินกู้",
                        Style = (Style) Application.Current.Resources["labelStyle"],
                        TextColor = Color.FromRgb(0, 77, 157),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Margin = new Thickness(0)
                    };

                    StackSelectLoan.Children.Add(new StackLayout()
                    {
                        BackgroundColor = Color.FromHex("#c9eefb"),
                        Padding = new Thickness(0, 4),
                        Children = {SelectLabelLoan
                    }
                    });

                    StackSelectLoan.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;

                                await Navigation.PushAsync(
                                    new InsurancePaydayloan(int.Parse(Data.policY_ID), Data.InsuranceName), false);

                                FlagClick = true;
                            }
                        })
                    });


                    // Column 1 on tablets and column 2 on phones, so on phones the middle column
                    // stays empty and the two buttons sit at opposite ends; both branches of
                    // HorizontalOptions give FillAndExpand.
                    gridPayment.Children.Add(new Grid()
                    {
                        ColumnDefinitions = {
                            new ColumnDefinition()
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            }
                        },
                        Children = {
                            StackSelectLoan
                        }
                        ,
                        HorizontalOptions = Device.Idiom == TargetIdiom.Tablet
                            ? LayoutOptions.FillAndExpand
                            : LayoutOptions.FillAndExpand
                    }, (Device.Idiom == TargetIdiom.Tablet ? 1 : 2), 0);
                }

                #endregion

                // Added after all detail and status lines so the buttons sit under them.
                stackDetailsLabel.Children.Add(gridPayment);

                #region Download PDF

                // The notice link uses the same condition as the premium button, so it only
                // appears when premium payment is offered.
                if (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y" && Data.FlagPayPremium_ResultCreditCard)
                {
                    var gridPremiumNotice = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        Padding = new Thickness(0, 0, 0, 10),
                        ColumnDefinitions = {
                            new ColumnDefinition()
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            },
                            new ColumnDefinition()
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            }
                        },
                        RowDefinitions = {
                            new RowDefinition()
                            {
                                Height = new GridLength(1, GridUnitType.Star)
                            }
                        }
                    };

                    gridPremiumNotice.Children.Add(new Image()
                    {
                        Source = ImageSource.FromFile("downloadBlue.png"),
                        HeightRequest = 15,
                        Margin = new Thickness(0, 2, 3, 0)
                    }, 0, 0);

                    gridPremiumNotice.Children.Add(new StackLayout()
                    {
                        Children =
                        {
                        new Label()
                        {
                            Text = "ดาวน์โหลดใบแจ้งเตือนชำระเบี้ย",
                            Style = (Style) Application.Current.Resources["labelStyle"],
                            TextColor = Color.FromHex("#0057a8"),
                            Margin = new Thickness(0,0,0,0)
                        },
                        new BoxView()
                        {
                            BackgroundColor = Color.FromHex("#0057a8"),
                            HeightRequest = 1,
                            Margin = new Thickness(0,-8,0, 0)
                        },
                    }
                    }, 1, 0);

                    var TapGestureRecognizerPremium = new TapGestureRecognizer();
                    // The lambda captures this card's Data, so each link requests the notice for
                    // its own policy and token.
                    TapGestureRecognizerPremium.Tapped += (s, e) => GridLable_Clicked(int.Parse(Data.policY_ID),
                        Data.InsuranceNumber, Data.PREMIUM_NOTIC_TOKEN);
                    gridPremiumNotice.GestureRecognizers.Add(TapGestureRecognizerPremium);

                    stackDetailsLabel.Children.Add(gridPremiumNotice);
                }

                #endregion
            }

            // Checked apart from the button row: a flag of "N" adds a grey message across both
            // columns and a tappable number beneath, which can sit next to a loan button.
            if (Data.PayPremiumFlag == "N")
            {
                var gridNoPayPremium = new Grid
                {
                    ColumnSpacing = 5,
                    RowSpacing = 0,
                    ColumnDefinitions = {
                        new ColumnDefinition()
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        },
                        new ColumnDefinition()
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        }
                    },
                    RowDefinitions = {
                        new RowDefinition()
                        {
                            Height = new GridLength(1, GridUnitType.Star)
                        },
                        new RowDefinition()
                        {
                            Height = new GridLength(1, GridUnitType.Star)
                        }
                    },
                    Padding = new Thickness(5, 0),
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                var messageLabel = new Label()
                {
                    Text = "หากต้องการชำระเบี้ยประกันภัย สอบถามข้อมูล CALL CENTER",
                    Style = (Style) Application.Current.Resources["labelStyle"],
                    TextColor = Color.Gray,
                    Margin = new Thickness(0)
                };

                gridNoPayPremium.Children.Add(messageLabel, 0, 0);
                Grid.SetColumnSpan(messageLabel, 2);

                gridNoPayPremium.Children.Add(new Label()
                {
                    Text = "โทร." + " ",
                    Style = (Style) Application.Current.Resources["labelStyle"],
                    TextColor = Color.Gray,
                    Margin = new Thickness(0)
                }, 0, 1);

                var CallGridLabel = new Label()
                {
                    Text = "02-123-4567",
                    Style = (Style) Application.Current.Resources["labelStyle"],
                    TextColor = Color.FromHex("#0057a8"),
                    Margin = new Thickness(0)
                };

                gridNoPayPremium.Children.Add(CallGridLabel, 1, 1);

                var tapGesture = new TapGestureRecognizer();
                // The handler dials a fixed number of its own rather than reading this label's
                // text.
                tapGesture.Tapped += BtnCallPhone_Clicked;
                CallGridLabel.GestureRecognizers.Add(tapGesture);

                stackDetailsLabel.Children.Add(gridNoPayPremium);
            }

            // The detail stack goes in row 1 under the header and spans both header columns.
            gridData.Children.Add(stackDetailsLabel, 0, 1);
            Grid.SetColumnSpan(stackDetailsLabel, 2);

            StackHeader.Children.Add(gridData);

            #region Tap

            // Tapping anywhere on the card runs the same decision as its main action, using this
            // card's flags.
            var tapSelect = new TapGestureRecognizer();
            tapSelect.Tapped += (s, e) => FrameSelect_Clicked(int.Parse(Data.policY_ID), Data.PayPremiumFlag,
                Data.PayPremium, Data.PayLoan, Data.FlagPayPremium_ResultCreditCard, Data.InsuranceName);
            StackHeader.GestureRecognizers.Add(tapSelect);

            #endregion

            return StackHeader;
        }

        /// <summary>
        /// Calls the call-centre number through the IDialer service; on Android the phone
        /// permission is checked first, and when no dialer is registered the null-conditional call
        /// does nothing.
        /// </summary>
        private async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            string tel = PhonewordTranslator.ToNumber("021234567");
            // An empty or whitespace result from ToNumber means no call is attempted.
            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    permisStatus = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                }

                if (permisStatus)
                {
                    var dialer = DependencyService.Get<IDialer>();
                    dialer?.makeCall(tel);
                }
            }
        }

        /// <summary>
        /// Premium checks come before the loan check, so a card with both due opens the premium
        /// page. Premium due with flag "Y" opens InsurancePayment unless blocked by the credit-card
        /// result; flag "N" shows the call-centre alert, or the blocked alert; otherwise a due loan
        /// opens InsurancePaydayloan; with nothing due the tap does nothing.
        /// </summary>
        private async void FrameSelect_Clicked(int id, string PayPremiumFlag, string PayPremium, string PayLoan, bool FlagPayPremium_ResultCreditCard,string Planname)
        {
            // Shares FlagClick with the buttons, so a tap on the card during another navigation is
            // dropped.
            if (FlagClick)
            {
                FlagClick = false;
                
                if (PayPremium == "Y" && PayPremiumFlag == "Y")
                {
                    if (FlagPayPremium_ResultCreditCard)
                    {
                        await Navigation.PushAsync(new InsurancePayment(id), false);
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "ท่านไม่สามารถชำระเบี้ยได้ เนื่องจากอยู่ในขั้นตอนการหักบัตรเครดิต", "ตกลง");
                    }
                }
                else if (PayPremium == "Y" && PayPremiumFlag == "N")
                {
                    if (FlagPayPremium_ResultCreditCard)
                    {
                        await DisplayAlert("แจ้งเตือน", "หากต้องการชำระเบี้ยประกันภัย\nสอบถามข้อมูล CALL CENTER\nโทร. 02-123-4567", "ตกลง");
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "ท่านไม่สามารถชำระเบี้ยได้ เนื่องจากอยู่ในขั้นตอนการหักบัตรเครดิต", "ตกลง");
                    }
                }
                else if (PayLoan == "Y")
                {
                    await Navigation.PushAsync(new InsurancePaydayloan(id, Planname), false);
                }
                // Re-enabled after whichever branch ran, including the alerts.
                FlagClick = true;
            }
        }

        /// <summary>
        /// Requests the premium-notice URL for one policy and, on success, opens WebShowPDF with
        /// that URL rebuilt around the card's stored token; errors are shown as alerts and
        /// FlagClick is cleared for the whole call.
        /// </summary>
        private async void GridLable_Clicked(int id, string InsuranceNumber,string PREMIUM_NOTIC_TOKEN)
        {
            if (FlagClick)
            {
                FlagClick = false;

                try
                {
                    await PopupExtension.ShowLoading();

                    // The policy id is encrypted with EncryptQueryString before sending; the user
                    // id is sent as it is.
                    var paramPolicyId = new
                    {
                        policyID = publicClassApi.EncryptQueryString(id.ToString()),
                        userID = UserId.MyProperty
                    };
                    string
                        jsonBenefit = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,
                            "lornevia/GetPremiumNoticeURL/", paramPolicyId);

                    // Invalid JSON throws here and is reported by the catch block.
                    JObject jsonBenefitJs = JObject.Parse(jsonBenefit);

                    if (jsonBenefitJs != null)
                    {

                        // Compares text: a JSON boolean true prints as "True", so both a boolean
                        // and the string "True" pass.
                        if (jsonBenefitJs["status"].ToString() == "True")
                        {

                            // output is re-parsed from its text, which works whether the service
                            // returns an object or a JSON string holding one.
                            JToken resourceSer = JToken.Parse(jsonBenefitJs["output"].ToString());
                            if (resourceSer != null)
                            {
                                // A missing ProcessResult or Successed key makes the indexer
                                // return null and the ToString call throw, which ends in the catch
                                // alert.
                                if (resourceSer["ProcessResult"]["Successed"].ToString() == "True")
                                {
                                    //Download File
                                    string Url = resourceSer["URL"].ToString();
                                    // Keeps the returned URL up to and including its first "=" and
                                    // appends this card's token. Example: "a?t=xyz" becomes "a?t="
                                    // plus the token; with no "=", IndexOf gives -1, Substring(0,
                                    // 0) is empty and the token alone is used.
                                    int indexurl = Url.IndexOf("=");
                                    string _url = Url.Substring(0, indexurl + 1);
                                    await Navigation.PushAsync(new WebShowPDF(_url + PREMIUM_NOTIC_TOKEN, ""));
                                }
                                else
                                {

                                    // Shows the service's ErrorMessage, then pops the top popup
                                    // off the stack.
                                    await DisplayAlert("แจ้งเตือน", resourceSer["ProcessResult"]["ErrorMessage"].ToString(),
                                        "OK");
                                    await Navigation.PopPopupAsync();
                                    FlagClick = true;
                                }
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน",
                                    "เกิดข้อผิดพลาดในการดาวน์โหลดใบแจ้งเตือนชำระเบี้ย  " + InsuranceNumber, "OK");
                                FlagClick = true;
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน",
                                "เกิดข้อผิดพลาดในการดาวน์โหลดใบแจ้งเตือนชำระเบี้ย " + InsuranceNumber, "OK");
                            FlagClick = true;
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including network and parse errors, is shown by its message.
                    await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                }
                finally
                {
                    // Hides the loading popup on every path out of the try block.
                    await PopupExtension.HideLoading();
                }

                // Final reset, so taps are re-enabled even on the success and exception paths.
                FlagClick = true;
            }
        }

        /// <summary>
        /// Static, so one flag is shared by every PayMent instance and by the banner, button, card
        /// and notice taps; it starts true so the first tap goes through.
        /// </summary>
        private static Boolean FlagClick = true;

        #endregion
    }
}
