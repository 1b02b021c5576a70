/*
 * Builds a page that lists the signed-in customer's insurance policies as tappable cards, each
 * showing the policy's figures and up to two action buttons. Each time the page appears, the list
 * is cleared and, if a connection is available, RefreshData_TestALL loads the policy list. For
 * every policy it then awaits two verification requests, one for E-Loan and one for E-Withdraw,
 * and records a "Y"/"N" flag and a verification id for each. CreateDesignGridRadius turns each
 * model into a card whose buttons open a web view and whose body opens a detail page. All of these
 * taps share the static FlagClick gate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsuranceEloanEwithdraw : ContentPage
    {
        /// <summary>
        /// Holds one model per policy, in the order the server returns them. It is replaced with a
        /// new list on every refresh, and the cards are built from it only after the whole loop has
        /// finished.
        /// </summary>
        List<InsuranceModel_EloanEwithdraw> DataInsuranceTest;
        /// <summary>
        /// Tap gate shared by every instance of this page because it is static. A handler sets it
        /// false while it awaits a navigation or an alert and sets it back to true afterwards, so
        /// any other tap in that window is ignored.
        /// </summary>
        private static bool FlagClick = true;
        /// <summary>
        /// Result of the last phone-permission check. It starts true and only the Android path
        /// updates it, so on other platforms the call is always attempted.
        /// </summary>
        bool permisStatus = true;
        public InsuranceEloanEwithdraw()
        {
            InitializeComponent();

            // Keeps iOS content inside the safe area so the cards stay clear of the notch and the
            // home indicator.
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // The menu model is replaced by whatever the helper returns for this page, its
            // navigation stack and the page key, so it must run after InitializeComponent has
            // created the page's elements.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "InsuranceEloanEwithdraw", this, true, false, false);
        }


        protected async override void OnAppearing()
        {
            // Runs each time the page becomes visible, including after returning from a detail or
            // web view page, so the cards are always rebuilt from fresh server data.
            base.OnAppearing();
            if (MainStack.Children != null)
            {
                // Clearing happens before the connection check, so when offline the popup is shown
                // over an empty list instead of stale cards.
                MainStack.Children.Clear();
            }
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                FunctionLogin function = new FunctionLogin();
                // Not awaited, so OnAppearing returns while the load continues in the background.
                // RefreshData_TestALL catches and reports its own errors.
                RefreshData_TestALL();
            }
        }

        /// <summary>
        /// Loads policies and their E-Loan/E-Withdraw eligibility and renders them. Any exception
        /// (bad JSON, missing key, failed request) skips rendering and shows its message in an
        /// alert.
        /// </summary>
        private async void RefreshData_TestALL()
        {
            try
            {
                // The loading popup is shown before the first request, and the finally block hides
                // it on success and on failure alike.
                await PopupExtension.ShowLoading();

                // A fresh list is created so that results from a previous appearance are never
                // appended to.
                DataInsuranceTest = new List<InsuranceModel_EloanEwithdraw>();

                var paramNameId = new { NameId = UserId.MyProperty };

                // Requests are awaited one after another. With 3 policies this method makes 2 +
                // 3×2 = 8 calls in sequence, so the loading time grows with the policy count.
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetCustomerPolicy/", paramNameId);

                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // JValue.ToString yields "True" for both a JSON boolean true and the string
                    // "True", so either form passes. A missing status key throws and ends in the
                    // alert.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // Re-parsing output through ToString accepts it whether the server sends a
                        // nested object or a JSON-encoded string.
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());

                        if (resourceSer != null)
                        {
                            var paramNameId2 = new { NameId = UserId.MyProperty };

                            var jsonDocsPaymentList = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetPaymentListAll/", paramNameId2);

                            JObject jsonDocPaymentList = JObject.Parse(jsonDocsPaymentList);

                            // If CUSTOMER_POLICY_DATA is absent this is null and the Count call
                            // below throws, which ends in the alert. An empty array yields no
                            // cards.
                            JToken resourceSerAll = resourceSer["CUSTOMER_POLICY_DATA"];

                            // For each policy, the E-Loan and E-Withdraw checks run first, then
                            // the display fields are copied.
                            for (int i = 0; i < resourceSerAll.Count(); i++)
                            {
                                var data = new InsuranceModel_EloanEwithdraw();

                                // Call api Eloan
                                var paramNameId3 = new { policyID = Convert.ToInt64(resourceSerAll[i]["POLICY_ID"].ToString()) };
                                // POLICY_ID is sent as a 64-bit number, so a non-numeric id throws
                                // here and aborts the whole load.
                                var jsonDocs_Eloans = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiEloan, "verification", paramNameId3);

                                JObject jsonDocs_Eloan = JObject.Parse(jsonDocs_Eloans);
                                if (jsonDocs_Eloan != null)
                                {
                                    JObject resourceSer_Eloan = JObject.Parse(jsonDocs_Eloan["output"].ToString());
                                    JToken response_Eloan = resourceSer_Eloan["isSuccess"];
                                    // When isSuccess is not "True" the flag stays at the model's
                                    // default. For example, an unset Flag_Eloan with
                                    // Flag_Ewithdraw "Y" matches none of the button branches, and
                                    // the card shows no buttons.
                                    if (response_Eloan.ToString() == "True")
                                    {
                                        // Normalises isvalid to "Y" (true) or "N" (anything else),
                                        // the two values the card builder tests for.
                                        data.Flag_Eloan = resourceSer_Eloan["data"]["isvalid"].ToString() == "True" ? "Y" : "N";

                                        // The verification id is stored only for an eligible
                                        // policy. The button handlers later refuse to navigate
                                        // when it is empty.
                                        if (data.Flag_Eloan == "Y" && resourceSer_Eloan["data"]["verificationId"].ToString() != null)
                                        {
                                            data.Eloan_verificationId = resourceSer_Eloan["data"]["verificationId"].ToString();
                                        }
                                    }
                                }

                                // Call api Ewithdraw
                                var paramNameId4 = new { policyID = Convert.ToInt64(resourceSerAll[i]["POLICY_ID"].ToString()) };
                                // Same request and flag logic as E-Loan, against the E-Withdraw
                                // service, filling Flag_Ewithdraw and Ewithdraw_verificationId.
                                var jsonDocs_Ewithdraws = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiEWithdraw, "verification", paramNameId4);

                                JObject jsonDocs_Ewithdraw = JObject.Parse(jsonDocs_Ewithdraws);
                                if (jsonDocs_Ewithdraw != null)
                                {
                                    JObject resourceSer_Ewithdraw = JObject.Parse(jsonDocs_Ewithdraw["output"].ToString());
                                    JToken response_Ewithdraw = resourceSer_Ewithdraw["isSuccess"];
                                    if (response_Ewithdraw.ToString() == "True")
                                    {
                                        data.Flag_Ewithdraw = resourceSer_Ewithdraw["data"]["isvalid"].ToString() == "True" ? "Y" : "N";

                                        if (data.Flag_Ewithdraw == "Y" && resourceSer_Ewithdraw["data"]["verificationId"].ToString() != null)
                                        {
                                            data.Ewithdraw_verificationId = resourceSer_Ewithdraw["data"]["verificationId"].ToString();
                                        }
                                    }
                                }

                                // Kept as a string. The card tap later parses it with int.Parse to
                                // open the detail page.
                                data.policY_ID = resourceSerAll[i]["POLICY_ID"].ToString();
                                // Empty text fields are shown as "-". For example, POLICY "" gives
                                // a header reading the policy label followed by "-".
                                data.InsuranceNumber = resourceSerAll[i]["POLICY"].ToString() != "" ? resourceSerAll[i]["POLICY"].ToString() : "-";
                                data.InsuranceName = resourceSerAll[i]["TITLE"].ToString() != "" ? resourceSerAll[i]["TITLE"].ToString() : "-";
                                // Sum and premium go through the money formatter only when
                                // present. An empty value shows "-" without calling it.
                                data.InsuranceText1 = resourceSerAll[i]["SUMM"].ToString() != "" ? PublicClassConvert.StringToMoney(resourceSerAll[i]["SUMM"].ToString()) : "-";
                                data.InsuranceText2 = resourceSerAll[i]["PREMIUM"].ToString() != "" ? PublicClassConvert.StringToMoney(resourceSerAll[i]["PREMIUM"].ToString()) : "-";
                                data.InsuranceText3 = resourceSerAll[i]["NXTDUE_DT_STR"].ToString() != "" ? resourceSerAll[i]["NXTDUE_DT_STR"].ToString() : "-";
                                // An empty PAY_PREMIUM_FLG defaults to "Y", unlike the text
                                // fields, which default to "-".
                                data.PayPremiumFlag = resourceSerAll[i]["PAY_PREMIUM_FLG"].ToString() != "" ? resourceSerAll[i]["PAY_PREMIUM_FLG"].ToString() : "Y";
                                // Both payment selections start as "N" on every load.
                                data.PayLoan = "N";
                                data.PayPremium = "N";

                                DataInsuranceTest.Add(data);

                            }
                        }
                    }

                    // Rendering runs whenever the policy response parsed, even when its status was
                    // not "True", in which case the list is empty and the page is simply cleared.
                    if (MainStack.Children != null) MainStack.Children.Clear();
                    foreach (InsuranceModel_EloanEwithdraw Data in DataInsuranceTest)
                    {
                        MainStack.Children.Add(CreateDesignGridRadius(Data));
                    }

                }

            }
            catch (Exception ex)
            {
                // Only the exception message is shown. Cards are built after the loop, so a
                // failure partway through leaves no cards at all.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds one card: a blue header row (policy number and arrow), a white body with name,
        /// sum, premium and next due date, and a button row chosen by the two flags. A tap anywhere
        /// on the card opens the policy detail page.
        /// </summary>
        private GridRadius CreateDesignGridRadius(InsuranceModel_EloanEwithdraw Data)
        {
            // Outer rounded container. Tablets get a 20-unit margin on every side, while phones
            // get none.
            GridRadius GridMain = new GridRadius()
            {
                BorderColor = Color.Transparent,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(20, 20, 20, 20) : new Thickness(0, 0, 0, 0),

            };


            // Two columns (the text stretches, the arrow takes its natural width) and two auto
            // rows: row 0 is the header, row 1 the body.
            Grid GridContent = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        },
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                        }
            };

            // Plain coloured band placed behind the header label and the arrow.
            var Head = new BoxView
            {
                BackgroundColor = Color.FromHex("#4fc3f7"),
            };
            GridContent.Children.Add(Head, 0, 0);
            // Spanning both columns lets the band fill the whole header row, under the arrow as
            // well as the text.
            Grid.SetColumnSpan(Head, 2);

            var labelHeader = new Label
            {
                Text = "กรมธรรม์เลขที่ " + Data.InsuranceNumber,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10,5,10,5) : new Thickness(10,0,10,0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };
            // Pins the header label's height once it has been measured (see
            // LabelTitle_SizeChanged).
            labelHeader.SizeChanged += LabelTitle_SizeChanged;
            GridContent.Children.Add(labelHeader, 0, 0);

            // The arrow sits in the auto column 1 of the header row, beside the label.
            GridContent.Children.Add(new Image
            {
                Source = ImageSource.FromFile("ArrowWhite.png"),
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 15,
                VerticalOptions = LayoutOptions.Center
            }, 1, 0);

            // Body placed in row 1. Labels are added top to bottom, and the button row goes last.
            StackLayout stackLayout = new StackLayout { Padding = 10, BackgroundColor = Color.White};

            stackLayout.Children.Add(
                    new Label{
                        Text = Data.InsuranceName,
                        Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.FromHex("#0057a8"),
                        Margin = new Thickness(5, 0),
                    }
        );
            stackLayout.Children.Add(
               new Label
               {
                   Text = "ทุนประกัน : " + Data.InsuranceText1 + " บาท",
                   Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                   TextColor = Color.Black,
                   Margin = new Thickness(5, 0),
               }
            );
            stackLayout.Children.Add(
                new Label
                {
                    Text = "เบี้ยประกันต่องวด : " + Data.InsuranceText2 + " บาท",
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                    TextColor = Color.Black,
                    Margin = new Thickness(5, 0),
                }
             );
            stackLayout.Children.Add(
               new Label
               {
                   Text = "ชำระเบี้ยงวดถัดไป : " + Data.InsuranceText3,
                   Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                   TextColor = Color.Black,
                   Margin = new Thickness(5, 0),
               }
            );


            // Two equal star columns. E-Loan always goes in column 0 and E-Withdraw in column 1,
            // so a lone button takes half the width. Tablets get wider spacing, 20 instead of 5.
            Grid GridContentBtn = new Grid
            {
                ColumnSpacing = Device.Idiom == TargetIdiom.Tablet ? 20 : 5,
                RowSpacing = 0,
                Padding = new Thickness(0,10,0,10),
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        },
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                        }
            };

            // Exactly one branch matches only for the flag pairs Y/Y, Y/N and N/Y. For N/N, or any
            // unset flag, no buttons are added and the row stays empty.
            if (Data.Flag_Eloan == "Y" && Data.Flag_Ewithdraw == "Y")
            {
                // When both buttons are shown, E-Loan uses the solid blue style and E-Withdraw the
                // lighter one.
                GridRadius GridMain_Eloan = new GridRadius()
                {
                    BorderColor = Color.FromHex("#4fc3f7"),
                    BorderWidth = 2,
                    BackgroundColor = Color.Transparent,
                    RoundedCornerRadius = 8,
                    Margin = new Thickness(0, 0, 0, 0),

                };

                var labelBtnLeft = new Label
                {
                    Text = "กู้กรมธรรม์",
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                };

                GridMain_Eloan.Children.Add(new StackLayout
                {
                    BackgroundColor = Color.FromHex("#4fc3f7"),
                    Padding = new Thickness(0, 4),
                    Children = { labelBtnLeft }
                });

                // The tap gate is checked and cleared before anything is awaited, so repeated taps
                // during navigation or the alert do nothing.
                GridMain_Eloan.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;

                            // Both conditions are checked again at tap time. An eligible policy
                            // with an empty verification id shows the fixed alert instead of
                            // navigating.
                            if (Data.Flag_Eloan == "Y" && !string.IsNullOrEmpty(Data.Eloan_verificationId))
                            {
                                // The web address is the service base plus the eloan path,
                                // carrying the verification id, page type B, the signed-in user id
                                // and the web-view marker.
                                string Url = publicClassApi.UrlEloanEWithdraw + "/home/eloan?verificationID=" + Data.Eloan_verificationId + "&type_page=B&nameId=" + UserId.MyProperty + "&OpenByWebView=M"; // ลิ้งใหม่ cordova
                                string string_Head = "กู้กรมธรรม์ (E-Loan)";

                                await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-555-0100", "ตกลง");
                            }

                            // Reset only after the push or the alert has completed, which
                            // re-enables every tap on this page.
                            FlagClick = true;
                        }
                    })
                });

                // Light border and background with blue text mark E-Withdraw as the secondary
                // action when it appears next to E-Loan.
                GridRadius GridMain_Ewithdraw = new GridRadius()
                {
                    BorderColor = Color.FromHex("#c9eefb"),
                    BorderWidth = 2,
                    BackgroundColor = Color.Transparent,
                    RoundedCornerRadius = 8,
                    Margin = new Thickness(0, 0, 0, 0),

                };

                var labelBtnRight = new Label
                {
                    Text = "ถอนเงินฝาก",
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                    TextColor = Color.FromHex("#0057a8"),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                };

                GridMain_Ewithdraw.Children.Add(new StackLayout
                {
                    BackgroundColor = Color.FromHex("#c9eefb"),
                    Padding = new Thickness(0, 4),
                    Children = { labelBtnRight }
                });

                GridMain_Ewithdraw.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;

                            if (Data.Flag_Ewithdraw == "Y" && !string.IsNullOrEmpty(Data.Ewithdraw_verificationId))
                            {
                                // Same address pattern as E-Loan but on the ewithdraw path, with
                                // no page-type parameter.
                                string Url = publicClassApi.UrlEloanEWithdraw + "/home/ewithdraw?verificationID=" + Data.Ewithdraw_verificationId + "&nameId=" + UserId.MyProperty + "&OpenByWebView=M"; // ลิ้งใหม่ cordova
                                string string_Head = "E-Withdraw";

                                await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-555-0100", "ตกลง");
                            }

                            FlagClick = true;
                        }
                    })
                });

                // Each button is wrapped in a one-column star grid so it fills its half of the
                // button row.
                GridContentBtn.Children.Add(new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Children = { GridMain_Eloan } }, 0, 0);
                GridContentBtn.Children.Add(new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Children = { GridMain_Ewithdraw } }, 1, 0);
            }
            else if (Data.Flag_Eloan == "Y" && Data.Flag_Ewithdraw == "N")
            {
                // Only E-Loan is eligible, so only the left column is filled.
                GridRadius GridMain_Eloan = new GridRadius()
                {
                    BorderColor = Color.FromHex("#4fc3f7"),
                    BorderWidth = 2,
                    BackgroundColor = Color.Transparent,
                    RoundedCornerRadius = 8,
                    Margin = new Thickness(0, 0, 0, 0),

                };

                var labelBtnLeft = new Label
                {
                    Text = "กู้กรมธรรม์",
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                };

                GridMain_Eloan.Children.Add(new StackLayout
                {
                    BackgroundColor = Color.FromHex("#4fc3f7"),
                    Padding = new Thickness(0, 4),
                    Children = { labelBtnLeft }
                });

                GridMain_Eloan.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;

                            if (Data.Flag_Eloan == "Y" && !string.IsNullOrEmpty(Data.Eloan_verificationId))
                            {
                                // This address also carries an empty insuranPolicyID parameter,
                                // which the address in the two-button branch does not.
                                string Url = publicClassApi.UrlEloanEWithdraw + "/home/eloan?verificationID=" + Data.Eloan_verificationId + "&type_page=B&insuranPolicyID=&nameId=" + UserId.MyProperty + "&OpenByWebView=M"; // ลิ้งใหม่ cordova
                                string string_Head = "กู้กรมธรรม์ (E-Loan)";

                                await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-555-0100", "ตกลง");
                            }

                            FlagClick = true;
                        }

                    })
                });

                GridContentBtn.Children.Add(new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Children = { GridMain_Eloan } }, 0, 0);

            }
            else if (Data.Flag_Eloan == "N" && Data.Flag_Ewithdraw == "Y")
            {
                // When E-Withdraw stands alone it takes the solid blue style and white text that
                // E-Loan uses elsewhere.
                GridRadius GridMain_Ewithdraw = new GridRadius()
                {
                    BorderColor = Color.FromHex("#4fc3f7"),
                    BorderWidth = 2,
                    BackgroundColor = Color.Transparent,
                    RoundedCornerRadius = 8,
                    Margin = new Thickness(0, 0, 0, 0),

                };

                var labelBtnRight = new Label
                {
                    Text = "ถอนเงินฝาก",
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                };

                GridMain_Ewithdraw.Children.Add(new StackLayout
                {
                    BackgroundColor = Color.FromHex("#4fc3f7"),
                    Padding = new Thickness(0, 4),
                    Children = { labelBtnRight }
                });

                GridMain_Ewithdraw.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;

                            if (Data.Flag_Ewithdraw == "Y" && !string.IsNullOrEmpty(Data.Ewithdraw_verificationId))
                            {
                                string Url = publicClassApi.UrlEloanEWithdraw + "/home/ewithdraw?verificationID=" + Data.Ewithdraw_verificationId + "&nameId=" + UserId.MyProperty + "&OpenByWebView=M"; // ลิ้งใหม่ cordova
                                string string_Head = "E-Withdraw";

                                await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-555-0100", "ตกลง");
                            }

                            FlagClick = true;
                        }
                    })
                });

                // Placed in column 1 even without E-Loan, so the left half of the row stays blank.
                GridContentBtn.Children.Add(new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Children = { GridMain_Ewithdraw } }, 1, 0);

            }

            // The button row is always added, even when it is empty, so every card has the same
            // body structure.
            stackLayout.Children.Add(GridContentBtn);

            GridContent.Children.Add(stackLayout, 0, 1);
            // The body spans both columns of row 1, so its width matches the header above it.
            Grid.SetColumnSpan(stackLayout, 2);

            GridMain.Children.Add(GridContent);

            var tapViewCell = new TapGestureRecognizer();
            // The values are captured from this card's model. The id is parsed as int here, while
            // the requests above sent it as a 64-bit number.
            tapViewCell.Tapped += (s, e) => FrameSelect_Clicked(int.Parse(Data.policY_ID), Data.Flag_Eloan, Data.Flag_Ewithdraw);
            GridMain.GestureRecognizers.Add(tapViewCell);

            return GridMain;
        }

        /// <summary>
        /// After the first layout pass, the label's current height becomes its requested height, so
        /// later size changes keep that value.
        /// </summary>
        private void LabelTitle_SizeChanged(object sender, EventArgs e)
        {
            var MyLabel = sender as Label;
            MyLabel.HeightRequest = MyLabel.Height;
        }

        /// <summary>
        /// Opens the detail page for one policy, passing both eligibility flags along. It uses the
        /// same static gate as the card buttons.
        /// </summary>
        private async void FrameSelect_Clicked(int policY_ID,string Flag_Eloan,string Flag_Ewithdraw)
        {
            if (FlagClick == true)
            {
                FlagClick = false;

                // The gate stays false until the push completes, so a second tap on any card
                // meanwhile is dropped.
                await Navigation.PushAsync(new InsuranceDetail(policY_ID, Flag_Eloan, Flag_Ewithdraw), false);

                FlagClick = true;
            }
        }


        /// <summary>
        /// Places a call to the fixed service number through a platform dialer.
        /// </summary>
        private async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            // The fixed number is run through the translator, and the call is attempted only if
            // the result is not blank.
            var tel = PhonewordTranslator.ToNumber("025550100");
            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == "Android")
                {
                    // Only Android asks for the phone permission, and the result is stored in
                    // permisStatus.
                    permisStatus = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);

                }

                if (permisStatus)
                {
                    // The dialer comes from DependencyService. If no implementation is registered,
                    // the null-conditional call simply does nothing.
                    DependencyService.Get<IDialer>()?.makeCall(tel);
                }
            }
        }


    }
}
