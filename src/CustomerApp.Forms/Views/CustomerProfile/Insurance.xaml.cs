/*
 * Shows a signed-in customer's insurance policies as a vertical list of tappable cards, and sends
 * each card's buttons to payment, loan, withdrawal and detail screens. When the page appears
 * online, the login check runs and then RefreshDataALL fetches policies through publicClassApi,
 * maps each one into an InsuranceModel kept in dataInsurances, and rebuilds MainStack with one
 * card per model from CreateDesignGridRadiusALL. The login check may instead open a login popup,
 * open a PIN popup whose closing triggers a reload, or swap the page for UserIsP. Every navigation
 * tap shares the static FlagClick guard, so a second tap is ignored while a push is in progress,
 * across all instances of the page.
 */
using Acr.UserDialogs;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Views.LogIn;
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Insurance : ContentPage
    {
        /// <summary>
        /// Analytics sink resolved from DependencyService in the constructor. It receives the
        /// screen name on each appearance and one event per tap on a card or button.
        /// </summary>
        IEventTracker eventTracker;
        
        /// <summary>
        /// Cache of mapped policies. Once it holds any item, RefreshDataALL returns at once, so a
        /// page instance fetches only until it gets a non-empty list. A fetch that yields no
        /// policies leaves it empty, so the next appearance fetches again.
        /// </summary>
        private List<InsuranceModel> dataInsurances = new List<InsuranceModel>();
        /// <summary>
        /// Static tap guard shared by every Insurance page. A handler clears it before pushing a
        /// page and sets it back afterwards, so taps that arrive during that await are ignored.
        /// </summary>
        static bool FlagClick = true;
        /// <summary>
        /// Phone-permission result used by BtnCallPhone_Clicked. It starts true and is only
        /// reassigned on Android, so other platforms dial without a permission check.
        /// </summary>
        bool permisStatus = true;

        public Insurance()
        {
            InitializeComponent();
            // Keeps iOS content inside the safe area, so it is not drawn under the status bar or
            // the home indicator.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // Builds the responsive main menu for this page from its navigation, the page key
            // "Insurance", the page itself and three flags. The returned model replaces
            // TabMenuModel.
            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Insurance", this, true, false, false);
            eventTracker = DependencyService.Get<IEventTracker>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Logged on every appearance, including returns from pages pushed from this one.
            eventTracker.SetScreenName("insurance_policy_detail", null);
            // ==========CheckNewtwork ===========
            if (!publicClassApi.CheckConnect())
            {
                // Offline: only the no-internet popup is shown and nothing is loaded.
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                // The login check runs first for its navigation effects (login popup, PIN popup or
                // page swap). The data load below follows whichever result it returns.
                if (ShowNavigationLogin(Navigation))
                {
                    RefreshDataALL();
                }
                else  // Show GoToLogin
                {
                    // The load runs even when the check fails. RefreshDataALL returns early if
                    // policies are already cached.
                    RefreshDataALL();
                }
            }
        }

        /// <summary>
        /// Only forwards to the base class; nothing is released or reset when the page leaves.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Decides whether the session may see the page and, when it may not, navigates to the
        /// matching gate. User type "" or "C" with no user id opens the login popup. With a user id
        /// but a pending passcode check, it opens the PIN popup. Otherwise it stamps the login time
        /// and returns true. Any other user type replaces the page with UserIsP. ExFlag is reset to
        /// "0" on every call.
        /// </summary>
        public bool ShowNavigationLogin(INavigation Navigation)
        {
            PublicClass.ExFlag.MyProperty = "0";
            if (PublicClass.UserType.MyProperty == "" || PublicClass.UserType.MyProperty == "C")
            {
                if (PublicClass.UserId.MyProperty == "")
                {
                    GotoLogin(Navigation, "");
                    return false;
                }
                else
                {
                    if (Utility.CheckRequestPasscodeVerify())
                    {
                        GotoLoginPin(Navigation, "");
                        return false;
                    }
                    // Refreshed only on the success path, stored as UTC ticks in string form.
                    PublicClass.UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                    return true;
                }
            }
            else
            {
                GotoUserIsP(Navigation);
                return false;
            }
        }

        /// <summary>
        /// Makes the same decision as ShowNavigationLogin but never navigates, so it can run after
        /// a popup closes without opening another one. It still resets ExFlag and stamps the login
        /// time on success.
        /// </summary>
        public bool ShowNavigationLogin_FLAG()
        {
            PublicClass.ExFlag.MyProperty = "0";
            if (PublicClass.UserType.MyProperty == "" || PublicClass.UserType.MyProperty == "C")
            {
                if (PublicClass.UserId.MyProperty == "")
                {
                    return false;
                }
                else
                {
                    if (Utility.CheckRequestPasscodeVerify())
                    {
                        return false;
                    }
                    PublicClass.UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clears open popups, then shows the login popup built with 0 and the given page name.
        /// </summary>
        async void GotoLogin(INavigation Navigation, string NamePage)
        {
            // CloseAllPopUp is async void, so this call does not wait for the popups to be removed
            // before the login popup is pushed.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);

            PopupLoginPage Nav = new PopupLoginPage(0, NamePage);
            await Navigation.PushPopupAsync(Nav, true);
        }

        async void GotoLoginPin(INavigation Navigation, string NamePage)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);

            PopupLoginPin Nav = new PopupLoginPin(0, NamePage);
            // Hooking Disappearing lets the page reload as soon as the PIN popup closes, without
            // waiting for the next OnAppearing.
            Nav.Disappearing += Nav_Disappearing;
            await Navigation.PushPopupAsync(Nav, true);
        }

        /// <summary>
        /// Rechecks the session without navigating. A successful check leads to RefreshDataALL;
        /// otherwise the page is left as it is.
        /// </summary>
        private void Nav_Disappearing(object sender, EventArgs e)
        {
            if (ShowNavigationLogin_FLAG())
            {
                RefreshDataALL();
            }
        }

        /// <summary>
        /// Replaces the current top page with UserIsP. The new page is inserted beneath the top one
        /// and the top one is popped without animation, so the back stack keeps the same depth.
        /// </summary>
        async void GotoUserIsP(INavigation Navigation)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);

            UserIsP Nav = new UserIsP();
            // With an empty stack nothing is inserted or popped.
            if (Navigation.NavigationStack.Count > 0)
            {
                Page PageBeforeNav = Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
                Navigation.InsertPageBefore(Nav, PageBeforeNav);
                await Navigation.PopAsync(false);
            }
        }

        /// <summary>
        /// Pops every popup on the Rg stack with animation; the Navigation argument is not used.
        /// </summary>
        public static async void CloseAllPopUp(INavigation Navigation)
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        /// <summary>
        /// Fetches policies, maps them into dataInsurances and redraws MainStack, all inside a
        /// loading overlay. Any exception shows its message in an alert, and the finally block
        /// calls HideLoading on every path.
        /// </summary>
        private async void RefreshDataALL()
        {
            try
            {
                // Early exit when policies are cached. Because it is inside try, the finally block
                // still calls HideLoading even though ShowLoading was not reached. MainStack keeps
                // the cards it already has.
                if ((dataInsurances != null) && (dataInsurances.Any()))
                {
                    return;
                }
                // The overlay is shown only when a real fetch follows.
                await Utilitys.Extensions.PopupExtension.ShowLoading();

                // A null or empty result skips mapping. MainStack is still cleared below, so the
                // page ends up with no cards.
                CustomerPolicyModel[] dataPolicys = await publicClassApi.GetDataPolicy();

                if ((dataPolicys != null) && (dataPolicys.Any()))
                {
                    foreach (CustomerPolicyModel item in dataPolicys)
                    {
                        #region GetData
                        InsuranceModel data = new InsuranceModel();
                        // The id is stored as text, and the tap handlers parse it back with
                        // int.Parse, so it has to be a numeric value within int range for those
                        // taps to work.
                        data.policY_ID = item.CUSTOMER_POLICY_DATA.POLICY_ID.ToString();
                        // IsNotNull guards each value; a missing number or title shows "-".
                        data.InsuranceNumber = item.CUSTOMER_POLICY_DATA.POLICY.IsNotNull() ? item.CUSTOMER_POLICY_DATA.POLICY.ToString() : "-";
                        data.InsuranceName = item.CUSTOMER_POLICY_DATA.TITLE.IsNotNull() ? item.CUSTOMER_POLICY_DATA.TITLE.ToString() : "-";
                        data.InsuranceText1 = "-";
                        // Null and zero both count as missing. For example, SUMM 0 shows "-"
                        // rather than a formatted zero, while any other value goes through
                        // StringToMoney. PREMIUM below follows the same rule.
                        if ((item.CUSTOMER_POLICY_DATA.SUMM != null) && (item.CUSTOMER_POLICY_DATA.SUMM != 0))
                        {
                            data.InsuranceText1 = PublicClassConvert.StringToMoney(item.CUSTOMER_POLICY_DATA.SUMM.ToString());
                        }
                        data.InsuranceText2 = "-";
                        if ((item.CUSTOMER_POLICY_DATA.PREMIUM != null) && (item.CUSTOMER_POLICY_DATA.PREMIUM != 0))
                        {
                            data.InsuranceText2 = PublicClassConvert.StringToMoney(item.CUSTOMER_POLICY_DATA.PREMIUM.ToString());
                        }
                        data.InsuranceText3 = "-";
                        // A null or empty due-date string falls back to "-".
                        if ((item.CUSTOMER_POLICY_DATA.NXTDUE_DT_STR != null) && (item.CUSTOMER_POLICY_DATA.NXTDUE_DT_STR.ToString() != ""))
                        {
                            data.InsuranceText3 = item.CUSTOMER_POLICY_DATA.NXTDUE_DT_STR.ToString();
                        }
                        // A missing PAY_PREMIUM_FLG defaults to "Y". The pay-premium button then
                        // appears if PayPremium is also "Y".
                        data.PayPremiumFlag = item.CUSTOMER_POLICY_DATA.PAY_PREMIUM_FLG.IsNotNull() ? item.CUSTOMER_POLICY_DATA.PAY_PREMIUM_FLG.ToString() : "Y";

                        // Decides which payment buttons apply. LNP or LNA other than "0" sets
                        // PayLoan, and PPM or PMI other than "0" sets PayPremium. For example, LNP
                        // "0" with LNA "150" gives PayLoan "Y". The test is on text, so only the
                        // exact string "0" counts as zero. A null collection gives "N" for both.
                        if (item.V_PAYMENT_LIST_Collection != null)
                        {
                            if ((item.V_PAYMENT_LIST_Collection.LNP.ToString() != "0" || item.V_PAYMENT_LIST_Collection.LNA.ToString() != "0"))
                            {
                                data.PayLoan = "Y";
                            }
                            else
                            {
                                data.PayLoan = "N";
                            }

                            if ((item.V_PAYMENT_LIST_Collection.PPM.ToString() != "0" || item.V_PAYMENT_LIST_Collection.PMI.ToString() != "0"))
                            {
                                data.PayPremium = "Y";
                            }
                            else
                            {
                                data.PayPremium = "N";
                            }
                        }
                        else
                        {
                            data.PayLoan = "N";
                            data.PayPremium = "N";
                        }


                        // Only an exact "Y" enables E-Loan; null or any other value becomes "N",
                        // so the flag is always Y or N after mapping.
                        data.Flag_Eloan = item.E_LOAN_FLG == "Y" ? "Y" : "N";
                        if (item.E_LOAN_FLG == "Y")
                        {
                            // The verification id is copied only for enabled policies. The tap
                            // handler later shows an alert instead of opening E-Loan when it is
                            // null or empty.
                            if(item.E_LOAN_VERIFICATION_ID.IsNotNull())
                                data.Eloan_verificationId = item.E_LOAN_VERIFICATION_ID;
                        }

                        // Same normalization to Y or N, and the same conditional id copy, for
                        // E-Withdraw.
                        data.Flag_Ewithdraw = item.E_WITHDRAW_FLG == "Y" ? "Y" : "N";
                        if (item.E_WITHDRAW_FLG == "Y")
                        {
                            if (item.E_WITHDRAW_VERIFICATION_ID.IsNotNull())
                                data.Ewithdraw_verificationId = item.E_WITHDRAW_VERIFICATION_ID;
                        }
                        #endregion
                        // Items are appended. The early return above means the list is empty
                        // whenever this loop starts.
                        dataInsurances.Add(data);
                    }
                }


                #region SetData
                if ((MainStack.Children != null) && (MainStack.Children.Any()))
                {
                    // Cleared before redrawing so a rerun does not duplicate cards.
                    MainStack.Children.Clear();
                }


                foreach (InsuranceModel item in dataInsurances)
                {
                    // One card per cached policy, in the order the API returned them.
                    MainStack.Children.Add(CreateDesignGridRadiusALL(item));
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A failure in fetching, mapping or layout ends the load with an alert carrying
                // the exception message. Policies mapped before the failure stay in
                // dataInsurances, so the next call returns early with them.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await Utilitys.Extensions.PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Walks dataInsurances from index i. For each policy it asks the E-Loan verification
        /// endpoint and, when the reply reports isSuccess True, overwrites Flag_Eloan with "Y" or
        /// "N" from data.isvalid. It recurses one index at a time: with three policies,
        /// LoopEloan(0) calls 1 and then 2, and stops because 3 is not below Count. A null or empty
        /// reply ends the walk at that index, while an unsuccessful reply leaves the flag unchanged
        /// and moves on.
        /// </summary>
        private async Task LoopEloan(int i)
        {
            var start = DateTime.Now;
            var paramNameId3 = new
            {
                nameId = Convert.ToInt64(dataInsurances[i].policY_ID),
            };
            var convert = (DateTime.Now - start).TotalSeconds;
            // The policy id is sent as a long under the name nameId.
            var jsonDocs_Eloans = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiEloan, "verification", paramNameId3);
            var call = (DateTime.Now - start).TotalSeconds;
            if (jsonDocs_Eloans != null && jsonDocs_Eloans != "")
            {
                JObject jsonDocs_Eloan = JObject.Parse(jsonDocs_Eloans);
                if (jsonDocs_Eloan != null && jsonDocs_Eloan["output"].ToString() != "")
                {
                    // The output field holds JSON as a string, so it is parsed a second time to
                    // read isSuccess and data.
                    JObject resourceSer_Eloan = JObject.Parse(jsonDocs_Eloan["output"].ToString());
                    JToken response_Eloan = resourceSer_Eloan["isSuccess"];
                    if (response_Eloan.ToString() == "True")
                    {
                        dataInsurances[i].Flag_Eloan = resourceSer_Eloan["data"]["isvalid"].ToString() == "True" ? "Y" : "N";
                    }
                }
                if (i + 1 < dataInsurances.Count)
                    await LoopEloan(++i);
            }
        }

        /// <summary>
        /// Builds one rounded card for a policy. It has a header row with the policy number and an
        /// arrow, then a white body with name, sum, premium and next due date, then optional rows
        /// of action buttons and a call-center line. Tapping the card opens InsuranceDetail, and
        /// each button has its own FlagClick-guarded handler. Label texts are fixed when the card
        /// is built; the handlers read Data when tapped.
        /// </summary>
        private GridRadius CreateDesignGridRadiusALL(InsuranceModel Data)
        {
            #region Frame
            GridRadius GridSelect = new GridRadius()
            {
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                Margin = (Device.Idiom == TargetIdiom.Tablet) ? new Thickness(20, 5) : 0,
            };
            #endregion

            #region Content
            Grid GridInsurance = new Grid
            {
                ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                    },

                RowDefinitions = {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    },
                ColumnSpacing = 0,
                RowSpacing = 0,
            };

            #region  GridHead
            {
                // The blue BoxView fills the header row across both columns and is child 0. The
                // title label added next becomes child 1.
                GridInsurance.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#4fc3f7") }, 0, 0);
                Grid.SetColumnSpan(GridInsurance.Children[0], 2);

                GridInsurance.Children.Add(new Label
                {
                    Text = "กรมธรรม์เลขที่ " + Data.InsuranceNumber,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.White,
                    Margin = (Device.Idiom == TargetIdiom.Tablet) ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                }, 0, 0);

                GridInsurance.Children.Add(new Image { Source = ImageSource.FromFile("ArrowWhite.png"), Margin = new Thickness(10, 0, 10, 0), HeightRequest = 15, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center }, 1, 0);

                // Children[1] is the title label, so its HeightRequest is pinned to its measured
                // height.
                GridInsurance.Children[1].SizeChanged += LabelTitle_SizeChanged;
            }
            #endregion

            StackLayout text = new StackLayout()
            {
                Padding = 10,
                BackgroundColor = Color.White,

            };

            text.Children.Add(new Label
            {
                Text = Data.InsuranceName,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(5, 0),
            });

            text.Children.Add(new Label
            {
                Text = "ทุนประกัน : " + Data.InsuranceText1 + " บาท",
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0),
            });

            text.Children.Add(new Label
            {
                Text = "เบี้ยประกันต่องวด : " + Data.InsuranceText2 + " บาท",
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0),
            });

            text.Children.Add(new Label
            {
                Text = "ชำระเบี้ยงวดถัดไป : " + Data.InsuranceText3,
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0),
            });



            // The payment row appears when a loan payment is due, or when a premium payment is due
            // and PayPremiumFlag allows it.
            if (Data.PayLoan == "Y" || (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y"))
            {
                // Three equal star columns keep each button a third of the row wide, whichever
                // buttons are present.
                Grid Paybutton = new Grid
                {
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },

                    RowDefinitions = {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    },
                    ColumnSpacing = (Device.Idiom == TargetIdiom.Tablet) ? 20 : 5,
                    RowSpacing = 0,
                    Padding = new Thickness(0, 10),

                };

                // The premium button takes column 0.
                if (Data.PayPremium == "Y" && Data.PayPremiumFlag == "Y")
                {
                    GridRadius FrameSelectThree = new GridRadius()
                    {
                        BorderColor = Color.FromHex("#4fc3f7"),
                        BackgroundColor = Color.Transparent,
                        BorderWidth = 2,
                        Margin = new Thickness(0),
                        RoundedCornerRadius = 8,
                    };

                    FrameSelectThree.Children.Add(new StackLayout()
                    {
                        Padding = new Thickness(0, 4),
                        BackgroundColor = Color.FromHex("#4fc3f7"),
                        Children =
                        {
                            new Label
                            {
                                Text = "ชำระเบี้ย",
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                TextColor = Color.White,
                                HorizontalTextAlignment = TextAlignment.Center,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0, 0)
                            },
                        },
                    });
                    #region click
                    FrameSelectThree.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            // Clearing the shared guard before the await blocks other taps until
                            // both the push and the analytics event have finished.
                            if (FlagClick)
                            {
                                FlagClick = false;
                                await Navigation.PushAsync(new InsurancePayment(int.Parse(Data.policY_ID)), false);
                                // Logs the button tap with the policy name, using an empty string
                                // when the name is null.
                                eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_menu-ชำระเบี้ย", null, Data.InsuranceName ?? "", null, null, null, null, null));
                                FlagClick = true;
                            }
                        })
                    });
                    #endregion


                    Grid FramePayP = new Grid
                    {
                        ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },
                    };
                    FramePayP.Children.Add(FrameSelectThree);
                    Paybutton.Children.Add(FramePayP, 0, 0);
                }

                // The loan button is added independently, so a card can show it with or without
                // the premium button.
                if (Data.PayLoan == "Y")
                {
                    GridRadius FrameSelectFour = new GridRadius()
                    {
                        BorderColor = Color.FromHex("#c9eefb"),
                        BackgroundColor = Color.Transparent,
                        BorderWidth = 2,
                        Margin = new Thickness(0),
                        RoundedCornerRadius = 8,
                    };


                    FrameSelectFour.Children.Add(new StackLayout()
                    {
                        BackgroundColor = Color.FromHex("#c9eefb"),
                        Padding = new Thickness(0, 4),
                        Children =
                        {
                            new Label
                            {
                                Text = "ชำระเงินกู้",
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                TextColor = Color.FromRgb(0,77,157),
                                HorizontalTextAlignment = TextAlignment.Center,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0, 0)
                            },
                        },
                    });
                    #region click
                    FrameSelectFour.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                await Navigation.PushAsync(new InsurancePaydayloan(int.Parse(Data.policY_ID), Data.InsuranceName), false);
                                eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_menu-ชำระเงินกู้", null, Data.InsuranceName ?? "", null, null, null, null, null));
                                FlagClick = true;
                            }
                        })
                    });
                    #endregion

                    Grid FramePayP = new Grid
                    {
                        ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },
                    };
                    FramePayP.Children.Add(FrameSelectFour);
                    FramePayP.HorizontalOptions = LayoutOptions.Fill;
                    // Tablets put the loan button in the middle column and phones in the last one,
                    // so a phone card with both buttons leaves the middle column empty.
                    Paybutton.Children.Add(FramePayP, (Device.Idiom == TargetIdiom.Tablet) ? 1 : 2, 0);
                }


                text.Children.Add(Paybutton);
            }


            // Every string is either non-null or non-empty, so this row is added to every card.
            // When neither flag is "Y", it stays empty with zero padding.
            if ((Data.Flag_Eloan != null || Data.Flag_Eloan != "") && (Data.Flag_Ewithdraw != null || Data.Flag_Ewithdraw != ""))
            {
                Grid PayEloanButton = new Grid
                {
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },

                    RowDefinitions = {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    },
                    ColumnSpacing = (Device.Idiom == TargetIdiom.Tablet) ? 20 : 5,
                    RowSpacing = 0,
                    Padding = new Thickness(0, 10),

                };

                // Four cases follow. Both flags "Y" put the loan button in column 0 and the
                // withdrawal button in column 1. Loan only uses column 0. Withdrawal only uses
                // column 1, leaving column 0 blank. Neither leaves the grid empty.
                if (Data.Flag_Eloan == "Y" && Data.Flag_Ewithdraw == "Y")
                {
                    GridRadius FrameSelectThree = new GridRadius()
                    {
                        BorderColor = Color.FromHex("#4fc3f7"),
                        BackgroundColor = Color.Transparent,
                        BorderWidth = 2,
                        Margin = new Thickness(0),
                        RoundedCornerRadius = 8,
                    };

                    FrameSelectThree.Children.Add(new StackLayout()
                    {
                        Padding = new Thickness(0, 4),
                        BackgroundColor = Color.FromHex("#4fc3f7"),
                        Children =
                        {
                            new Label
                            {
                                Text = "กู้กรมธรรม์",
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                TextColor = Color.White,
                                HorizontalTextAlignment = TextAlignment.Center,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0, 0)
                            },
                        },
                    });
                    #region click
                    FrameSelectThree.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                // The verification id is checked at tap time. Without it the user
                                // gets an alert instead of the web view.
                                if (Data.Flag_Eloan == "Y" && !string.IsNullOrEmpty(Data.Eloan_verificationId))
                                {
                                    // The web flow receives the verification id, type_page B, the
                                    // signed-in user id as nameId and OpenByWebView=M.
                                    string Url = publicClassApi.UrlEloanEWithdraw + "/home/eloan?verificationID=" + Data.Eloan_verificationId + "&type_page=B&nameId=" + PublicClass.UserId.MyProperty + "&OpenByWebView=M";
                                    string string_Head = "กู้กรมธรรม์ (E-Loan)";

                                    await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);
                                    // The condition popup is pushed one second after the web view,
                                    // so it opens on top of that page.
                                    await Task.Delay(1000);
                                    await Navigation.PushPopupAsync(new PopupEloanCondition(), false);

                                    eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_menu-กู้กรมธรรม์", null, Data.InsuranceName ?? "", null, null, null, null, null));

                                    var myEvent = new EventTrackingModel()
                                    {
                                        Event = TrackEventValue.Eloan_Policylist.ToString(),
                                        Tags = "",
                                        FormFields = new EventEloanModel()
                                        {
                                            nameId = "",
                                            Campaign = "",
                                        }
                                    };
                                    // Not awaited. The tracking request runs on its own, and the
                                    // guard is reset without waiting for it.
                                    publicClassApi.EventTrackingApiAsync(myEvent);
                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-123-4567", "ตกลง");
                                }
                                // Reset on both branches, so a missing id does not lock later
                                // taps.
                                FlagClick = true;
                            }
                        })
                    });
                    #endregion

                    GridRadius FrameSelectFour = new GridRadius()
                    {
                        BorderColor = Color.FromHex("#c9eefb"),
                        BackgroundColor = Color.Transparent,
                        BorderWidth = 2,
                        Margin = new Thickness(0),
                        RoundedCornerRadius = 8,
                    };

                    FrameSelectFour.Children.Add(new StackLayout()
                    {
                        BackgroundColor = Color.FromHex("#c9eefb"),
                        Padding = new Thickness(0, 4),
                        Children =
                        {
                            new Label
                            {
                                Text = "ขอรับคืนเงินคงไว้กับบริษัท",
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                TextColor = Color.FromHex("#0057a8"),
                                HorizontalTextAlignment = TextAlignment.Center,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0, 0)
                            },
                        },
                    });
                    #region click
                    // Withdrawal button handler. It mirrors the loan handler, with its own id
                    // check, URL, popup and event names.
                    FrameSelectFour.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                if (Data.Flag_Ewithdraw == "Y" && !string.IsNullOrEmpty(Data.Ewithdraw_verificationId))
                                {
                                    // The withdrawal URL carries no type_page parameter, unlike
                                    // the loan URL.
                                    string Url = publicClassApi.UrlEloanEWithdraw + "/home/ewithdraw?verificationID=" + Data.Ewithdraw_verificationId + "&nameId=" + PublicClass.UserId.MyProperty+ "&OpenByWebView=M";
                                    string string_Head = "E-Withdraw";

                                    await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);
                                    await Task.Delay(1000);
                                    await Navigation.PushPopupAsync(new PopupEwithdrawCondition(), false);

                                    eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_menu-ขอรับคืนเงินคงไว้กับบริษัท", null, Data.InsuranceName ?? "", null, null, null, null, null));

                                    var myEvent = new EventTrackingModel()
                                    {
                                        Event = TrackEventValue.Ewd_Policylist.ToString(),
                                        Tags = "",
                                        FormFields = new EventEloanModel()
                                        {
                                            nameId = "",
                                            Campaign = "",
                                        }
                                    };
                                    publicClassApi.EventTrackingApiAsync(myEvent);
                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-123-4567", "ตกลง");
                                }
                                FlagClick = true;
                            }
                        })
                    });
                    #endregion

                    Grid FramePayP = new Grid
                    {
                        ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },
                    };
                    FramePayP.Children.Add(FrameSelectThree);
                    PayEloanButton.Children.Add(FramePayP, 0, 0);
                    Grid FramePayP2 = new Grid
                    {
                        ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },
                    };
                    FramePayP2.Children.Add(FrameSelectFour);
                    PayEloanButton.Children.Add(FramePayP2, 1, 0);
                }
                else if (Data.Flag_Eloan == "Y" && Data.Flag_Ewithdraw == "N")
                {
                    GridRadius FrameSelectThree = new GridRadius()
                    {
                        BorderColor = Color.FromHex("#4fc3f7"),
                        BackgroundColor = Color.Transparent,
                        BorderWidth = 2,
                        Margin = new Thickness(0),
                        RoundedCornerRadius = 8,
                    };

                    FrameSelectThree.Children.Add(new StackLayout()
                    {
                        Padding = new Thickness(0, 4),
                        BackgroundColor = Color.FromHex("#4fc3f7"),
                        Children =
                        {
                            new Label
                            {
                                Text = "กู้กรมธรรม์",
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                TextColor = Color.White,
                                HorizontalTextAlignment = TextAlignment.Center,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0, 0)
                            },
                        },
                    });
                    #region click
                    FrameSelectThree.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                if (Data.Flag_Eloan == "Y" && !string.IsNullOrEmpty(Data.Eloan_verificationId))
                                {
                                    // This loan-only variant adds an empty insuranPolicyID
                                    // parameter; the rest matches the loan handler used when both
                                    // flags are set.
                                    string Url = publicClassApi.UrlEloanEWithdraw + "/home/eloan?verificationID=" + Data.Eloan_verificationId+ "&type_page=B&insuranPolicyID=&nameId=" + PublicClass.UserId.MyProperty + "&OpenByWebView=M";
                                    string string_Head = "กู้กรมธรรม์ (E-Loan)";

                                    await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);
                                    await Task.Delay(1000);
                                    await Navigation.PushPopupAsync(new PopupEloanCondition(), false);

                                    eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_menu-กู้กรมธรรม์", null, Data.InsuranceName ?? "", null, null, null, null, null));

                                    var myEvent = new EventTrackingModel()
                                    {
                                        Event = TrackEventValue.Eloan_Policylist.ToString(),
                                        Tags = "",
                                        FormFields = new EventEloanModel()
                                        {
                                            nameId = "",
                                            Campaign = "",
                                        }
                                    };
                                    publicClassApi.EventTrackingApiAsync(myEvent);
                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-123-4567", "ตกลง");
                                }
                                FlagClick = true;
                            }
                        })
                    });
                    #endregion

                    Grid FramePayP = new Grid
                    {
                        ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },
                    };
                    FramePayP.Children.Add(FrameSelectThree);
                    // Loan alone sits in the left column, with the right column empty.
                    PayEloanButton.Children.Add(FramePayP, 0, 0);
                }
                else if (Data.Flag_Eloan == "N" && Data.Flag_Ewithdraw == "Y")
                {
                    GridRadius FrameSelectFour = new GridRadius()
                    {
                        BorderColor = Color.FromHex("#c9eefb"),
                        BackgroundColor = Color.Transparent,
                        BorderWidth = 2,
                        Margin = new Thickness(0),
                        RoundedCornerRadius = 8,
                    };

                    FrameSelectFour.Children.Add(new StackLayout()
                    {
                        BackgroundColor = Color.FromHex("#c9eefb"),
                        Padding = new Thickness(0, 4),
                        Children =
                        {
                            new Label
                            {
                                Text = "ขอรับคืนเงินคงไว้กับบริษัท",
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                TextColor = Color.FromHex("#0057a8"),
                                HorizontalTextAlignment = TextAlignment.Center,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0, 0)
                            },
                        },
                    });
                    #region click
                    FrameSelectFour.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                if (Data.Flag_Ewithdraw == "Y" && !string.IsNullOrEmpty(Data.Ewithdraw_verificationId))
                                {
                                    string Url = publicClassApi.UrlEloanEWithdraw + "/home/ewithdraw?verificationID=" + Data.Ewithdraw_verificationId + "&nameId=" + PublicClass.UserId.MyProperty + "&OpenByWebView=M";
                                    string string_Head = "E-Withdraw";

                                    await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);
                                    await Task.Delay(1000);
                                    await Navigation.PushPopupAsync(new PopupEwithdrawCondition(), false);

                                    eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_menu-ขอรับคืนเงินคงไว้กับบริษัท", null, Data.InsuranceName ?? "", null, null, null, null, null));

                                    var myEvent = new EventTrackingModel()
                                    {
                                        Event = TrackEventValue.Ewd_Policylist.ToString(),
                                        Tags = "",
                                        FormFields = new EventEloanModel()
                                        {
                                            nameId = "",
                                            Campaign = "",
                                        }
                                    };
                                    publicClassApi.EventTrackingApiAsync(myEvent);
                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-123-4567", "ตกลง");
                                }
                                FlagClick = true;
                            }
                        })
                    });
                    #endregion

                    Grid FramePayP = new Grid
                    {
                        ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },
                    };
                    FramePayP.Children.Add(FrameSelectFour);
                    // Withdrawal alone sits in the right column.
                    PayEloanButton.Children.Add(FramePayP, 1, 0);
                }
                else
                {
                    // With no button, the padding is removed so the empty row adds no space.
                    PayEloanButton.Padding = new Thickness(0);
                }


                text.Children.Add(PayEloanButton);
            }




            // When premium payment is disabled for the policy, a call-center line is shown, and
            // the premium button above is left out because its condition needs the flag to be "Y".
            if (Data.PayPremiumFlag == "N")
            {
                Grid GridSetCall = new Grid
                {
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },

                    RowDefinitions = {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    },
                    ColumnSpacing = 5,
                    RowSpacing = 0,
                    Padding = new Thickness(5, 0),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                };
                {
                    GridSetCall.Children.Add(new Label
                    {
                        Text = "หากต้องการชำระเบี้ยประกันภัย สอบถามข้อมูล CALL CENTER",
                        Style = (Style)Application.Current.Resources["labelStyle"],
                        TextColor = Color.Gray,
                    }, 0, 0);
                    // Child 0 is the message spanning both columns. Children 1 and 2 form the
                    // second row.
                    Grid.SetColumnSpan(GridSetCall.Children[0], 2);
                    GridSetCall.Children.Add(new Label
                    {
                        Text = "โทร.",
                        Style = (Style)Application.Current.Resources["labelStyle"],
                        TextColor = Color.Gray,
                    }, 0, 1);
                    GridSetCall.Children.Add(new Label
                    {
                        Text = "02-123-4567",
                        Style = (Style)Application.Current.Resources["labelStyle"],
                        TextColor = Color.FromHex("#0057a8"),
                    }, 1, 1);

                    text.Children.Add(GridSetCall);

                    // Index 2 is the number label, the third child added, so only the number
                    // itself responds to taps.
                    Label btn = (Label)GridSetCall.Children[2];
                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += BtnCallPhone_Clicked;
                    btn.GestureRecognizers.Add(tapGestureRecognizer);
                }
            }
            #endregion

            // The body goes into row 1, under the header.
            GridInsurance.Children.Add(text, 0, 1);
            // Spans both header columns so the body uses the full card width.
            Grid.SetColumnSpan(text, 2);
            #region click
            GridSelect.Children.Add(GridInsurance);


            TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer();
            // The lambda captures Data, so each card passes its own policy id, flags and name when
            // tapped.
            tapGestureRecognizer2.Tapped += (s, e) => FrameSelect_Clicked(int.Parse(Data.policY_ID), Data.Flag_Eloan, Data.Flag_Ewithdraw, Data.InsuranceName);
            GridSelect.GestureRecognizers.Add(tapGestureRecognizer2);
            #endregion



            return GridSelect;
        }

        /// <summary>
        /// Sets HeightRequest to the label's current height. Each later size change writes the
        /// current height again.
        /// </summary>
        private void LabelTitle_SizeChanged(Object sender, EventArgs e)
        {
            var label = sender as Label;
            label.HeightRequest = label.Height;
        }

        private async void BtnCallPhone_Clicked(Object sender, EventArgs e)
        {
            // PhonewordTranslator turns the dial string into a number; a null or blank result
            // means no call is made.
            var tel = PhonewordTranslator.ToNumber("021234567");

            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == "Android")
                {
                    // On Android the phone permission is checked on every tap and the result is
                    // stored. Other platforms keep the previous value of permisStatus, which
                    // starts true.
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                }
                if (permisStatus)
                {
                    var dialer = DependencyService.Get<IDialer>();
                    // If no dialer service is registered, the tap does nothing.
                    if (dialer != null) dialer.makeCall(tel);
                }
            }
        }

        /// <summary>
        /// Opens the policy detail page with its E-Loan and E-Withdraw flags, under the same
        /// FlagClick guard as the card buttons, then logs the click once the push has finished.
        /// </summary>
        private async void FrameSelect_Clicked(int policY_ID, string Flag_Eloan, string Flag_Ewithdraw, string InsuranceName)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new InsuranceDetail(policY_ID, Flag_Eloan, Flag_Ewithdraw), false);
                eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail", null, InsuranceName ?? "", null, null, null, null, null));
                FlagClick = true;
            }
        }
    }
}
