/*
 * Shows the signed-in user's electronic loan contract documents as a vertical list of tappable
 * cards, and opens a detail page for the card that is tapped. Each time the page appears,
 * OnAppearing clears MainStack, checks the connection and login, and then calls RefreshData.
 * RefreshData posts the user id to the service, parses the JSON reply and adds one card per
 * document, or a single placeholder card when there are none. FlagClick is shared between taps so
 * that a second tap cannot push another detail page while a push is still in progress.
 */
using System;
using System.Collections.Generic;
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using RestSharp;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Xamarin.Forms.Xaml;
namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EloneContract : ContentPage
    {
        /// <summary>
        /// Tap guard: it is true when a card may open its detail page, and false while that push is
        /// being awaited.
        /// </summary>
        Boolean FlagClick = true;
        public EloneContract()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Keeps the menu model returned by SetResposiveMainMenu, which is given this page, its
            // navigation and the page name "EloneContract".
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "EloneContract", this, true, false, false);
        }
        /// <summary>
        /// Declared async void, so callers cannot await it. Every error is handled inside, and the
        /// loading popup is hidden in finally on every path, success or failure.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // The request body carries only the user id, read from UserId.MyProperty.
                var paramRequest = new
                {
                    Id = UserId.MyProperty
                };
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetEloneDocument/", paramRequest);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // Newtonsoft renders a JSON boolean true as the string "True", so a reply of
                    // {"status": true} passes this test.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            // "output" holds the document list as text. The method deserializes it
                            // only when the text contains both field names, POLICY and POLICY_ID.
                            // For example, an output of "[]" fails this check and falls to the
                            // empty-list branch below.
                            if (jsonDoc["output"].ToString().Contains("POLICY") && jsonDoc["output"].ToString().Contains("POLICY_ID"))
                            {
                                List<ELECTRONIC_DOCUMENT_MODEL> listDoc = new List<ELECTRONIC_DOCUMENT_MODEL>();
                                listDoc = JsonConvert.DeserializeObject<List<ELECTRONIC_DOCUMENT_MODEL>>(jsonDoc["output"].ToString());
                                // A list that deserializes but holds no items gets the same
                                // placeholder card as an output of "[]".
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
                            else if (jsonDoc["output"].ToString().Contains("[]"))
                            {
                                MainStack.Children.Add(CreateDesignGridRadiusNotHave());
                            }
                            else
                            {
                                // Output that is neither a document list nor "[]" shows an alert,
                                // then leaves this page without animation.
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                                await Navigation.PopAsync(false);
                            }
                        }
                        else
                        {
                            // When output is blank, the server's textError is appended to the
                            // alert, and the page stays open.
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
                // Failures in the request, in parsing or in deserialization all end up here, and
                // their message is shown.
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }
        /// <summary>
        /// Builds one card with a two-row grid. The header row holds a light-blue box across both
        /// columns, the policy number in column 0 and an arrow in column 1. The body row is a white
        /// stack that shows the document title.
        /// </summary>
        private GridRadius CreateDesignGridRadius(ELECTRONIC_DOCUMENT_MODEL data)
        {
            var boxBank = new GridRadius
            {
                BorderColor = Color.Transparent,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(5) : (Thickness)0
            };
            Grid GridDataset = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            GridDataset.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            GridDataset.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            GridDataset.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            GridDataset.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            BoxView BoxHistory = new BoxView
            {
                BackgroundColor = Color.FromHex("#4fc3f7"),
            };
            // The box is added before the label and the arrow in the same cell, so it draws behind
            // them as the header background.
            GridDataset.Children.Add(BoxHistory,0,0);
            // Spanning both columns lets the blue background reach under the arrow column too.
            Grid.SetColumnSpan(BoxHistory,2);
            Label LabelDate = new Label
            {
                Text = "กรมธรรม์เลขที่ " + data.POLICY,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            GridDataset.Children.Add(LabelDate, 0, 0);
            GridDataset.Children.Add(new Image
            {
                Source = ImageSource.FromFile("ArrowWhite.png"),
                HeightRequest = 15,
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }, 1, 0);

            // When the label's size changes, its measured height is copied into HeightRequest.
            LabelDate.SizeChanged += LabelTitle_SizeChanged;

            StackLayout StackBox = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White
            };
            StackBox.Children.Add(new Label
            {
                Text = data.TITLE,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(5, 0)
            });
            GridDataset.Children.Add(StackBox, 0, 1);
            Grid.SetColumnSpan(StackBox, 2);

            boxBank.Children.Add(GridDataset);
            var tapGesture = new TapGestureRecognizer();
            // The lambda captures this card's data, so each card opens its own document.
            tapGesture.Tapped += (s, e) => FrameSelect_Clicked(data);
            boxBank.GestureRecognizers.Add(tapGesture);

            return boxBank;
        }
        /// <summary>
        /// Builds the card for the no-documents case: a white grid with a single centered label. It
        /// has no tap gesture.
        /// </summary>
        private GridRadius CreateDesignGridRadiusNotHave()
        {
            var boxBank = new GridRadius
            {
                BorderColor = Color.White,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8
            };
            Grid GridDataset = new Grid
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            GridDataset.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            GridDataset.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            GridDataset.Children.Add(new Label
            {
                Text = "ไม่พบรายการสัญญาเงินกู้อิเล็กทรอนิกส์",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 0, 0);
            boxBank.Children.Add(GridDataset);

            return boxBank;
        }
        /// <summary>
        /// Pins the label's requested height to its current rendered height. The sender is expected
        /// to be a Label.
        /// </summary>
        private void LabelTitle_SizeChanged(object sender, EventArgs e)
        {
            var Lbl = sender as Label;
            Lbl.HeightRequest = Lbl.Height;
        }
        /// <summary>
        /// FlagClick goes back to true once PushAsync completes, which is when the push finishes,
        /// not when the detail page is closed.
        /// </summary>
        private async void FrameSelect_Clicked(ELECTRONIC_DOCUMENT_MODEL policyData)
        {
            if(FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new ElectronicContractDetail(policyData), false);
                FlagClick = true;
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the stack first stops cards from piling up each time the page reappears and
            // reloads.
            if (MainStack.Children != null)
            {
                MainStack.Children.Clear();
            }
            // With no connection, a popup is shown and no data is loaded.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                FunctionLogin function = new FunctionLogin();
                // Data loads only when ShowNavigationLogin, which is given this page's navigation,
                // returns true.
                if (function.ShowNavigationLogin(Navigation))
                    RefreshData();
            }
        }

        /// <summary>
        /// Does nothing beyond calling the base implementation.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
