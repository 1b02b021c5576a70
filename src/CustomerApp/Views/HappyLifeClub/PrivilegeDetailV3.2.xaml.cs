/*
 * Builds this privilege detail page's whole layout in code: a banner with favourite and more-info
 * taps, detail and condition tabs, a hidden quota row, a web view and a hidden redeem bar.
 */
using Xamarin.Forms;
using CustomerApp.Model;
using CustomerApp.Controls;

namespace CustomerApp.Views.HappyLifeClub
{
    public partial class PrivilegeDetailV3 : ContentPage
    {
        MainMenuModel TabMenuModel;
        Grid MainStack;
        StackLayout StkBanner;
        StackLayout Stack_FullCode;
        StackLayout Stack_Faverite;
        Image Fav;
        StackLayout Stack_ViewDescription;
        StackLayout RelativeBanner;
        Grid tDetail;
        Label lbD;
        Grid tCondition;
        Label lbC;
        Grid tProgress;
        Label lbQuota;
        ProgressBar ValueProgress;
        /// <summary>
        /// Its Source binds to webViewSource on TabMenuModel, which InitializeComponent sets as the
        /// page's BindingContext.
        /// </summary>
        CustomWebview lbDetail;
        Grid ButtonRedeemT;
        Label lbRedeem;

        private void InitializeComponent()
        {
            TabMenuModel = new MainMenuModel();

            NavigationPage.SetHasNavigationBar(this, false);
            this.ControlTemplate = (ControlTemplate)Application.Current.Resources["TierTemplate"];
            this.Title = "Tier";
            BackgroundColor = Color.FromRgb(242, 242, 242);
            BindingContext = TabMenuModel;

            Grid gridApp = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White
            };

            gridApp.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridApp.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridApp.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });

            MainStack = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };
            Grid.SetRow(MainStack, 0);

            #region Banner
            MainStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainStack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            MainStack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            MainStack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            #region Cover img section
            Grid Title = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            Grid.SetRow(Title, 0);
            Grid.SetColumn(Title, 0);

            StkBanner = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                IsVisible = false,
            };
            Title.Children.Add(StkBanner);

            Stack_FullCode = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                IsVisible = false,
            };
            Title.Children.Add(Stack_FullCode);

            Stack_Faverite = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0),
                HeightRequest = 50,
                WidthRequest = 50
            };

            TapGestureRecognizer FavTapping = new TapGestureRecognizer();
            FavTapping.Tapped += Fav_Tapped;
            Stack_Faverite.GestureRecognizers.Add(FavTapping);

            Fav = new Image
            {
                HeightRequest = 30,
                WidthRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 10, 10, 10),
                IsVisible = true,
            };

            Stack_Faverite.Children.Add(Fav);
            Title.Children.Add(Stack_Faverite);

            Stack_ViewDescription = new StackLayout
            {
                BackgroundColor = Color.FromRgb(0, 167, 231),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 10),
                HeightRequest = 35
            };

            TapGestureRecognizer ViewDescription = new TapGestureRecognizer();
            ViewDescription.Tapped += ViewDescription_Tapped;
            Stack_ViewDescription.GestureRecognizers.Add(ViewDescription);

            Label lbViewDescription = new Label
            {
                Text = "ดูข้อมูลเพิ่มเติม",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromRgb(242, 242, 242),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(10, 0, 10, 0)
            };

            Stack_ViewDescription.Children.Add(lbViewDescription);
            Title.Children.Add(Stack_ViewDescription);

            RelativeBanner = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                IsVisible = false,
            };

            Title.Children.Add(RelativeBanner);
            MainStack.Children.Add(Title);
            #endregion

            Grid Card = new Grid
            {
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            Grid.SetRow(Card, 1);
            Grid.SetColumn(Card, 0);

            Card.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Card.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
            Card.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Card.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            Card.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });

            tDetail = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(0, 167, 231),
                Padding = new Thickness(5)
            };
            Grid.SetRow(tDetail, 0);
            Grid.SetColumn(tDetail, 0);

            TapGestureRecognizer Detail = new TapGestureRecognizer();
            Detail.Tapped += Detail_Tapped;
            tDetail.GestureRecognizers.Add(Detail);

            lbD = new Label
            {
                Text = "รายละเอียด",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromRgb(242, 242, 242),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(0, 0, 0, 0)
            };

            tDetail.Children.Add(lbD);
            Card.Children.Add(tDetail);

            BoxView bx = new BoxView() { BackgroundColor = Color.FromRgb(242, 242, 242), WidthRequest = 1 };
            Grid.SetRow(bx, 0);
            Grid.SetColumn(bx, 1);
            Card.Children.Add(bx);

            tCondition = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(0, 167, 231),
                Padding = new Thickness(5)
            };
            Grid.SetRow(tCondition, 0);
            Grid.SetColumn(tCondition, 2);

            TapGestureRecognizer btnCondi = new TapGestureRecognizer();
            btnCondi.Tapped += Condition_Tapped;
            tCondition.GestureRecognizers.Add(btnCondi);

            lbC = new Label
            {
                Text = "เงื่อนไขการรับสิทธิ์",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromRgb(211, 211, 211),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(0, 0, 0, 0)
            };
            tCondition.Children.Add(lbC);
            Card.Children.Add(tCondition);

            tProgress = new Grid
            {
                IsVisible = false,
                Padding = new Thickness(10, 5)
            };
            Grid.SetRow(tProgress, 1);
            Grid.SetColumn(tProgress, 0);
            Grid.SetColumnSpan(tProgress, 3);

            tProgress.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            tProgress.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            tProgress.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            tProgress.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });

            lbQuota = new Label
            {
                Text = "สิทธิ์คงเหลือ",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetRow(lbQuota, 0);
            Grid.SetColumn(lbQuota, 0);
            tProgress.Children.Add(lbQuota);

            ValueProgress = new ProgressBar
            {
            };
            Grid.SetRow(ValueProgress, 1);
            Grid.SetColumn(ValueProgress, 0);
            tProgress.Children.Add(ValueProgress);
            Card.Children.Add(tProgress);

            MainStack.Children.Add(Card);
            #endregion

            #region Grid desc + condition
            lbDetail = new CustomWebview
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = -1,
                IsVisible = true,
                Margin = new Thickness(10, 10, 10, 10),
            };
            Grid.SetColumn(lbDetail, 0);
            Grid.SetRow(lbDetail, 2);
            lbDetail.SetBinding(WebView.SourceProperty, new Binding { Path = "webViewSource" });

            MainStack.Children.Add(lbDetail);
            #endregion

            gridApp.Children.Add(MainStack);

            #region Button
            ButtonRedeemT = new Grid
            {
                HeightRequest = 60,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(0, 167, 231),
                IsVisible = false,
            };
            Grid.SetRow(ButtonRedeemT, 1);
            Grid.SetColumn(ButtonRedeemT, 0);

            TapGestureRecognizer recp = new TapGestureRecognizer();
            recp.Tapped += Redeem_Tapped;
            ButtonRedeemT.GestureRecognizers.Add(recp);

            lbRedeem = new Label
            {
                Text = "กดรับสิทธิ์",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromRgb(242, 242, 242),
                FontSize = 40,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Margin = new Thickness(0, 0, 0, 0)
            };
            ButtonRedeemT.Children.Add(lbRedeem);

            gridApp.Children.Add(ButtonRedeemT);
            #endregion

            Content = gridApp;
        }
    }
}
