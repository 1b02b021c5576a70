/*
 * Builds the medical-cost page in code, with a selected-rate header, available and selected rate
 * labels, and a cover-flow carousel of recommended products.
 */
using CustomerApp.Model;
using PanCardView;
using PanCardView.Processors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalPriceSearch : ContentPage
    {
        public MedicalPriceSearch()
        {
            // Calls the builder below, which sets the binding context and replaces the page's
            // Content.
            InitializeComponent();
        }

        /// <summary>
        /// Each product card template gets this page as its root.
        /// </summary>
        private void InitializeComponent()
        {
            var accentColor = Color.FromHex("#1965AE");
            var panelColor = Color.FromHex("#FDFEFF");

            TabMenuModel = new MainMenuModel();

            Title = "ค่ารักษาพยาบาล";
            BackgroundColor = Color.FromHex("#F2F2F2");
            ControlTemplate = (ControlTemplate)Application.Current.Resources["MainPageTemplate"];
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = TabMenuModel;

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerBackground = new BoxView
            {
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = panelColor
            };
            mainGrid.Children.Add(headerBackground, 0, 0);

            // Header: selected room rate with edit button
            var headerGrid = new Grid();
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 5
            };
            lb1 = new Label
            {
                FontSize = 20,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Application.Current.Resources["labelStyle"],
                Text = "ค่าห้องที่เลือก"
            };
            headerStack.Children.Add(lb1);
            headerGrid.Children.Add(headerStack, 0, 0);

            lb2 = new Label
            {
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                TextColor = accentColor
            };
            headerGrid.Children.Add(lb2, 1, 0);

            editprice = new Image
            {
                Margin = new Thickness(15, 10, 15, 15),
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "editnew",
                WidthRequest = 25
            };
            headerGrid.Children.Add(editprice, 2, 0);

            mainGrid.Children.Add(headerGrid, 0, 0);

            // Room rates: available and selected
            var rateGrid = new Grid();
            rateGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            rateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            stackBar = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stackBar, 0);
            Grid.SetColumnSpan(stackBar, 2);
            rateGrid.Children.Add(stackBar);

            var rateBackground = new BoxView
            {
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = panelColor
            };
            Grid.SetRow(rateBackground, 1);
            Grid.SetRowSpan(rateBackground, 3);
            Grid.SetColumnSpan(rateBackground, 2);
            rateGrid.Children.Add(rateBackground);

            var availableTitle = new Label
            {
                Margin = new Thickness(20, 15, 20, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)Application.Current.Resources["labelStyle"],
                Text = "ค่าห้องที่มีอยู่"
            };
            rateGrid.Children.Add(availableTitle, 0, 1);

            var selectedTitle = new Label
            {
                Margin = new Thickness(20, 15, 20, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)Application.Current.Resources["labelStyle"],
                Text = "ค่าห้องที่เลือก"
            };
            rateGrid.Children.Add(selectedTitle, 1, 1);

            lb5 = new Label
            {
                Margin = new Thickness(20, -15, 20, 0),
                FontSize = 25,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Text = "0 บาท",
                TextColor = accentColor
            };
            rateGrid.Children.Add(lb5, 0, 2);

            lb6 = new Label
            {
                Margin = new Thickness(20, -15, 20, 0),
                FontSize = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Text = "0 บาท",
                TextColor = accentColor
            };
            rateGrid.Children.Add(lb6, 1, 2);

            mainGrid.Children.Add(rateGrid, 0, 1);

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

            var productTitle = new Label
            {
                Margin = new Thickness(20, 10, 15, 10),
                FontSize = 32,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Text = "ผลิตภัณฑ์แนะนำ",
                TextColor = accentColor
            };
            productStack.Children.Add(productTitle);

            var hiddenScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                IsVisible = false
            };
            stackMain = new StackLayout
            {
                Margin = new Thickness(15, 5, 15, 15),
                Orientation = StackOrientation.Horizontal
            };
            hiddenScroll.Content = stackMain;
            productStack.Children.Add(hiddenScroll);

            var coverFlowProcessor = new CoverFlowProcessor
            {
                ScaleFactor = 0.75,
                OpacityFactor = 0.25
            };
            Product_List = new CoverFlowView(coverFlowProcessor);
            Product_List.SetValue(CoverFlowView.PositionShiftPercentageProperty, 0.5);
            Product_List.IsCyclical = false;
            Product_List.ItemAppearing += Product_List_ItemAppearing;
            Product_List.ItemTemplate = new DataTemplate(new ProductCardTemplate { root = this }.LoadDataTemplate);
            productStack.Children.Add(Product_List);

            productScroll.Content = productStack;
            mainGrid.Children.Add(productScroll);

            Content = mainGrid;
        }
    }
}
