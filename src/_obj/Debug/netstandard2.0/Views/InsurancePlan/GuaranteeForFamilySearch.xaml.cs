/*
 * Builds the page in code: a yearly price header, coverage panels showing zero amounts, and a
 * non-cyclical cover-flow product list.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using PanCardView;
using PanCardView.Processors;
using CustomerApp.Controls;
using CustomerApp.Model;

namespace CustomerApp.Views.InsurancePlan
{
	public partial class GuaranteeForFamilySearch : ContentPage
	{
		/// <summary>
		/// Product cards get their layout from a template loader that receives the enclosing views
		/// and this page.
		/// </summary>
		private void InitializeComponent()
		{
			TabMenuModel = new MainMenuModel();
			lb1 = new Label();
			i1 = new Image();
			lb2 = new Label();
			editprice = new Image();
			StackLabel = new StackLayout();
			lb4 = new Label();
			lb7 = new Label();
			stackBar = new StackLayout();
			lb3 = new Label();
			lb5 = new Label();
			i2 = new Image();
			lb6 = new Label();
			lb8 = new Label();
			lb9 = new Label();
			ScrollTop = new CustomScrollView();
			stackMain = new StackLayout();

			var productProcessor = new CoverFlowProcessor();
			Product_List = new CoverFlowView(productProcessor);

			var rootLayout = new StackLayout();
			var mainGrid = new Grid();
			var headerBackground = new BoxView();
			var priceGrid = new Grid();
			var priceLabelStack = new StackLayout();
			var coverageGrid = new Grid();
			var coverageFrame = new GridRadius();
			var coverageBackground = new BoxView();
			var recommendedStack = new StackLayout();
			var productScroll = new ScrollView();
			var productStack = new StackLayout();
			var productHeader = new Label();
			var productTemplate = new DataTemplate();

			Title = "คุ้มครองชีวิต";
			BackgroundColor = Color.FromRgb(242, 242, 242);
			ControlTemplate = (ControlTemplate)Application.Current.Resources["MainPageTemplate"];
			NavigationPage.SetHasNavigationBar(this, false);
			BindingContext = TabMenuModel;

			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			Grid.SetRow(headerBackground, 0);
			Grid.SetColumn(headerBackground, 0);
			headerBackground.Margin = new Thickness(0, 0, 0, 0);
			headerBackground.BackgroundColor = Color.FromRgb(253, 254, 255);
			mainGrid.Children.Add(headerBackground);

			Grid.SetRow(priceGrid, 0);
			Grid.SetColumn(priceGrid, 0);
			priceGrid.Margin = new Thickness(15, 5, 15, 5);
			priceGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			Grid.SetColumn(priceLabelStack, 0);
			Grid.SetRow(priceLabelStack, 0);
			priceLabelStack.Orientation = StackOrientation.Horizontal;
			priceLabelStack.VerticalOptions = LayoutOptions.CenterAndExpand;
			priceLabelStack.Spacing = 5;

			lb1.FontSize = 20;
			lb1.Style = (Style)Application.Current.Resources["labelStyle"];
			lb1.Text = "เบี้ยประกันปีละ";
			priceLabelStack.Children.Add(lb1);

			i1.HeightRequest = 18;
			i1.Source = "i";
			i1.WidthRequest = 18;
			priceLabelStack.Children.Add(i1);
			priceGrid.Children.Add(priceLabelStack);

			Grid.SetRow(lb2, 0);
			Grid.SetColumn(lb2, 1);
			lb2.FontSize = 22;
			lb2.HorizontalOptions = LayoutOptions.StartAndExpand;
			lb2.VerticalOptions = LayoutOptions.CenterAndExpand;
			lb2.Style = (Style)Application.Current.Resources["labelBoldStyle"];
			lb2.Text = "0 บาท";
			lb2.Margin = new Thickness(10, 0, 0, 0);
			lb2.TextColor = Color.FromRgb(25, 101, 174);
			priceGrid.Children.Add(lb2);

			Grid.SetRow(editprice, 0);
			Grid.SetColumn(editprice, 2);
			editprice.HeightRequest = 25;
			editprice.HorizontalOptions = LayoutOptions.EndAndExpand;
			editprice.VerticalOptions = LayoutOptions.CenterAndExpand;
			editprice.Source = "editnew";
			editprice.WidthRequest = 25;
			priceGrid.Children.Add(editprice);
			mainGrid.Children.Add(priceGrid);

			Grid.SetRow(coverageGrid, 1);
			Grid.SetColumn(coverageGrid, 0);
			coverageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
			coverageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			coverageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3.5, GridUnitType.Star) });
			coverageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			coverageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			coverageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			coverageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			coverageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			Grid.SetRow(coverageFrame, 0);
			Grid.SetRowSpan(coverageFrame, 2);
			Grid.SetColumnSpan(coverageFrame, 2);
			coverageFrame.BackgroundColor = Color.Transparent;
			coverageFrame.SetValue(GridRadius.RoundedCornerRadiusProperty, 6.0);
			coverageFrame.SetValue(GridRadius.BorderWidthProperty, 2);
			coverageFrame.SetValue(GridRadius.BorderColorProperty, Color.FromRgb(0, 166, 230));
			coverageFrame.HorizontalOptions = LayoutOptions.Center;
			coverageFrame.MinimumHeightRequest = 80;
			coverageFrame.VerticalOptions = LayoutOptions.Center;

			StackLabel.Spacing = 0;
			StackLabel.BackgroundColor = Color.FromRgb(0, 166, 230);

			Grid.SetRow(lb4, 0);
			lb4.Margin = new Thickness(10, 5, 10, 5);
			lb4.HorizontalOptions = LayoutOptions.Start;
			lb4.TextColor = Color.White;
			lb4.Style = (Style)Application.Current.Resources["labelStyle"];
			lb4.Text = "ทุนประกันเพิ่มขึ้น";
			lb4.VerticalOptions = LayoutOptions.Center;
			StackLabel.Children.Add(lb4);

			Grid.SetRow(lb7, 1);
			lb7.Margin = new Thickness(10, -10, 10, 0);
			lb7.HorizontalOptions = LayoutOptions.Start;
			lb7.FontSize = 25;
			lb7.TextColor = Color.White;
			lb7.Style = (Style)Application.Current.Resources["labelBoldStyle"];
			lb7.Text = "0 บาท";
			lb7.VerticalOptions = LayoutOptions.CenterAndExpand;
			StackLabel.Children.Add(lb7);
			coverageFrame.Children.Add(StackLabel);
			coverageGrid.Children.Add(coverageFrame);

			Grid.SetRow(stackBar, 2);
			Grid.SetColumnSpan(stackBar, 2);
			stackBar.HorizontalOptions = LayoutOptions.FillAndExpand;
			coverageGrid.Children.Add(stackBar);

			Grid.SetRow(coverageBackground, 3);
			Grid.SetRowSpan(coverageBackground, 3);
			Grid.SetColumnSpan(coverageBackground, 2);
			coverageBackground.Margin = new Thickness(0, 0, 0, 0);
			coverageBackground.BackgroundColor = Color.FromRgb(253, 254, 255);
			coverageGrid.Children.Add(coverageBackground);

			Grid.SetRow(lb3, 3);
			Grid.SetColumn(lb3, 0);
			lb3.Margin = new Thickness(20, 10, 10, 10);
			lb3.HorizontalOptions = LayoutOptions.StartAndExpand;
			lb3.Style = (Style)Application.Current.Resources["labelStyle"];
			lb3.Text = "ทุนประกันที่มีอยู่";
			lb3.VerticalOptions = LayoutOptions.StartAndExpand;
			coverageGrid.Children.Add(lb3);

			Grid.SetRow(recommendedStack, 3);
			Grid.SetColumn(recommendedStack, 1);
			recommendedStack.Margin = new Thickness(20, 10, 20, 10);
			recommendedStack.HorizontalOptions = LayoutOptions.EndAndExpand;
			recommendedStack.Orientation = StackOrientation.Horizontal;

			lb5.Margin = new Thickness(0, 0, 5, 0);
			lb5.HorizontalOptions = LayoutOptions.EndAndExpand;
			lb5.Style = (Style)Application.Current.Resources["labelStyle"];
			lb5.Text = "ทุนประกันแนะนำ";
			lb5.VerticalOptions = LayoutOptions.CenterAndExpand;
			recommendedStack.Children.Add(lb5);

			i2.Margin = new Thickness(0, 0, 0, 0);
			i2.HeightRequest = 20;
			i2.HorizontalOptions = LayoutOptions.CenterAndExpand;
			i2.Source = "i";
			i2.VerticalOptions = LayoutOptions.CenterAndExpand;
			i2.WidthRequest = 20;
			recommendedStack.Children.Add(i2);
			coverageGrid.Children.Add(recommendedStack);

			Grid.SetRow(lb6, 4);
			Grid.SetColumn(lb6, 0);
			lb6.Margin = new Thickness(20, -20, 20, 0);
			lb6.FontSize = 25;
			lb6.HorizontalOptions = LayoutOptions.StartAndExpand;
			lb6.Style = (Style)Application.Current.Resources["labelBoldStyle"];
			lb6.Text = "0 บาท";
			lb6.TextColor = Color.FromRgb(25, 101, 174);
			lb6.VerticalOptions = LayoutOptions.CenterAndExpand;
			coverageGrid.Children.Add(lb6);

			Grid.SetRow(lb8, 4);
			Grid.SetColumn(lb8, 1);
			lb8.Margin = new Thickness(20, -20, 20, 0);
			lb8.FontSize = 25;
			lb8.HorizontalOptions = LayoutOptions.EndAndExpand;
			lb8.Style = (Style)Application.Current.Resources["labelBoldStyle"];
			lb8.Text = "0 บาท";
			lb8.TextColor = Color.FromRgb(25, 101, 174);
			lb8.VerticalOptions = LayoutOptions.CenterAndExpand;
			coverageGrid.Children.Add(lb8);

			Grid.SetRow(lb9, 5);
			Grid.SetColumnSpan(lb9, 2);
			lb9.Margin = new Thickness(20, 0, 0, 5);
			lb9.FontSize = 15;
			lb9.HorizontalOptions = LayoutOptions.StartAndExpand;
			lb9.Style = (Style)Application.Current.Resources["labelStyle"];
			lb9.Text = "*ทุนประกันชีวิตที่เพิ่มขึ้น จะแตกต่างกันตามแต่ละแบบประกัน";
			lb9.VerticalOptions = LayoutOptions.StartAndExpand;
			coverageGrid.Children.Add(lb9);
			mainGrid.Children.Add(coverageGrid);

			productScroll.Orientation = ScrollOrientation.Vertical;
			Grid.SetRow(productScroll, 2);

			productHeader.Margin = new Thickness(20, 20, 15, 0);
			productHeader.FontSize = 32;
			productHeader.HorizontalOptions = LayoutOptions.StartAndExpand;
			productHeader.Style = (Style)Application.Current.Resources["labelBoldStyle"];
			productHeader.Text = "ผลิตภัณฑ์แนะนำ";
			productHeader.TextColor = Color.FromRgb(25, 101, 174);
			productStack.Children.Add(productHeader);

			ScrollTop.SetValue(CustomScrollView.ScrollEnabledProperty, false);
			ScrollTop.Orientation = ScrollOrientation.Horizontal;
			ScrollTop.IsVisible = false;
			stackMain.Margin = new Thickness(15, 5, 15, 15);
			stackMain.Orientation = StackOrientation.Horizontal;
			ScrollTop.Content = stackMain;
			productStack.Children.Add(ScrollTop);

			Product_List.SetValue(CoverFlowView.PositionShiftPercentageProperty, 0.5);
			Product_List.SetValue(CardsView.IsCyclicalProperty, false);
			Product_List.ItemAppearing += Product_List_ItemAppearing;
			productProcessor.ScaleFactor = 0.75;
			productProcessor.OpacityFactor = 0.25;

			var templateLoader = new mp();
			templateLoader.parentValues = new object[] { productTemplate, Product_List, productStack, productScroll, mainGrid, rootLayout, this };
			templateLoader.root = this;
			((IDataTemplate)productTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
			Product_List.SetValue(CardsView.ItemTemplateProperty, productTemplate);
			productStack.Children.Add(Product_List);

			productScroll.Content = productStack;
			mainGrid.Children.Add(productScroll);
			rootLayout.Children.Add(mainGrid);
			Content = rootLayout;
		}
	}
}
