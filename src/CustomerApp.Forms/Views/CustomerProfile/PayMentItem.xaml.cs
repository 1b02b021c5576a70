/*
 * Shows the customer's pending premium payments. Each time the page appears it plays an open
 * animation, then checks connectivity and login before fetching the customer's payment items from
 * the API. The response drives either the XAML grids for the two payment types or cards built in
 * code for the no-policy case. One shared FlagClick guard covers every tap handler, so only one
 * navigation push runs at a time.
 */
using System;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Forms;
using CustomerApp.Controller;
using Rg.Plugins.Popup.Extensions;
namespace CustomerApp.Views.CustomerProfile
{
    public partial class PayMentItem : ContentPage
    {
        /// <summary>
        /// Shared by all three tap handlers. It is cleared before a push is awaited and set back
        /// afterwards, so extra taps during the push do nothing and a page cannot be pushed twice.
        /// </summary>
        bool FlagClick = true;
        public PayMentItem()
        {
            InitializeComponent();

            // Keeps iOS content inside the safe area so it does not sit under the notch or status
            // bar. Other platforms ignore this setting.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // The value returned by the menu setup is stored back in TabMenuModel, so later code
            // uses the configured menu. The "PayMent" key and this page are passed in with it.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PayMent", this, true, false, true);

            // Opens the PayMent page without animation. The page's own OnAppearing and
            // OnDisappearing animations handle the transitions.
            tabIPayment.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // The flag is checked and set on the UI thread before the await, so a second
                    // tap sees false and is dropped.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new PayMent(), false);
                        FlagClick = true;
                    }
                })
            });

            // Same guarded pattern as the tab above, but it opens PayMentAdhoc.
            tabATUPayment.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new PayMentAdhoc(), false);
                        FlagClick = true;
                    }
                })
            });


            // Runs after InitializeComponent, because it sets a property on an element defined in
            // XAML.
            Responsive();
        }

        /// <summary>
        /// Runs on every appearance, including a return from a pushed page. That means the data is
        /// fetched again each time.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Animates the top entry of the navigation stack, which is normally this page once it
            // is shown.
            await CustomerApp.PublicClass.AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            // With no connection, only the popup is shown and the data is left as it was.
            if (!CustomerApp.PublicClass.publicClassApi.CheckConnect()/* internet fail*/)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                var function = new CustomerApp.PublicClass.FunctionLogin();
                // RefreshData runs only when the login check returns true. Otherwise nothing is
                // fetched.
                if (function.ShowNavigationLogin(Navigation))
                {
                    RefreshData();
                }
            }
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // The guard stops a lookup at index -1 when the stack is already empty.
            if (Navigation.NavigationStack.Count > 0)
                await CustomerApp.PublicClass.AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
        }

        /// <summary>
        /// async void, so callers cannot await it. Any error is caught here and shown as an alert,
        /// and the loading indicator is hidden in every case.
        /// </summary>
        async void RefreshData()
        {
            try
            {
                await CustomerApp.Utilitys.Extensions.PopupExtension.ShowLoading();
                var paramNameId = new
                {
                    CusId = CustomerApp.PublicClass.UserId.MyProperty
                };
                // Sends the current customer's id as CusId and takes back a JSON string, which is
                // mapped onto CustomerPolicyItemModel_Res.
                var jsonDocs = await CustomerApp.PublicClass.publicClassApi.PostDataApiAsync2(CustomerApp.PublicClass.publicClassApi.UrlApiHappyService, "lornevia/GetCustomerPaymentItem/", paramNameId);
                var cusPolicy = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomerApp.Model.CustomerPolicyItemModel_Res>(jsonDocs);

                // Clears the code-built cards before each rebuild. Without this, repeated
                // appearances would add duplicate cards.
                if (MainStack.Children != null)
                    MainStack.Children.Clear();

                // A false status turns into an exception carrying textError, and a null output
                // into a fixed message. Both end up in the catch block as alerts.
                if (cusPolicy.status)
                {
                    if (cusPolicy.output != null)
                    {
                        // When neither payment type is pending, the two XAML grids and the message
                        // are hidden. MainStack then shows the recurring-registration card above
                        // the "nothing to pay" card, and the top margin becomes 10.
                        if (cusPolicy.output.PolicyPayment == false && cusPolicy.output.UNLPolicyPayment == false)
                        {
                            //------- case : no policy
                            main.Margin = new Thickness(10, 10, 10, 0);
                            GridIPayment.IsVisible = false;
                            GridATUPayment.IsVisible = false;
                            StackMessage.IsVisible = false;

                            MainStack.Children.Add(CreateDesignGridRadiusRecurring());
                            MainStack.Children.Add(CreateDesignGridRadiusNotHave());
                            MainStack.IsVisible = true;
                        }
                        else
                        {
                            // At least one payment type is pending here, so the code-built cards
                            // are hidden and the top margin drops to 0.
                            MainStack.IsVisible = false;
                            main.Margin = new Thickness(10, 0, 10, 0);
                            // The label shows the policy count from SumPolicy. For example, with
                            // PolicyPayment true, UNLPolicyPayment false and SumPolicy 2, only
                            // GridIPayment is visible and the text ends with "(2 ...)".
                            if (cusPolicy.output.PolicyPayment)
                            {
                                GridIPayment.IsVisible = true;
                                LabelPolicy.Text = "รายการที่รอชำระเบี้ย (" + cusPolicy.output.SumPolicy + " กรมธรรม์)";
                            }
                            else
                            {
                                GridIPayment.IsVisible = false;
                            }

                            // Set on its own, separately from PolicyPayment, so both grids can be
                            // visible together.
                            if (cusPolicy.output.UNLPolicyPayment)
                            {
                                GridATUPayment.IsVisible = true;
                            }
                            else
                            {
                                GridATUPayment.IsVisible = false;
                            }

                            StackMessage.IsVisible = true;
                        }
                    }
                    else
                    {
                        throw new Exception("ไม่พบข้อมูล กรุณาลองใหม่อีกครั้ง");
                    }
                }
                else
                {
                    throw new Exception(cusPolicy.textError);
                }
            }
            catch (Exception ex)
            {
                // The alert shows ex.Message, which is either the server's textError or the fixed
                // text above.
                await this.DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Placed in finally so the loading popup is dismissed on both success and failure.
                await CustomerApp.Utilitys.Extensions.PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds a white card with rounded corners and a single centered label. RefreshData uses
        /// it only when there is nothing to pay.
        /// </summary>
        private Controls.GridRadius CreateDesignGridRadiusNotHave()
        {
            var grid = new Controls.GridRadius
            {
                BorderColor = Color.White,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8
            };

            // A single-cell grid with a star column and an auto row, so the card's height follows
            // the label.
            Grid main = new Grid()
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition {  Width = new GridLength (1,GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                },
            };

            var labelHasBeSending = new Label
            {
                Text = "ไม่พบรายการที่ต้องชำระ",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,

            };

            main.Children.Add(labelHasBeSending, 0, 0);

            grid.Children.Add(main);

            return grid;
        }

        /// <summary>
        /// Builds a card with three centered lines of text and a blue tappable bar that opens the
        /// recurring credit-card registration in a web view.
        /// </summary>
        private Controls.GridRadius CreateDesignGridRadiusRecurring()
        {
            var grid = new Controls.GridRadius
            {
                BorderColor = Color.White,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8
            };

            Grid main = new Grid()
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition {  Width = new GridLength (1,GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                },
            };

            // The padding of 10 keeps the text and the bar away from the card's rounded border.
            StackLayout st = new StackLayout()
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10)
            };

            st.Children.Add(new Label
            {
                Text = "เพื่อความสะดวกในการชำระเบี้ยงวดถัดไป",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,

            });
            st.Children.Add(new Label
            {
                Text = "ท่านสามารถลงทะเบียนชำระเบี้ยประกัน",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            });
            st.Children.Add(new Label
            {
                Text = "ผ่านบัตรเครดิตได้",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Black,
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            });


            // The bar is a bordered GridRadius filled by a StackLayout of the same color, with
            // vertical padding of 4 around its label.
            var GridPayment = new Controls.GridRadius
            {
                BorderColor = Color.FromHex("#4fc3f7"),
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
                Margin = new Thickness(0, 0, 0, 0)
            };

            var tabPayment = new StackLayout();
            tabPayment.BackgroundColor = Color.FromHex("#4fc3f7");
            tabPayment.Padding = new Thickness(0, 4);
            tabPayment.Children.Add(new Label
            {
                Text = "ชำระผ่านบัตรเครดิต (งวดถัดไป)",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 0),
            });
            GridPayment.Children.Add(tabPayment);

            // This handler also uses FlagClick, so it cannot run while a tab push is in progress.
            GridPayment.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // Passes the recurring URL, the current user id, an encrypted "0" and "RE"
                        // to WebViewLanding, which receives them as given.
                        await Navigation.PushAsync(new WebViewLanding(CustomerApp.PublicClass.publicClassApi.UrlRecurring, CustomerApp.PublicClass.UserId.MyProperty, CustomerApp.PublicClass.publicClassApi.EncryptQueryString("0"), "RE"), false);
                        FlagClick = true;
                    }
                })
            });


            st.Children.Add(GridPayment);


            // The whole StackLayout goes in the grid's single cell at column 0, row 0.
            main.Children.Add(st, 0, 0);

            grid.Children.Add(main);

            return grid;
        }

      


        /// <summary>
        /// Adjusts the layout for the device type once, at construction time.
        /// </summary>
        void Responsive()
        {
            // Only tablets get the fixed height of 55 for SLAdTUp. Phones keep the height set in
            // XAML.
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
            {
                SLAdTUp.HeightRequest = 55;
            }
        }

    }
}
