/*
 * Shows a contract's benefit detail lines for one plan and sum value as a two-column list. The
 * constructor stores both values and sets the header. Each time the page appears, OnAppearing
 * checks the connection and login, then starts RefreshData. RefreshData posts the encrypted
 * values, turns the returned JSON into models sorted by print sequence and passes them to
 * DisplayData. DisplayData rebuilds MainGrid from scratch, so a reload replaces the rows instead
 * of adding to them, and a loading popup covers the request until it finishes or fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Json;

using System.Xml.Serialization;
using ZXing;
using ZXing.Common;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.PublicClass;
using CustomerApp.Model;
using CustomerApp.Controller;
using CustomerApp.Utilitys.Extensions;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class BenefitDetailPromise : ContentPage
    {
        bool FlagClick = true;
        /// <summary>
        /// Set once in the constructor and sent encrypted as parameter p on every refresh.
        /// </summary>
        string _RDPLAN_ID;
        /// <summary>
        /// Set once in the constructor and sent encrypted as parameter p2.
        /// </summary>
        string _SUMM;
        public BenefitDetailPromise(string RDPLAN_ID, string SUMM, string Title)
        {
            InitializeComponent();
            _RDPLAN_ID = RDPLAN_ID;
            _SUMM = SUMM;
            // Keeps the page content inside the iOS safe area.
            iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "BenefitDetailPromise", this, true, false, false);

            txtHeader.Text = Title;
        }

        /// <summary>
        /// This is async void and is not awaited, so every failure has to be caught here; otherwise
        /// it would escape into the UI thread.
        /// </summary>
        async void RefreshData()
        {
            try
            {
                // Waiting Popup
                await PopupExtension.ShowLoading();

                // Both values are encrypted before they are put in the anonymous body object.
                var paramData = new
                {
                    p = publicClassApi.EncryptQueryString(_RDPLAN_ID), //RDPLAN_ID
                    p2 = publicClassApi.EncryptQueryString(_SUMM)
                };
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetDataContractDetail/", paramData);

                JObject jsonDoc = JObject.Parse(jsonDocs);
                List<BenefitDetailPromiseModel> DataBenefitDetailPromise = new List<BenefitDetailPromiseModel>();

                if (jsonDoc != null)
                {
                    // A JSON boolean true gives "True" from ToString. Any other status leaves the
                    // grid as it was, and the finally block still hides the popup.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // Output is parsed again from its text form. This works whether the
                        // service sends it as a nested object or as a JSON string that holds one.
                        JToken resourceSer = JToken.Parse(jsonDoc["output"].ToString());
                        // If DATA_CONTRACT_DETAIL is missing, resource is null, so nothing is
                        // drawn and earlier rows stay.
                        JToken resource = resourceSer["DATA_CONTRACT_DETAIL"];

                        if (resource != null)
                        {
                            for (int i = 0; i < resource.Count(); i++)
                            {
                                // An empty PRINT_SEQ becomes 999999 so the item sorts last. For
                                // example, "2", "" and "1" are shown in the order 1, 2, 999999. A
                                // non-numeric value makes int.Parse throw, and a missing field
                                // causes a null dereference; both land in the catch block.
                                // ASSU_SUMM is formatted through StringToMoney.
                                BenefitDetailPromiseModel item = new
                                 BenefitDetailPromiseModel()
                                {
                                    PRINT_SEQ = resource[i]["PRINT_SEQ"].ToString() != "" ? int.Parse(resource[i]["PRINT_SEQ"].ToString()) : 999999,
                                    TITLE = resource[i]["TITLE"].ToString() != "" ? resource[i]["TITLE"].ToString() : "",
                                    ASSU_SUMM = resource[i]["ASSU_SUMM"].ToString() != "" ? PublicClassConvert.StringToMoney(resource[i]["ASSU_SUMM"].ToString()) : "",
                                    MESSAGE_SUMM = resource[i]["MESSAGE_SUMM"].ToString() != "" ? resource[i]["MESSAGE_SUMM"].ToString() : "",


                                };
                                
                                DataBenefitDetailPromise.Add(item);
                            }

                            // OrderBy is stable, so items with the same sequence keep the order
                            // they had in the response.
                            var OrderLst = DataBenefitDetailPromise.OrderBy(x => x.PRINT_SEQ).ToList();
                            
                            DisplayData(OrderLst);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse, network or conversion error is shown to the user as its raw message.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs after both success and failure, so the loading popup is always closed.
                await PopupExtension.HideLoading();
            }
        }


        /// <summary>
        /// Each item uses two grid rows: row j holds the title and message labels, and row j+1
        /// holds a divider. Three items therefore fill rows 0 to 5.
        /// </summary>
        private void DisplayData(List<BenefitDetailPromiseModel> OrderLst)
        {
            // Children and rows are both cleared so that a second refresh does not stack new rows
            // under the old ones.
            if (MainGrid.Children != null)
                MainGrid.Children.Clear();

            if (MainGrid.RowDefinitions != null)
                MainGrid.RowDefinitions.Clear();


            int j = 0;
            foreach (BenefitDetailPromiseModel oi in OrderLst)
            {
                AddRowAuto();
                //TitleName
                MainGrid.Children.Add(new Label
                {
                    Text = oi.TITLE,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    Margin = new Thickness(15, 3),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                }, 0, j);

                MainGrid.Children.Add(new Label
                {
                    Text = oi.MESSAGE_SUMM,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#0057a8"),
                    Margin = new Thickness(15, 3),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.End,
                }, 1, j);


                // Moves to the row reserved for this item's divider.
                j++;
                AddRowAuto();

                BoxView box = new BoxView()
                {
                    HeightRequest = 1,
                    BackgroundColor = Color.LightGray,
                    Margin = new Thickness(15, 0)
                };

                MainGrid.Children.Add(
                        box
                        , 0, j);
                // The divider spans both columns so the line runs under the title and the value.
                Grid.SetColumnSpan(
                        box
                        , 2);

                // Moves to the first row of the next item.
                j++;
            }
        }

        /// <summary>
        /// Adds a row whose height fits its content. It must be called before placing children at
        /// the new row index.
        /// </summary>
        void AddRowAuto()
        {
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
        }


        /// <summary>
        /// Builds a separate one-row grid. The name sits in an auto-width column, and the value
        /// sits right-aligned in the remaining star column, wrapping if it is long.
        /// </summary>
        Grid CreateGridLine(string Name, string Value)
        {
            Grid grid_main1 = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            grid_main1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            grid_main1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            grid_main1.RowDefinitions.Add(new RowDefinition()
            { Height = new GridLength(1, GridUnitType.Auto) });


            grid_main1.Children.Add(
                new Label()
                {
                    Margin = new Thickness(15, 0, 0, 0),
                    Text = Name,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],

                    TextColor = Color.Default,

                    HorizontalOptions = LayoutOptions.Start
                }
                , 0, 0);

            grid_main1.Children.Add(
                    new Label()
                    {
                        Margin = new Thickness(0, 0, 15, 0),
                        Text = Value,
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],

                        TextColor = Color.FromHex("#0057a8"),
                        LineBreakMode = LineBreakMode.WordWrap,
                        HorizontalOptions = LayoutOptions.End,
                        HorizontalTextAlignment = TextAlignment.End
                    }
                    , 1, 0);

            return grid_main1;
        }


        /// <summary>
        /// Runs on every appearance, so returning to the page reloads the data.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Check options function login
            if (!publicClassApi.CheckConnect())
            {
                // When offline, only the internet popup is shown and no request is made.
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            { 
            var function = new FunctionLogin();
            // RefreshData starts only when ShowNavigationLogin returns true, and it is not
            // awaited.
            if (function.ShowNavigationLogin(Navigation)) RefreshData();
            }
        }
        /// <summary>
        /// Does nothing beyond the base call.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
