/*
 * Builds a page in code that shows selected and existing amounts and a cover-flow carousel of
 * recommended products, filled from JSON kept in Preferences. The constructor builds the view
 * tree, binds the TabMenuModel that InitializeComponent creates, and starts a background SignalR
 * connect-and-join. On each appearance the tab data and product list are reloaded. As carousel
 * items appear, the current index is stored as ProductPlanID and that product's price is shown.
 */
using CustomerApp.Base;
using CustomerApp.Model;
using CustomerApp.Service;
using CustomerApp.ViewModel;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using PanCardView;
using PanCardView.Processors;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class SicknessSearch : ContentPage
    {
        HomeMenuResponseModel homeMenuResponse = new HomeMenuResponseModel();
        HomeMenuTabModel homeMenuTab = new HomeMenuTabModel();
        List<TabMenuProduct> ListProduct = new List<TabMenuProduct>();
        string tabMenuCode = "";
        public SicknessSearch()
        {
            InitializeComponent();
            // TabMenuModel is created inside InitializeComponent, so that call must come before
            // this assignment.
            BindingContext = TabMenuModel;

            // This task is not awaited, so the constructor returns at once and the connection work
            // runs on a pool thread. JoinSignalR is called whether the connection already existed
            // or was just opened.
            Task.Run(async () =>
            {
                bool isConnectedSignalR = await MainServices.CheckConnectedSignalR();
                if (isConnectedSignalR == false)
                {
                    await MainServices.ConnectSignalR();
                }

                MainServices.JoinSignalR();
            });
        }

        /// <summary>
        /// The main rows share height in a 0.5 : 0.8 : 4 star ratio. Of 5.3 parts, the header gets
        /// about 9%, the amounts about 15% and the product area about 75%.
        /// </summary>
        private void InitializeComponent()
        {
            TabMenuModel = new MainMenuModel();

            Title = "โรคร้ายแรง";
            BackgroundColor = Color.FromHex("#F2F2F2");
            ControlTemplate = (ControlTemplate)Application.Current.Resources["MainPageTemplate"];
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = TabMenuModel;

            Color blueText = Color.FromHex("#1965AE");
            Color panelColor = Color.FromHex("#FDFEFF");
            Style labelStyle = (Style)Application.Current.Resources["labelStyle"];
            Style labelBoldStyle = (Style)Application.Current.Resources["labelBoldStyle"];

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerBox = new BoxView
            {
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = panelColor
            };
            Grid.SetRow(headerBox, 0);
            Grid.SetColumn(headerBox, 0);
            mainGrid.Children.Add(headerBox);

            // Header: selected amount and edit icon
            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 0);
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 5
            };
            Grid.SetColumn(headerStack, 0);
            Grid.SetRow(headerStack, 0);

            lb1 = new Label
            {
                Margin = new Thickness(15, 0, 0, 0),
                FontSize = 20,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = labelStyle,
                Text = "ค่ารักษาโรคร้ายแรงที่เลือก"
            };
            headerStack.Children.Add(lb1);
            headerGrid.Children.Add(headerStack);

            lb2 = new Label
            {
                Margin = new Thickness(0, 10, 15, 15),
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = labelBoldStyle,
                Text = "0 บาท",
                TextColor = blueText
            };
            Grid.SetRow(lb2, 0);
            Grid.SetColumn(lb2, 1);
            headerGrid.Children.Add(lb2);

            editprice = new Image
            {
                Margin = new Thickness(15, 10, 15, 15),
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "editnew",
                WidthRequest = 25
            };
            Grid.SetRow(editprice, 0);
            Grid.SetColumn(editprice, 2);
            headerGrid.Children.Add(editprice);
            mainGrid.Children.Add(headerGrid);

            // Existing and selected amounts
            var amountGrid = new Grid();
            Grid.SetRow(amountGrid, 1);
            Grid.SetColumn(amountGrid, 0);
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            stackBar = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stackBar, 0);
            Grid.SetColumnSpan(stackBar, 2);
            amountGrid.Children.Add(stackBar);

            var amountBox = new BoxView
            {
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = panelColor
            };
            Grid.SetRow(amountBox, 1);
            Grid.SetRowSpan(amountBox, 3);
            Grid.SetColumnSpan(amountBox, 2);
            amountGrid.Children.Add(amountBox);

            lb3 = new Label
            {
                Margin = new Thickness(20, 15, 20, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = labelStyle,
                Text = "ค่ารักษาโรคร้ายแรงที่มีอยู่"
            };
            Grid.SetRow(lb3, 1);
            Grid.SetColumn(lb3, 0);
            amountGrid.Children.Add(lb3);

            lb4 = new Label
            {
                Margin = new Thickness(20, 15, 20, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = labelStyle,
                Text = "ค่ารักษาโรคร้ายแรงที่เลือก"
            };
            Grid.SetRow(lb4, 1);
            Grid.SetColumn(lb4, 1);
            amountGrid.Children.Add(lb4);

            lb5 = new Label
            {
                Margin = new Thickness(20, -15, 20, 0),
                FontSize = 25,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = labelBoldStyle,
                Text = "0 บาท",
                TextColor = blueText
            };
            Grid.SetRow(lb5, 2);
            Grid.SetColumn(lb5, 0);
            amountGrid.Children.Add(lb5);

            lb6 = new Label
            {
                Margin = new Thickness(20, -15, 20, 0),
                FontSize = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = labelBoldStyle,
                Text = "0 บาท",
                TextColor = blueText
            };
            Grid.SetRow(lb6, 2);
            Grid.SetColumn(lb6, 1);
            amountGrid.Children.Add(lb6);
            mainGrid.Children.Add(amountGrid);

            // Recommended products
            var productScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical
            };
            Grid.SetRow(productScroll, 2);

            var productStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(productStack, 2);
            Grid.SetColumn(productStack, 0);

            var recommendLabel = new Label
            {
                Margin = new Thickness(20, 10, 15, 0),
                FontSize = 32,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = labelBoldStyle,
                Text = "ผลิตภัณฑ์แนะนำ",
                TextColor = blueText
            };
            productStack.Children.Add(recommendLabel);

            stackMain = new StackLayout
            {
                Margin = new Thickness(15, 5, 15, 15),
                Orientation = StackOrientation.Horizontal
            };
            var mainScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                IsVisible = false,
                Content = stackMain
            };
            productStack.Children.Add(mainScroll);

            var coverFlowProcessor = new CoverFlowProcessor
            {
                ScaleFactor = 0.75,
                OpacityFactor = 0.25
            };
            Product_List = new CoverFlowView(coverFlowProcessor);
            Product_List.SetValue(CoverFlowView.PositionShiftPercentageProperty, 0.5);
            Product_List.SetValue(CardsView.IsCyclicalProperty, false);
            Product_List.ItemAppearing += Product_List_ItemAppearing;
            productStack.Children.Add(Product_List);

            productScroll.Content = productStack;
            mainGrid.Children.Add(productScroll);

            Content = mainGrid;
        }

        #region Get_Data
        public void GetHomeMenuProducts()
        {
            // Both stored values must be non-empty; otherwise the view model and header image are
            // left as they were.
            if (!string.IsNullOrEmpty(Preferences.Get("TabMenuCode", "")) && !string.IsNullOrEmpty(Preferences.Get("HomeMenuResponse", "")))
            {
                tabMenuCode = Preferences.Get("TabMenuCode", "");

                homeMenuResponse = JsonConvert.DeserializeObject<HomeMenuResponseModel>((string)Preferences.Get("HomeMenuResponse", ""));
                homeMenuTab = homeMenuResponse.ListMenu.Find(i => i.TabMenuCode == tabMenuCode);
                TabMenuModel.CustomerLevel = homeMenuResponse.CustomerLevel;
                TabMenuModel.CustomerID = homeMenuResponse.CustomerID;

                TabMenuModel.TabMenuProduct = homeMenuTab.MenuHas;
                // The tab image is kept as Base64 text and turned into bytes before conversion to
                // an image source.
                byte[] bytes = Convert.FromBase64String(homeMenuTab.Image);
                ImgSourceConverter conv = new ImgSourceConverter();
                ImageSource imageSource = conv.ConvertFrom(bytes);
                imgHeader.Source = imageSource;
                TabMenuModel.TabMenuName = homeMenuTab.TabMenuName;
            }

        }
        #endregion
        public UserModel GetUserProfile()
        {
            UserModel userModel = new UserModel();
            userModel = JsonConvert.DeserializeObject<UserModel>((string)Preferences.Get("UserModel", ""));
            return userModel;
        }
        #region CheckError
        /// <summary>
        /// Returns the result of the API error check. When a plan model is given, it also requires
        /// the insurance condition check, which runs only if the error check passes.
        /// </summary>
        public async Task<bool> CheckError(Sav_RequestPlanModel requestPlanModel = null)
        {
            MainServices mainServices = new MainServices();

            if (requestPlanModel == null)
            {

                bool checkError = await mainServices.CheckErrorAPI();

                if (checkError == false)
                {
                    return false;
                }
                else
                {

                    return true;
                }

            }
            else
            {
                bool checkError = await mainServices.CheckErrorAPI();

                if (checkError == false)
                {
                    return false;
                }
                else
                {
                    bool checkCondition = await mainServices.CheckConditionInsuranceNonInsure(requestPlanModel, null, null, this);


                    if (checkCondition == false)
                    {
                        return false;
                    }
                    else
                    {

                        return true;
                    }
                }


            }


        }
        #endregion
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            GetHomeMenuProducts();
            if (Preferences.Get("ProductList", "") != null)
            {
                ListProduct = JsonConvert.DeserializeObject<List<TabMenuProduct>>((string)Preferences.Get("ProductList", ""));
                Product_List.ItemsSource = ListProduct;
            }
        }
        #region Events_Handle
        private void Product_List_ItemAppearing(object sender, PanCardView.EventArgs.ItemAppearingEventArgs e)
        {
            // A stored index is applied once and then cleared, so later item appearances do not
            // jump back. For example, "2" moves the carousel to index 2, and ProductPlanID then
            // becomes "2".
            if (Preferences.Get("ProductLevelIndex", "") != "")
            {
                Product_List.Index = Int32.Parse(Preferences.Get("ProductLevelIndex", ""));
                Preferences.Set("ProductLevelIndex", "");
            }

            Preferences.Set("ProductPlanID", Product_List.Index.ToString());
            lb4.Text = ((TabMenuProduct)Product_List.CurrentItem).TabMenuProductPriceString;
        }
        #endregion
    }
}
