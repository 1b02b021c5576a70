/*
 * Builds the page's views in code: two header tabs, amount rows with numeric entries, a hidden
 * payment-channel panel and a bottom button.
 */
using CustomerApp.Model;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class InsurancePaydayloan : ContentPage
    {
        /// <summary>
        /// Assigns the page's view fields, which stay null until this runs; StkSelectPay starts
        /// hidden and MainGridPay starts empty.
        /// </summary>
        private void InitializeComponent()
        {
            var labelHeaderStyle = (Style)Application.Current.Resources["labelHeaderStyle"];
            var labelStyle = (Style)Application.Current.Resources["labelStyle"];
            var buttonStyle = (Style)Application.Current.Resources["buttonStyle"];
            var darkBlue = Color.FromHex("#0057A8");
            var lightBlue = Color.FromHex("#4FC3F7");
            var grey = Color.FromHex("#666666");
            var lineGrey = Color.FromHex("#CCCCCC");

            TabMenuModel = new MainMenuModel();

            NavigationPage.SetHasNavigationBar(this, false);
            ControlTemplate = (ControlTemplate)Application.Current.Resources["MainPageTemplate"];
            Title = "รายละเอียดชำระเบี้ยเงินกู้";
            BackgroundColor = Color.FromHex("#F2F2F2");
            BindingContext = TabMenuModel;

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                BackgroundColor = Color.White
            };
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            BtClick = new RowDefinition { Height = new GridLength(50) };
            mainGrid.RowDefinitions.Add(BtClick);

            // Tabs and scrolling details
            var contentGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            Grid.SetRow(contentGrid, 0);
            Grid.SetColumn(contentGrid, 0);
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            RowTitle = new RowDefinition { Height = new GridLength(40) };
            contentGrid.RowDefinitions.Add(RowTitle);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var detailTabBackground = new BoxView { BackgroundColor = lightBlue };
            contentGrid.Children.Add(detailTabBackground, 0, 0);

            var paymentTabBackground = new BoxView { BackgroundColor = Color.FromHex("#CAD400") };
            contentGrid.Children.Add(paymentTabBackground, 1, 0);

            LabelDetail = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            LabelDetail.Children.Add(new Label
            {
                Text = "รายละเอียดกรมธรรม์",
                Style = labelHeaderStyle,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            });
            contentGrid.Children.Add(LabelDetail, 0, 0);

            LabelPayment = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            LabelPayment.Children.Add(new Label
            {
                Text = "ชำระเงิน",
                Style = labelHeaderStyle,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = darkBlue,
                FontAttributes = FontAttributes.Bold
            });
            contentGrid.Children.Add(LabelPayment, 1, 0);

            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 1);
            Grid.SetColumn(scrollView, 0);
            Grid.SetColumnSpan(scrollView, 2);

            var detailStack = new StackLayout
            {
                BackgroundColor = Color.FromHex("#F9F9F9"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Spacing = 1
            };

            TitleID = new Label
            {
                Text = "-",
                Style = labelStyle,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = darkBlue,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10),
                FontSize = (double)new OnIdiom<double> { Phone = 35d, Tablet = 40d }
            };
            detailStack.Children.Add(TitleID);

            var policyStack = new StackLayout
            {
                BackgroundColor = lightBlue,
                Padding = new Thickness(10),
                Spacing = 0
            };
            LbPolicyID = new Label
            {
                Text = "-",
                Style = labelHeaderStyle,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            policyStack.Children.Add(LbPolicyID);
            detailStack.Children.Add(policyStack);

            // Amounts
            var amountGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Policy loan debt
            Lb1 = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = grey,
                Text = "หนี้สินเงินกู้กรมธรรม์ :",
                Margin = new Thickness(10, 15, 0, 0),
                Style = labelHeaderStyle
            };
            amountGrid.Children.Add(Lb1, 0, 0);

            var loanDebtGrid = new Grid { ColumnSpacing = 5, Padding = new Thickness(0, 15, 10, 0) };
            loanDebtGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            loanDebtGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            loanDebtGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var loanDebtStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            Lb3 = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = grey,
                Text = "0",
                Margin = new Thickness(0, 0, 10, 0),
                Style = labelHeaderStyle
            };
            loanDebtStack.Children.Add(Lb3);
            loanDebtGrid.Children.Add(loanDebtStack, 0, 0);
            Lb2 = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                TextColor = grey,
                Text = "บาท",
                Margin = new Thickness(0),
                Style = labelHeaderStyle
            };
            loanDebtGrid.Children.Add(Lb2, 1, 0);
            amountGrid.Children.Add(loanDebtGrid, 1, 0);

            Lb4 = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = darkBlue,
                Text = "จำนวนเงินที่ต้องการจ่าย :",
                Margin = new Thickness(10, 0, 0, 10),
                Style = labelHeaderStyle
            };
            amountGrid.Children.Add(Lb4, 0, 1);

            var loanPayGrid = new Grid { ColumnSpacing = 5, Padding = new Thickness(0, 0, 10, 10) };
            loanPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            loanPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            loanPayGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var loanPayStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            Entry1 = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = darkBlue,
                Text = "0",
                Margin = new Thickness(0, 0, 10, 0),
                Style = labelHeaderStyle,
                Keyboard = Keyboard.Numeric
            };
            loanPayStack.Children.Add(Entry1);
            loanPayStack.Children.Add(new BoxView
            {
                BackgroundColor = grey,
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 0, 0)
            });
            loanPayGrid.Children.Add(loanPayStack, 0, 0);
            Lb5 = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                TextColor = darkBlue,
                Text = "บาท",
                Margin = new Thickness(0),
                Style = labelHeaderStyle
            };
            loanPayGrid.Children.Add(Lb5, 1, 0);
            amountGrid.Children.Add(loanPayGrid, 1, 1);

            // Premium loan debt
            var premiumDebtStack = new StackLayout { Padding = new Thickness(10, 12, 0, 0), Spacing = 0 };
            Lb6 = new Label
            {
                TextColor = grey,
                Text = "หนี้สินเงินกู้ชำระเบี้ย",
                LineBreakMode = LineBreakMode.WordWrap,
                Style = labelHeaderStyle
            };
            premiumDebtStack.Children.Add(Lb6);
            var autoPayStack = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal };
            Lb7 = new Label
            {
                TextColor = grey,
                Text = "แทนอัตโนมัติ : ",
                LineBreakMode = LineBreakMode.WordWrap,
                Style = labelHeaderStyle
            };
            autoPayStack.Children.Add(Lb7);
            Image1 = new Image
            {
                Source = "BlueIicon",
                HeightRequest = 15,
                WidthRequest = 15
            };
            autoPayStack.Children.Add(Image1);
            premiumDebtStack.Children.Add(autoPayStack);
            amountGrid.Children.Add(premiumDebtStack, 0, 2);

            var premiumDebtGrid = new Grid { ColumnSpacing = 5, Padding = new Thickness(0, 15, 10, 0) };
            premiumDebtGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            premiumDebtGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            premiumDebtGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var premiumDebtValueStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            Lb8 = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = grey,
                Text = "0",
                Margin = new Thickness(0, 0, 10, 0),
                Style = labelHeaderStyle
            };
            premiumDebtValueStack.Children.Add(Lb8);
            premiumDebtGrid.Children.Add(premiumDebtValueStack, 0, 0);
            Lb9 = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                TextColor = grey,
                Text = "บาท",
                Margin = new Thickness(0),
                Style = labelHeaderStyle
            };
            premiumDebtGrid.Children.Add(Lb9, 1, 0);
            amountGrid.Children.Add(premiumDebtGrid, 1, 2);

            Lb10 = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = darkBlue,
                Text = "จำนวนเงินที่ต้องการจ่าย :",
                Margin = new Thickness(10, 0, 0, 10),
                Style = labelHeaderStyle
            };
            amountGrid.Children.Add(Lb10, 0, 3);

            var premiumPayGrid = new Grid { ColumnSpacing = 5, Padding = new Thickness(0, 0, 10, 10) };
            premiumPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            premiumPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            premiumPayGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var premiumPayStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            Entry2 = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = darkBlue,
                Text = "0",
                Margin = new Thickness(0, 0, 10, 0),
                Style = labelHeaderStyle,
                Keyboard = Keyboard.Numeric
            };
            premiumPayStack.Children.Add(Entry2);
            Boxview1 = new BoxView
            {
                BackgroundColor = grey,
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 0, 0)
            };
            premiumPayStack.Children.Add(Boxview1);
            premiumPayGrid.Children.Add(premiumPayStack, 0, 0);
            Lb11 = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                TextColor = darkBlue,
                Text = "บาท",
                Margin = new Thickness(0),
                Style = labelHeaderStyle
            };
            premiumPayGrid.Children.Add(Lb11, 1, 0);
            amountGrid.Children.Add(premiumPayGrid, 1, 3);

            // Outstanding total
            var outstandingBackground = new BoxView { BackgroundColor = Color.WhiteSmoke };
            Grid.SetColumnSpan(outstandingBackground, 2);
            amountGrid.Children.Add(outstandingBackground, 0, 4);

            Lb15 = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = grey,
                Text = "รวมจำนวนเงินที่ค้างชำระ :",
                Margin = new Thickness(10),
                Style = labelHeaderStyle
            };
            amountGrid.Children.Add(Lb15, 0, 4);

            var outstandingGrid = new Grid { ColumnSpacing = 5, Padding = new Thickness(0, 10, 10, 10) };
            outstandingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            outstandingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            outstandingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var outstandingStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            Lb16 = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = grey,
                Text = "0",
                Margin = new Thickness(0, 0, 10, 0),
                Style = labelHeaderStyle
            };
            outstandingStack.Children.Add(Lb16);
            outstandingGrid.Children.Add(outstandingStack, 0, 0);
            Lb17 = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                TextColor = grey,
                Text = "บาท",
                Margin = new Thickness(0),
                Style = labelHeaderStyle
            };
            outstandingGrid.Children.Add(Lb17, 1, 0);
            amountGrid.Children.Add(outstandingGrid, 1, 4);

            // Total to pay
            var totalBackground = new BoxView { BackgroundColor = lightBlue };
            Grid.SetColumnSpan(totalBackground, 2);
            amountGrid.Children.Add(totalBackground, 0, 5);

            var totalGrid = new Grid { ColumnSpacing = 5, Padding = new Thickness(10) };
            Grid.SetColumnSpan(totalGrid, 2);
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            totalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Lb12 = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "รวมจำนวนเงินที่ต้องการจ่าย :",
                Style = labelHeaderStyle
            };
            totalGrid.Children.Add(Lb12, 0, 0);
            var totalValueGrid = new Grid { ColumnSpacing = 5, Padding = new Thickness(0) };
            totalValueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalValueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            totalValueGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var totalValueStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            Lb13 = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White,
                Text = "0",
                Margin = new Thickness(0, 0, 10, 0),
                Style = labelHeaderStyle
            };
            totalValueStack.Children.Add(Lb13);
            totalValueGrid.Children.Add(totalValueStack, 0, 0);
            Lb14 = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.White,
                Text = "บาท",
                Margin = new Thickness(0),
                Style = labelHeaderStyle
            };
            totalValueGrid.Children.Add(Lb14, 1, 0);
            totalGrid.Children.Add(totalValueGrid, 1, 0);
            amountGrid.Children.Add(totalGrid, 0, 5);

            detailStack.Children.Add(amountGrid);

            // Payment channels
            StkSelectPay = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(0, 10)
            };
            var channelTitleGrid = new Grid { ColumnSpacing = 20, Padding = new Thickness(10) };
            Grid.SetRow(channelTitleGrid, 1);
            Grid.SetColumn(channelTitleGrid, 0);
            Grid.SetColumnSpan(channelTitleGrid, 2);
            channelTitleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            channelTitleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            channelTitleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            channelTitleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            channelTitleGrid.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = lineGrey,
                VerticalOptions = LayoutOptions.CenterAndExpand
            }, 0, 0);
            LbLine = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "ช่องทางการชำระเงิน",
                Style = labelHeaderStyle
            };
            channelTitleGrid.Children.Add(LbLine, 1, 0);
            channelTitleGrid.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = lineGrey,
                VerticalOptions = LayoutOptions.CenterAndExpand
            }, 2, 0);
            StkSelectPay.Children.Add(channelTitleGrid);

            MainGridPay = new Grid
            {
                RowSpacing = 10,
                ColumnSpacing = 10,
                Padding = new Thickness(10)
            };
            StkSelectPay.Children.Add(MainGridPay);
            detailStack.Children.Add(StkSelectPay);

            scrollView.Content = detailStack;
            contentGrid.Children.Add(scrollView);
            mainGrid.Children.Add(contentGrid);

            // Bottom button
            var buttonGrid = new Grid
            {
                BackgroundColor = darkBlue,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            Grid.SetRow(buttonGrid, 1);
            Grid.SetColumn(buttonGrid, 0);
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            SelectBankPay = new Button
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                BackgroundColor = darkBlue,
                Text = "เลือกช่องทางการชำระเงิน",
                FontSize = 20,
                Margin = new Thickness(0),
                Style = buttonStyle
            };
            buttonGrid.Children.Add(SelectBankPay, 0, 0);
            mainGrid.Children.Add(buttonGrid);

            Content = mainGrid;
        }
    }
}
