/*
 * Lists the signed-in user's electronic contracts as tappable cards and opens a detail page for
 * the one tapped. Each time the page appears, OnAppearing clears the list and checks connectivity
 * and login. It then calls RefreshData, which posts the user id to the document service and parses
 * the JSON reply. RefreshData adds one CreateDesignGridRadius card per returned
 * ELECTRONIC_DOCUMENT_MODEL, or a single placeholder card when the list is empty. Tapping a card
 * runs FrameSelect_Clicked, which pushes ElectronicContractDetail, with FlagClick blocking a
 * second push while one is in progress.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElectronicContract : ContentPage
    {
        /// <summary>
        /// True while no detail push is running; FrameSelect_Clicked clears it before PushAsync and
        /// sets it again after, so quick repeated taps open only one page.
        /// </summary>
        private bool FlagClick = true;

        public ElectronicContract()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            // The returned menu model is assigned back to TabMenuModel, and the call passes this
            // page's own name and instance.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "ElectronicContract", this, true, false);
        }

        /// <summary>
        /// The reply handling works like this: status "True" with output naming both "POLICY" and
        /// "POLICY_ID" is read as a document list, and output containing "[]" means no documents.
        /// Any other non-blank output alerts and leaves the page. A non-"True" status or blank
        /// output alerts with textError, and any exception (network, parse, missing key) is shown
        /// by message.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                // Shown before the request; the finally block hides it on every path, including
                // after an exception.
                await Utilitys.Extensions.PopupExtension.ShowLoading();
                BaseParameters<string> paramRequest = new BaseParameters<string>(UserId.MyProperty);

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetElectronicDocument/", paramRequest);

                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    { 
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            // This is a substring test, not a parse: output like
                            // [{"POLICY":"A1","POLICY_ID":...}] passes, while an empty array "[]"
                            // fails here and reaches the next branch.
                            if (jsonDoc["output"].ToString().Contains("POLICY") && jsonDoc["output"].ToString().Contains("POLICY_ID"))
                            {
                                List<ELECTRONIC_DOCUMENT_MODEL> listDoc = new List<ELECTRONIC_DOCUMENT_MODEL>();
                                listDoc = JsonConvert.DeserializeObject<List<ELECTRONIC_DOCUMENT_MODEL>>(jsonDoc["output"].ToString());


                                // A list that deserializes to zero items still gets the
                                // placeholder card, the same as the "[]" branch.
                                if (listDoc.Count > 0)
                                {
                                    foreach (ELECTRONIC_DOCUMENT_MODEL datas in listDoc)
                                    {
                                        MainStack.Children.Add(CreateDesignGridRadius(datas));
                                    }
                                }
                                else
                                { 
                                    MainStack.Children.Add(CreateDesignGridRadiusNotHave());
                                }
                            }
                            else if (jsonDoc["output"].ToString().Contains("[]"))
                            {
                                MainStack.Children.Add(CreateDesignGridRadiusNotHave());
                            }
                            else
                            {
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                                // Pops without animation after the alert is dismissed, so the user
                                // is not left on an empty list.
                                await Navigation.PopAsync(false);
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
            catch (Exception e)
            {
                await DisplayAlert("แจ้งเตือน", e.Message, "OK");
            }
            finally
            {
                await Utilitys.Extensions.PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds a card on a two-column grid, a star-width column for text and an auto-width
        /// column for an arrow, with two auto-height rows. Row 0 is a colored header with the
        /// policy number and arrow; row 1 is a white body with the document TITLE.
        /// </summary>
        private Controls.GridRadius CreateDesignGridRadius(ELECTRONIC_DOCUMENT_MODEL data)
        {
            Controls.GridRadius box = new Controls.GridRadius
            {
                BorderColor = Color.Transparent,
                BorderWidth = 2,

            };

            box.BackgroundColor = Color.Transparent;
            box.RoundedCornerRadius = 8;
            // Tablets get a 5-unit margin around each card; other devices get none.
            box.Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(5) : 0;
            {
                var topLeftLayout = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                topLeftLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                topLeftLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                topLeftLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                topLeftLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });


                var BoxViewHead = new BoxView
                {
                    BackgroundColor = Color.FromHex("#4fc3f7")
                };

                topLeftLayout.Children.Add(BoxViewHead, 0, 0);
                // Spanning both columns lets the header color also sit behind the arrow in column
                // 1.
                Grid.SetColumnSpan(BoxViewHead, 2);

                Label labelHeadContract = new Label
                {
                    Text = "กรมธรรม์เลขที่ " + data.POLICY,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.White,
                    Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                // Added to the same cell as the BoxView after it, so the label is drawn over the
                // colored strip.
                topLeftLayout.Children.Add(labelHeadContract, 0, 0);


                topLeftLayout.Children.Add(new Image
                {
                    HeightRequest = 15,
                    Source = ImageSource.FromFile("ArrowWhite.png"),
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }, 1, 0);

                // Pins the header label's height to its measured size each time it changes; see
                // LabelTitle_SizeChanged.
                labelHeadContract.SizeChanged += LabelTitle_SizeChanged;

                StackLayout stackBody = new StackLayout
                {
                    Padding = new Thickness(10),
                    BackgroundColor = Color.White,
                    Children =
                    {
                        new Label {Text = data.TITLE, Style = (Style)Application.Current.Resources["labelHeaderStyle"], TextColor = Color.FromHex("#0057a8"), Margin = new Thickness(5,0) },
                    }
                };

                topLeftLayout.Children.Add(stackBody, 0, 1);
                Grid.SetColumnSpan(stackBody, 2);

                box.Children.Add(topLeftLayout);
            }

            var tapGestured = new TapGestureRecognizer();
            // The lambda captures this card's data, so each card opens its own document rather
            // than the last one built.
            tapGestured.Tapped += (s, e) => FrameSelect_Clicked(data);
            box.GestureRecognizers.Add(tapGestured);

            return box;
        }

        /// <summary>
        /// Builds the placeholder card: a single white full-width cell holding a centered fixed
        /// message, with no tap handler.
        /// </summary>
        private Controls.GridRadius CreateDesignGridRadiusNotHave()
        {
            Controls.GridRadius box = new Controls.GridRadius
            {
                BorderColor = Color.White,
                BorderWidth = 2,

            };

            box.BackgroundColor = Color.Transparent;
            box.RoundedCornerRadius = 8;
            {
                var topLeftLayout = new Grid { BackgroundColor = Color.White, ColumnSpacing = 0, RowSpacing = 0 };
                topLeftLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                topLeftLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                Label labelHeadContract = new Label
                {
                    Text = "ไม่พบข้อมูล สัญญาอิเล็กทรอนิกส์",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                topLeftLayout.Children.Add(labelHeadContract, 0, 0);

                box.Children.Add(topLeftLayout);
            }

            return box;
        }

        /// <summary>
        /// Copies the label's measured Height into HeightRequest, so the label keeps requesting the
        /// last size it was laid out at. It is only subscribed on Labels, so the as-cast has a
        /// Label to work with here.
        /// </summary>
        private void LabelTitle_SizeChanged(object sender, EventArgs e)
        {
            var label = sender as Label;
            label.HeightRequest = label.Height;
        }

        private async void FrameSelect_Clicked(ELECTRONIC_DOCUMENT_MODEL policyData)
        {
            // While a push is awaited this is false, so a second tap in that window does nothing.
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new ElectronicContractDetail(policyData), false);
                FlagClick = true;
            }
        }
        
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (MainStack.Children != null)
            {
                // RefreshData only appends cards, so clearing here keeps cards from doubling when
                // the page reappears, for example after returning from the detail page.
                MainStack.Children.Clear();
            }

            if (!publicClassApi.CheckConnect())
            {
                // When offline, only the connection popup is shown and no data is fetched, so the
                // list stays empty.
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                FunctionLogin function = new FunctionLogin();
                // RefreshData runs only when ShowNavigationLogin returns true. Because it is async
                // void and not awaited, OnAppearing returns while the fetch is still running.
                if (function.ShowNavigationLogin(Navigation))
                    RefreshData();
            }
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
