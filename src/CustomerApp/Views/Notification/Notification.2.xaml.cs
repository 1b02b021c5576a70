/*
 * Builds a two-tab page in code: each tab frame sits above its own hidden refresh panel wrapping a
 * list that signals when one item remains.
 */
using CustomerApp.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Notification
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Notification : ContentPage
	{
		public Notification()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			TabMenuModel = new MainMenuModel();

			Title = "แจ้งเตือน";
			BackgroundColor = Color.FromHex("#F2F2F2");
			NavigationPage.SetHasNavigationBar(this, false);
			NavigationPage.SetBackButtonTitle(this, "");
			ControlTemplate = (ControlTemplate)Application.Current.Resources["MainPageTemplate"];
			BindingContext = TabMenuModel;

			var layout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				Spacing = 0
			};

			var tabs = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0
			};
			tabs.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			tabs.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			tabs.RowDefinitions.Add(new RowDefinition { Height = new OnIdiom<GridLength> { Tablet = 50, Phone = 45 } });

			LB_Information = new Label
			{
				StyleId = "LB_Information",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.White,
				FontFamily = (string)Application.Current.Resources["DBOzoneX-Medium"],
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = new OnIdiom<double> { Tablet = 25, Phone = 20 },
				Text = "ข่าวสารจากเรา"
			};
			TabInformation = new Frame
			{
				StyleId = "TabInformation",
				BackgroundColor = (Color)Application.Current.Resources["LORNEVIACorporateBlue"],
				HasShadow = false,
				CornerRadius = 0,
				Padding = new Thickness(0),
				Content = LB_Information
			};
			var informationTap = new TapGestureRecognizer();
			informationTap.Tapped += TabInformation_Tapped;
			TabInformation.GestureRecognizers.Add(informationTap);
			Grid.SetColumn(TabInformation, 0);
			Grid.SetRow(TabInformation, 0);
			tabs.Children.Add(TabInformation);

			LB_Notification = new Label
			{
				StyleId = "LB_Notification",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.White,
				FontFamily = (string)Application.Current.Resources["DBOzoneX-Medium"],
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = new OnIdiom<double> { Tablet = 25, Phone = 20 },
				Text = "ข้อความแจ้งเตือน"
			};
			TabNotification = new Frame
			{
				StyleId = "TabNotification",
				BackgroundColor = (Color)Application.Current.Resources["LORNEVIACorporateBlue"],
				HasShadow = false,
				CornerRadius = 0,
				Padding = new Thickness(0),
				Content = LB_Notification
			};
			var notificationTap = new TapGestureRecognizer();
			notificationTap.Tapped += TabNotification_Tapped;
			TabNotification.GestureRecognizers.Add(notificationTap);
			Grid.SetColumn(TabNotification, 1);
			Grid.SetRow(TabNotification, 0);
			tabs.Children.Add(TabNotification);

			layout.Children.Add(tabs);

			PanelRefresh_Information = new RefreshView
			{
				StyleId = "PanelRefresh_Information",
				RefreshColor = (Color)Application.Current.Resources["LORNEVIACorporateDarkBlue"],
				IsVisible = false
			};
			ResultInformation = new CollectionView
			{
				StyleId = "ResultInformation",
				BackgroundColor = (Color)Application.Current.Resources["PageBackground"],
				RemainingItemsThreshold = 1,
				VerticalScrollBarVisibility = ScrollBarVisibility.Always
			};
			ResultInformation.RemainingItemsThresholdReached += ListInformation_RemainingItemsThresholdReached;
			var informationTemplate = new InformationItemTemplate { root = this };
			var informationItems = new DataTemplate(informationTemplate.LoadDataTemplate);
			informationTemplate.parentValues = new object[] { informationItems, ResultInformation, PanelRefresh_Information, layout, this };
			ResultInformation.ItemTemplate = informationItems;
			ResultInformation.EmptyView = new ContentView
			{
				Content = new Frame
				{
					HasShadow = false,
					BackgroundColor = Color.White,
					Margin = new Thickness(10, 5),
					Padding = new Thickness(10),
					CornerRadius = 10,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Content = new Label
					{
						Text = "ไม่พบข้อมูล \"ข่าวสารจากเรา\"",
						FontFamily = (string)Application.Current.Resources["DBOzoneX"],
						HorizontalTextAlignment = TextAlignment.Center,
						FontSize = 20,
						TextColor = (Color)Application.Current.Resources["LORNEVIACorporateDarkBlue"]
					}
				}
			};
			PanelRefresh_Information.Content = ResultInformation;
			layout.Children.Add(PanelRefresh_Information);

			PanelRefresh_Notification = new RefreshView
			{
				StyleId = "PanelRefresh_Notification",
				RefreshColor = (Color)Application.Current.Resources["LORNEVIACorporateDarkBlue"],
				IsVisible = false
			};
			ResultNotification = new CollectionView
			{
				StyleId = "ResultNotification",
				BackgroundColor = (Color)Application.Current.Resources["PageBackground"],
				RemainingItemsThreshold = 1,
				VerticalScrollBarVisibility = ScrollBarVisibility.Always
			};
			ResultNotification.RemainingItemsThresholdReached += ListNotification_RemainingItemsThresholdReached;
			var notificationTemplate = new NotificationItemTemplate { root = this };
			var notificationItems = new DataTemplate(notificationTemplate.LoadDataTemplate);
			notificationTemplate.parentValues = new object[] { notificationItems, ResultNotification, PanelRefresh_Notification, layout, this };
			ResultNotification.ItemTemplate = notificationItems;
			ResultNotification.EmptyView = new ContentView
			{
				Content = new Frame
				{
					HasShadow = false,
					BackgroundColor = Color.White,
					Margin = new Thickness(10, 5),
					Padding = new Thickness(10),
					CornerRadius = 10,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Content = new Label
					{
						Text = "ไม่พบข้อมูล \"ข้อความแจ้งเตือน\"",
						FontFamily = (string)Application.Current.Resources["DBOzoneX"],
						HorizontalTextAlignment = TextAlignment.Center,
						FontSize = 20,
						TextColor = (Color)Application.Current.Resources["LORNEVIACorporateDarkBlue"]
					}
				}
			};
			PanelRefresh_Notification.Content = ResultNotification;
			layout.Children.Add(PanelRefresh_Notification);

			Content = layout;
		}
	}
}
