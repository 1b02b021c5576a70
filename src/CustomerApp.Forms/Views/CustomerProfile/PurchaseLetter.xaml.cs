/*
 * Shows the signed-in user's unit-linked policies as tappable cards and opens a detail page for
 * the chosen policy. Each time the page appears, OnAppearing clears the stack and then either
 * shows a no-connection popup or calls RefreshData. RefreshData posts the user id to the policy
 * service, keeps only entries of product type UNL, and adds one card per policy, or one "not
 * found" card if there are none. A card tap goes through FrameSelect_Clicked, which the FlagClick
 * field guards so that only one navigation runs at a time.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Views.CustomerProfile;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseLetter : ContentPage
    {
        /// <summary>
        /// False while a push to the detail page is in progress, so repeated taps during that await
        /// do not open the detail page more than once; set back to true once the push completes.
        /// </summary>
        bool FlagClick = true;
        public PurchaseLetter()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // The shared main-menu helper returns the model that is stored back into TabMenuModel;
            // the page name and flags are passed through as they stand.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PurchaseLetter", this, true, false, false);
        }

        /// <summary>
        /// Declared async void and not awaited by OnAppearing, so it catches its own exceptions;
        /// the loading popup is hidden in finally whether the request succeeds, returns an error or
        /// throws.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                var paramRequest = new
                {
                    phone_number = UserId.MyProperty
                };

                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetCustomerPolicy/", paramRequest);
                // Invalid JSON makes Parse throw, and a missing "status" or "textError" key gives
                // a null that throws on ToString; both reach the catch and appear as an alert.
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // Newtonsoft renders a JSON boolean true as "True", so this matches a boolean
                    // status as well as the literal string.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // Parsing the string form of "output" works whether the service sends it
                        // as a nested object or as JSON encoded inside a string.
                        var resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        if (resourceSer != null)
                        {
                            var listDoc = new List<ELECTRONIC_DOCUMENT_MODEL>();
                            var resource = resourceSer["CUSTOMER_POLICY_DATA"];
                            // Only UNL entries become cards; for entries typed UNL, other, UNL,
                            // the list holds two models in service order. A missing field throws
                            // before any card is added, so a failed parse leaves the stack empty.
                            for (int i = 0; i < resource.Count(); i++)
                            {
                                if (resource[i]["PRODUCT_TYPE"].ToString() == "UNL")
                                {
                                    var x = new ELECTRONIC_DOCUMENT_MODEL();
                                    x.POLICY = resource[i]["POLICY"].ToString();
                                    x.TITLE = resource[i]["TITLE"].ToString();
                                    x.INFSUMM = resource[i]["SUMM"].ToString();
                                    x.T_PREMIUM = resource[i]["PREMIUM"].ToString();
                                    // The service gives no values for these fields, so they are
                                    // filled with fixed defaults.
                                    x.POL_LT = "0";
                                    x.POL_YR = "0";
                                    x.DESCRIPTION = "";
                                    x.ISU_DT = "";
                                    x.POLICY_ID = resource[i]["POLICY_ID"].ToString();
                                    listDoc.Add(x);
                                }

                            }
                            // Cards are added only after the whole response has been read, so the
                            // stack gets either every card or the single empty-state card.
                            if (listDoc.Count > 0)
                            {
                                foreach (var datas in listDoc)
                                {
                                    MainStack.Children.Add(CreateDesignGridRadius(datas));
                                }
                            }
                            else
                            {
                                MainStack.Children.Add(CreateDesignGridRadiusNotHave());
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        }

                    }
                    else
                    {
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }

            }
            catch (Exception ex)
            {
                // Network and parsing failures are all reported here with the exception's message.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }
        /// <summary>
        /// Builds a two-row card: a blue header holding the policy number and an arrow, and a white
        /// body holding the title. A tap anywhere on the card opens that policy's details.
        /// </summary>
        private GridRadius CreateDesignGridRadius(ELECTRONIC_DOCUMENT_MODEL data)
        {
            var MainGridRadius = new GridRadius
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(5) : new Thickness(0, 0)
            };
            var MainGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition{Width = new GridLength(1,GridUnitType.Star)},
                    new ColumnDefinition{Width = new GridLength(1,GridUnitType.Auto)},
                },
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                }
            };

            var BoxHeader = new BoxView
            {
                BackgroundColor = Color.FromHex("#4fc3f7")
            };
            // Added before the label and image that share row 0, so the grid draws it beneath them
            // as the header background.
            MainGrid.Children.Add(BoxHeader, 0, 0);
            Grid.SetColumnSpan(BoxHeader, 2);
            var LabelTitle = new Label
            {
                Text = $"กรมธรรม์เลขที่ {data.POLICY}",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            MainGrid.Children.Add(LabelTitle, 0, 0);
            MainGrid.Children.Add(new Image
            {
                Source = "ArrowWhite.png",
                HeightRequest = 15,
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }, 1, 0);
            // Each title label pins its own height once laid out; see LabelTitle_SizeChanged.
            LabelTitle.SizeChanged += LabelTitle_SizeChanged;
            StackLayout MainStackFormDetail = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                Children ={
                              new Label{Text = data.TITLE,
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                                        TextColor = Color.FromHex("#0057a8"),
                                        Margin = new Thickness(5,0)
                                       }
                                       
                          },
            };
          
            MainGrid.Children.Add(MainStackFormDetail, 0, 1);
            Grid.SetColumnSpan(MainStackFormDetail, 2);

            MainGridRadius.Children.Add(MainGrid);
            var TapSelect = new TapGestureRecognizer();
            // The lambda captures this card's model, so every card opens its own policy.
            TapSelect.Tapped += (s, e) => FrameSelect_Clicked(data);
            MainGridRadius.GestureRecognizers.Add(TapSelect);
            return MainGridRadius;
        }
        /// <summary>
        /// Empty-state card with a single centred message, used when the response holds no UNL
        /// policies; it has no tap handler.
        /// </summary>
        private GridRadius CreateDesignGridRadiusNotHave()
        {
            var MainGridRadius = new GridRadius
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.White,
                BorderWidth = 2,
                RoundedCornerRadius = 8
            };
            var MainGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = Color.White,
                ColumnDefinitions = {
                    new ColumnDefinition{Width = new GridLength(1,GridUnitType.Star)},
                },
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                }
            };
            MainGrid.Children.Add(new Label
            {
                Text = $"ไม่พบข้อมูล รายงานการซื้อขายหน่วยลงทุน",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            }, 0, 0);
            MainGridRadius.Children.Add(MainGrid);
            return MainGridRadius;
        }
        /// <summary>
        /// Copies the measured height into HeightRequest on each size change, so the requested
        /// height follows the last height the layout produced.
        /// </summary>
        private void LabelTitle_SizeChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;
            label.HeightRequest = label.Height;
        }
        /// <summary>
        /// Async void tap handler; the flag stays false for as long as PushAsync is awaited, and
        /// taps during that time are ignored.
        /// </summary>
        private async void FrameSelect_Clicked(ELECTRONIC_DOCUMENT_MODEL policyData)
        {
            if(FlagClick)
            {
                FlagClick = false;
                // The detail page gets the model built from the response and is pushed without
                // animation.
                await Navigation.PushAsync(new PurchaseLetterDetail(policyData), false);
                FlagClick = true;
            }
     
        }

        /// <summary>
        /// Runs on every appearance, including the return from the detail page. Because RefreshData
        /// only appends, the stack is cleared first so cards are not duplicated.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();


            if (MainStack.Children != null)
            {
                MainStack.Children.Clear();
            }
            // Without a connection the popup is shown and nothing is loaded, so the page stays
            // blank until it appears again.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                FunctionLogin function = new FunctionLogin();
                // Both branches call RefreshData, so the result of ShowNavigationLogin does not
                // decide whether data loads; the call still runs for any work it does itself.
                if (function.ShowNavigationLogin(Navigation))
                {
                    // Not awaited, so OnAppearing returns before the data arrives and the cards
                    // are added later, on completion.
                    RefreshData();
                }
                else
                {
                    RefreshData();
                }
            }
        }
    }
}
