/*
 * Shows a numbered list of send dates for one history item fetched from a web service. The page
 * stores the request payload passed to its constructor. Each time the page appears, it checks
 * connectivity and a login check from FunctionLogin, then RefreshData posts that payload and
 * parses the JSON reply. It adds one row per record through CreateStackLayout. A loading popup
 * surrounds the request and is hidden in the finally block whether the call succeeds or throws.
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
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElectronicContractDetailView : ContentPage
    {
        /// <summary>
        /// Request payload posted unchanged to the detail endpoint. Only the data constructor sets
        /// it, so the parameterless constructor leaves it null.
        /// </summary>
        object objHistoryView;
        public ElectronicContractDetailView()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Both constructors build the same responsive tab menu under the key
            // "ElectronicContractDetail". The data constructor differs only in storing the payload
            // first.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "ElectronicContractDetail", this, true, false, false);
        }

        public ElectronicContractDetailView(object data)
        {
            InitializeComponent();
            objHistoryView = data;
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "ElectronicContractDetail", this, true, false, false);
        }
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                // Clearing before the request means a repeated appearance replaces the earlier
                // rows instead of appending to them.
                stackMain.Children.Clear();

                var paramRequest = objHistoryView;

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetDowloadHistoryDetail/", paramRequest);

                var jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // Status is compared as text, so only the exact string "True" counts as
                    // success. A missing status key throws and ends in the catch alert.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            // The output is checked as raw text for both field names before it is
                            // deserialized, so its shape is only sniffed, not validated.
                            if (jsonDoc["output"].ToString().Contains("SENDDATE") &&
                               jsonDoc["output"].ToString().Contains("SEND_TYPE"))
                            {
                                var listDoc = new List<EDOCUMENT_DOWNLOAD_HIS_MODEL>();
                                listDoc = JsonConvert.DeserializeObject<List<EDOCUMENT_DOWNLOAD_HIS_MODEL>>(jsonDoc["output"].ToString());

                                if (listDoc.Count > 0)
                                {
                                    stackMain.Children.Clear();

                                    // Row numbers are 1-based in list order; for example, three
                                    // records are labelled 1, 2 and 3.
                                    var i = 1;
                                    foreach (var datas in listDoc)
                                    {
                                        stackMain.Children.Add(CreateStackLayout(datas,i));
                                        i++;
                                    }
                                }
                            }
                            else if (jsonDoc["output"].ToString().Contains("[]"))
                            {

                            }
                            else
                            {
                                // Any other non-blank output is treated as a failure: after the
                                // alert the page is popped without animation.
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");

                                await Navigation.PopAsync(false);
                            }

                        }
                        else
                        {
                            // Blank output on a successful status, like a non-True status below,
                            // shows the server's textError after the error prefix.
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
                // Exceptions from the request, JSON parsing or deserialization are shown with
                // their message. The loading popup is still hidden afterwards.
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds one row as a grid of two equal star columns and a single auto-height row. The
        /// number goes in column 0 and SENDDATE in column 1, both centred and styled with
        /// labelHeaderStyle. Tablets get 5 units of vertical margin and other idioms none. The grid
        /// is wrapped in the outer StackLayout that is returned.
        /// </summary>
        StackLayout CreateStackLayout(EDOCUMENT_DOWNLOAD_HIS_MODEL data, int num)
        {
            StackLayout SLOuter = new StackLayout();

            Grid grid = new Grid
            {
                RowSpacing = 10,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                ColumnDefinitions =
                        {
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                        },
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        },
            };
            SLOuter.Children.Add(grid);

            Label LbNum = new Label
            {
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5) : new Thickness(10, 0),
                Text = num.ToString(),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            grid.Children.Add(LbNum, 0, 0);


            Label LbDate = new Label
            {
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5) : new Thickness(10, 0),
                Text = data.SENDDATE,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            grid.Children.Add(LbDate, 1, 0);

            return SLOuter;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // With no connection, only the offline popup is shown and no data is requested.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true); //PopUp เน็ตไม่ได้
            }
            else
            {
                FunctionLogin function = new FunctionLogin();
                // Data loads only when ShowNavigationLogin returns true. RefreshData is not
                // awaited, so OnAppearing returns while the request is still running.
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
