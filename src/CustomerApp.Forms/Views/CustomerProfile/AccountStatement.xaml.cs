/*
 * Loads the signed-in customer's policies from a web service and keeps only the entries whose
 * PRODUCT_TYPE is "UNL". It builds one tappable card per policy in MainStack, or a single
 * placeholder card when nothing matches. OnAppearing clears MainStack and, when a connection is
 * available, calls RefreshData, so the list is rebuilt each time the page appears. A tap on a card
 * goes through FrameSelect_Clicked, which uses the FlagClick field to ignore taps while a push to
 * AccountStatementDetail is still running. Failures in the request or the parsing show an alert,
 * and the loading popup is always hidden afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.PublicClass;
using CustomerApp.Controls;
using CustomerApp.Model;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountStatement : ContentPage
    {
        /// <summary>
        /// Tap gate for FrameSelect_Clicked. True means a tap may navigate; it is false only while
        /// a detail page push is awaited.
        /// </summary>
        private bool FlagClick = true;
        public AccountStatement()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // Passes the page name and instance to the shared menu builder and stores the menu
            // model it returns back into TabMenuModel.
            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "AccountStatement", this, true);
        }

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        async void RefreshData()
        {
            // RefreshData is async void, so OnAppearing cannot await it. Any exception therefore
            // has to be caught here and shown as an alert rather than left to escape.
            try
            {
                // The popup is shown before the request starts, and the finally block hides it on
                // every path, including thrown exceptions.
                await PopupExtension.ShowLoading();
                var paramRequest = new
                {
                    customer_id = PublicClass.UserId.MyProperty
                };
                // The request body carries only the customer id. The reply is JSON text that is
                // read below for its status, output and textError fields.
                string jsonDocs = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/GetCustomerPolicy/", paramRequest);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // Comparing against "True" works for a JSON boolean true, which Newtonsoft's
                    // ToString renders as "True", and also for the literal string "True".
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // Parsing output.ToString() handles output both as a nested object, whose
                        // ToString is JSON text, and as a string that contains JSON.
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        if (resourceSer != null)
                        {
                            List<ELECTRONIC_DOCUMENT_MODEL> listDoc = new List<ELECTRONIC_DOCUMENT_MODEL>();
                            // CUSTOMER_POLICY_DATA is expected to be an array. If it is missing,
                            // resource is null, Count() throws, and the catch block shows that
                            // message.
                            var resource = resourceSer["CUSTOMER_POLICY_DATA"];
                            for (int i = 0; i < resource.Count(); i++)
                            {
                                // Only "UNL" entries become cards. For example, three entries
                                // typed UNL, X, UNL produce two cards in that order.
                                if (resource[i]["PRODUCT_TYPE"].ToString() == "UNL")
                                {
                                    ELECTRONIC_DOCUMENT_MODEL policy = new ELECTRONIC_DOCUMENT_MODEL();
                                    policy.POLICY = resource[i]["POLICY"].ToString();
                                    policy.TITLE = resource[i]["TITLE"].ToString();
                                    policy.INFSUMM = resource[i]["SUMM"].ToString();
                                    policy.T_PREMIUM = resource[i]["PREMIUM"].ToString();
                                    // The response does not supply these fields, so they get fixed
                                    // defaults instead of staying null when the model is passed to
                                    // the detail page.
                                    policy.POL_LT = "0";
                                    policy.POL_YR = "0";
                                    policy.DESCRIPTION = "";
                                    policy.ISU_DT = "";
                                    policy.POLICY_ID = resource[i]["POLICY_ID"].ToString();
                                    listDoc.Add(policy);
                                }
                            }
                            // An empty filtered list, whether from no data or no "UNL" entries,
                            // shows one placeholder card instead.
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
                            // textError is appended directly after the fixed prefix with no
                            // separator. It throws if the field is absent, and the catch block
                            // then shows that message.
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
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
                // Runs after the alerts above have been dismissed, because each DisplayAlert is
                // awaited first.
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Creates the design grid radius.
        /// </summary>
        /// <returns>The design grid radius.</returns>
        private GridRadius CreateDesignGridRadius(ELECTRONIC_DOCUMENT_MODEL data)
        {
            // Outer rounded container for one policy card. It gets a 5-unit margin only on
            // tablets; on phones the margin is zero.
            GridRadius gridMain = new GridRadius
            {
                BorderColor = Color.Transparent,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
                Margin = (Device.Idiom == TargetIdiom.Tablet) ? new Thickness(5) : (Thickness)0
            };

            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // The star column takes the remaining width for the title, and the auto column is
            // sized to fit the arrow image.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // The blue BoxView fills row 0 across both columns as the header background. It is
            // added before the label and arrow so that those draw on top of it.
            var topDetail = new BoxView { BackgroundColor = Color.FromHex("#4fc3f7") };
            grid.Children.Add(topDetail, 0, 0);
            Grid.SetColumnSpan(topDetail, 2);

            var labelTitle = new Label
            {
                Text = "กรมธรรม์เลขที่ " + data.POLICY,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                Margin = (Device.Idiom == TargetIdiom.Tablet) ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The label sits only in column 0, so long policy numbers stop before the arrow column
            // instead of running under it.
            grid.Children.Add(labelTitle, 0, 0);

            grid.Children.Add(new Image
            {
                Source = ImageSource.FromFile("ArrowWhite.png"),
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 15,
                VerticalOptions = LayoutOptions.Center
            }, 1, 0);

            // Each header label gets this handler, which fixes its height to the height it
            // measured.
            labelTitle.SizeChanged += LabelTitle_SizeChanged;

            var bottomDetail = new StackLayout
            {
                Padding = 10,
                BackgroundColor = Color.White,
                Children = {
                    new Label {
                        Text = data.TITLE,
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.FromHex("#0057a8"),
                        Margin = new Thickness(5,0)
                    }
                }
            };
            // Row 1 spans both columns and holds the white body with the policy TITLE.
            grid.Children.Add(bottomDetail, 0, 1);
            Grid.SetColumnSpan(bottomDetail, 2);

            gridMain.Children.Add(grid);

            // The tap recognizer is attached to the whole card. The lambda captures data, so each
            // card opens its own policy.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                FrameSelect_Clicked(data);
            };
            gridMain.GestureRecognizers.Add(tapGestureRecognizer);

            return gridMain;
        }

        /// <summary>
        /// Creates the design grid radius not have.
        /// </summary>
        /// <returns>The design grid radius not have.</returns>
        private GridRadius CreateDesignGridRadiusNotHave()
        {
            // The placeholder card has no gesture recognizer, so tapping it does nothing.
            GridRadius gridMain = new GridRadius
            {
                BorderColor = Color.White,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8
            };

            Grid grid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            var labelTitle = new Label
            {
                Text = "ไม่พบข้อมูล รายงานสถานะทางการเงิน",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            grid.Children.Add(labelTitle, 0, 0);

            gridMain.Children.Add(grid);

            return gridMain;
        }

        /// <summary>
        /// Labels the title size changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void LabelTitle_SizeChanged(object sender, EventArgs e)
        {
            var labelSend = sender as Label;
            // Copies the laid-out height into HeightRequest, which pins the label to the size it
            // measured.
            labelSend.HeightRequest = labelSend.Height;
        }

        /// <summary>
        /// Frames the select clicked.
        /// </summary>
        /// <param name="policyData">Policy data.</param>
        private async void FrameSelect_Clicked(ELECTRONIC_DOCUMENT_MODEL policyData)
        {
            // While a push is awaited the flag is false, so quick repeated taps open only one
            // detail page.
            if (FlagClick)
            {
                FlagClick = false;
                // The push has animation turned off. The flag is reset only after PushAsync
                // completes.
                await Navigation.PushAsync(new AccountStatementDetail(policyData), false);
                FlagClick = true;
            }
        }

        /// <summary>
        /// Ons the appearing.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing before reloading stops cards from being duplicated when the page reappears,
            // for example after returning from the detail page.
            if (MainStack.Children != null)
            {
                MainStack.Children.Clear();
            }

            // With no connection, only the internet popup is pushed. No data is loaded, so
            // MainStack stays empty.
            if (PublicClass.publicClassApi.CheckConnect() == false)
            {
                await this.Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                FunctionLogin function = new FunctionLogin();
                // ShowNavigationLogin is called with this page's Navigation, and RefreshData runs
                // in both branches whatever it returns.
                if (function.ShowNavigationLogin(this.Navigation))
                {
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
