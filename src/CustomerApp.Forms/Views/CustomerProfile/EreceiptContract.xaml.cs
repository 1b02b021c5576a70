/*
 * Shows the user's electronic receipt documents as a list of tappable cards. Each time the page
 * appears, OnAppearing clears MainStack, checks connectivity and the login check, then starts
 * RefreshData. RefreshData posts the user id to the service and parses the JSON reply. It then
 * adds one card per document, or a single not-found card, or shows an alert. Tapping a card pushes
 * EreceiptContractDetail for that document, and FlagClick stops a second push while one is in
 * progress.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EreceiptContract : ContentPage
    {
        /// <summary>
        /// Starts true. FrameSelect_Clicked clears it while a detail page is being pushed, so
        /// repeated taps during that await push only one page.
        /// </summary>
        private bool FlagClick = true;

        public EreceiptContract()
        {
            InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // The helper receives the current TabMenuModel, Navigation, the "ElectronicContract"
            // key and this page, and whatever it returns replaces TabMenuModel.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "ElectronicContract", this, true, false, false);
        }

        /// <summary>
        /// async void with its own catch. OnAppearing does not await it, so cards are added after
        /// OnAppearing has returned.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                // The finally block hides this loading popup on every path, including the alert
                // branches and any exception.
                await PopupExtension.ShowLoading();

                BaseParameters<string> paramRequest = new BaseParameters<string>(UserId.MyProperty);

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetEreceiptDocument/", paramRequest);
                // Invalid JSON makes Parse throw, and the catch block below shows the exception
                // message in an alert.
                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // The status token is compared as text. A JSON boolean true renders as "True",
                    // so a false or any other value takes the error alert with textError.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            // The branch is chosen by substring tests on the raw output text. For
                            // example, output [{"POLICY":"A1","POLICY_ID":5,...}] is deserialized
                            // into cards. Output "[]" shows the not-found card. Any other text
                            // shows an alert and leaves the page.
                            if (jsonDoc["output"].ToString().Contains("POLICY") && jsonDoc["output"].ToString().Contains("POLICY_ID"))
                            {
                                List<ELECTRONIC_DOCUMENT_MODEL> listDoc = new List<ELECTRONIC_DOCUMENT_MODEL>();

                                listDoc = JsonConvert.DeserializeObject<List<ELECTRONIC_DOCUMENT_MODEL>>(jsonDoc["output"].ToString());

                                // Guards an empty deserialized list, which gets the not-found card
                                // instead.
                                if(listDoc.Count > 0)
                                {
                                    foreach(ELECTRONIC_DOCUMENT_MODEL datas in listDoc)
                                    {
                                        // Cards are appended in the order the service returned
                                        // them.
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
                                // Pops this page without animation once the user dismisses the
                                // alert.
                                await Navigation.PopAsync(false);
                            }
                        }
                        else
                        {
                            // If textError is absent, indexing gives null and ToString throws,
                            // which lands in the catch block.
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
                // Any exception from the request, parsing or deserialization surfaces here as its
                // message.
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }


        /// <summary>
        /// Builds a two-row, two-column card. The header row has a blue BoxView spanning both
        /// columns, behind the policy-number label in column 0 and the arrow in column 1. The body
        /// row spans both columns and shows TITLE. The tap handler captures this card's data.
        /// </summary>
        private Controls.GridRadius CreateDesignGridRadius(ELECTRONIC_DOCUMENT_MODEL data)
        {
            Controls.GridRadius cell = new Controls.GridRadius
            {
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(5) : 0
            };

            var cellStack = new Grid() { ColumnSpacing = 0, RowSpacing = 0 };
            cellStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            cellStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            cellStack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            cellStack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            var titleRowBackground = new BoxView { BackgroundColor = Color.FromHex("#4fc3f7") };
            cellStack.Children.Add(titleRowBackground, 0, 0);
            // The span makes the blue background run under the arrow column as well as the title.
            Grid.SetColumnSpan(titleRowBackground, 2);

            var titleRow = new Label
            {
                Text = "กรมธรรม์เลขที่ " + data.POLICY,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            cellStack.Children.Add(titleRow, 0, 0);

            var arrowIcon = new Image
            {
                Source = ImageSource.FromFile("ArrowWhite.png"),
                HeightRequest = 15,
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            cellStack.Children.Add(arrowIcon, 1, 0);

            // Each size change of the header label feeds back into its HeightRequest.
            titleRow.SizeChanged += LabelTitle_SizeChanged;

            StackLayout stack_tieam_ncb = new StackLayout()
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                Children =
                {
                    new Label()
                    {
                        Text = data.TITLE,
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.FromHex("#0057a8"),
                        Margin = new Thickness(5,0)
                    },
                }
            };
            // Placed in row 1, below the header, and spanned across both columns like the header
            // background.
            cellStack.Children.Add(stack_tieam_ncb, 0, 1);
            Grid.SetColumnSpan(stack_tieam_ncb, 2);

            cell.Children.Add(cellStack);

            TapGestureRecognizer frameSelect = new TapGestureRecognizer();
            // The lambda closes over this card's data, so each card opens its own document.
            frameSelect.Tapped += (s, e) => FrameSelect_Clicked(data);
            cell.GestureRecognizers.Add(frameSelect);

            return cell;
        }


        /// <summary>
        /// A single white row with a centered message, used both for an empty list and for "[]"
        /// output. It has no tap handler.
        /// </summary>
        private Controls.GridRadius CreateDesignGridRadiusNotHave()
        {
            Controls.GridRadius cell = new Controls.GridRadius
            {
                BorderColor = Color.White,
                BackgroundColor = Color.Transparent,
                BorderWidth = 2,
                RoundedCornerRadius = 8
            };

            var cellStack = new Grid() { BackgroundColor = Color.White, ColumnSpacing = 0, RowSpacing = 0 };
            cellStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            cellStack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            cellStack.Children.Add(new Label()
            {
                Text = "ไม่พบข้อมูล ใบเสร็จรับเงินอิเล็กทรอนิกส์",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 0, 0);

            cell.Children.Add(cellStack);

            return cell;
        }


        /// <summary>
        /// Copies the label's rendered height into HeightRequest, so later layouts request the size
        /// the label last measured.
        /// </summary>
        private void LabelTitle_SizeChanged(object sender, EventArgs e)
        {
            var lbl = sender as Label;
            lbl.HeightRequest = lbl.Height;
        }



        private async void FrameSelect_Clicked(ELECTRONIC_DOCUMENT_MODEL policyData)
        {
            if (FlagClick)
            {
                FlagClick = false;

                // FlagClick is restored only after PushAsync completes, which blocks taps made
                // during the navigation.
                await Navigation.PushAsync(new EreceiptContractDetail(policyData), false);

                FlagClick = true;
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs again on return from the detail page, so clearing here keeps cards
            // from being added twice.
            if (MainStack.Children != null)
            {
                MainStack.Children.Clear();
            }

            // When offline, a popup is shown and loading is skipped, so the list stays empty until
            // the page appears again.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }

            FunctionLogin function = new FunctionLogin();
            // RefreshData runs only when ShowNavigationLogin returns true.
            if (function.ShowNavigationLogin(Navigation))
                RefreshData();
        }

        /// <summary>
        /// Only calls the base implementation.
        /// </summary>
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
