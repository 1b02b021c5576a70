/*
 * Builds the notification page and, in code, the row template for its notification list. The
 * constructor loads the XAML, sets the page title and sets up the ctlMenu control with this page's
 * Navigation, page flag and the page itself. NotificationItemTemplate wraps
 * CreateNotificationItem, so each row is a freshly built Grid whose labels, icons and image bind
 * by property name to the item that is that row's BindingContext. Fonts and colours come through
 * FindResource, which prefers page resources over application ones. A tap anywhere on a row
 * reaches NotificationGestureRecognizer_Tapped with that row's item as the parameter.
 */
using CustomerApp.ViewModels.Notification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Notification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notification : ContentPage
    {
        #region Lifecycle Method

        #region Constructors

        public Notification()
        {
            // InitializeComponent must run first, because it creates ctlMenu from the XAML and the
            // constructor uses that control two lines later.
            InitializeComponent();
            Title = "알림";
            this.ctlMenu.ViewCell_RightMenu(this.Navigation, ConstantApp.FLAG_PAGE.NOTI_PAGE, this, false, "");
        }

        #endregion Constructors
        #endregion Lifecycle Method

        #region Item Template

        /// <summary>
        /// Each read of this property builds a new DataTemplate. The template calls
        /// CreateNotificationItem once for every row it creates, so no views are shared between
        /// rows.
        /// </summary>
        private DataTemplate NotificationItemTemplate => new DataTemplate(CreateNotificationItem);

        private object FindResource(string key)
        {
            // A key in the page's own dictionary wins over an application-wide key with the same
            // name. The null check covers a page that has no dictionary of its own.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Falls back to the application dictionary. Callers cast the result straight to string
            // or Color, so the key must resolve to a value of that type.
            return Application.Current.Resources[key];
        }

        private View CreateNotificationItem()
        {
            // Columns are icon (Auto), title (Star, takes the leftover width), date (Auto) and a
            // fixed 25-unit arrow column.
            var itemGrid = new Grid();
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
            // Rows are a 3-unit top gap, the Star header row, a 50-unit message row and a 1-unit
            // separator row.
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            // The glyph comes from the FontAwesomeRegular font. Column 0 is Auto, so its width is
            // this 25-point glyph plus 3 units of padding on each side.
            var iconLabel = new Label
            {
                Text = "\uF0E0",
                FontFamily = (string)FindResource("FontAwesomeRegular"),
                TextColor = (Color)FindResource("IxdaRenDarkBlue"),
                FontSize = 25,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(3, 0)
            };
            Grid.SetColumn(iconLabel, 0);
            Grid.SetRow(iconLabel, 1);
            itemGrid.Children.Add(iconLabel);

            var titleLabel = new Label
            {
                FontSize = 25,
                FontFamily = (string)FindResource("DBOzoneX-Medium"),
                TextColor = (Color)FindResource("IxdaRenDarkBlue"),
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumn(titleLabel, 1);
            // The path is resolved against the row's BindingContext, which is the notification
            // item. MaxLines 1 with TailTruncation keeps a long title on one line inside the Star
            // column.
            titleLabel.SetBinding(Label.TextProperty, "TITLE");
            itemGrid.Children.Add(titleLabel);

            var dateLabel = new Label
            {
                FontSize = 18,
                FontFamily = (string)FindResource("DBOzoneX"),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(10, 0)
            };
            Grid.SetRow(dateLabel, 1);
            Grid.SetColumn(dateLabel, 2);
            // Spanning columns 2 and 3 lets the date also use the 25-unit arrow column, which row
            // 1 otherwise leaves empty.
            Grid.SetColumnSpan(dateLabel, 2);
            dateLabel.SetBinding(Label.TextProperty, "NOTI_DATE_STR");
            itemGrid.Children.Add(dateLabel);

            var messageGrid = new Grid
            {
                ColumnSpacing = 5,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            // The message area sits under the title and date (columns 1–2), leaving the icon
            // column blank and the arrow column free.
            Grid.SetRow(messageGrid, 2);
            Grid.SetColumn(messageGrid, 1);
            Grid.SetColumnSpan(messageGrid, 2);
            messageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            messageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var messageLabel = new Label
            {
                FontSize = 20,
                FontFamily = (string)FindResource("DBOzoneX"),
                TextColor = Color.Black,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(messageLabel, 0);
            messageLabel.SetBinding(Label.TextProperty, "MSG");
            messageGrid.Children.Add(messageLabel);

            var pdfLabel = new Label
            {
                Text = "\uF1C1",
                FontFamily = (string)FindResource("FontAwesomeRegular"),
                TextColor = (Color)FindResource("IxdaRenBlue"),
                FontSize = 25,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The PDF icon and fileImage share column 1. Their bound visibility flags decide which
            // of them shows; when both flags are false, the Auto column takes no width.
            Grid.SetColumn(pdfLabel, 1);
            pdfLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFileDataPdf");
            messageGrid.Children.Add(pdfLabel);

            var fileImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                WidthRequest = 50
            };
            Grid.SetColumn(fileImage, 1);
            fileImage.SetBinding(VisualElement.IsVisibleProperty, "IsFileDataImage");
            // With CachingEnabled set, a downloaded image is reused instead of being fetched again
            // each time a row is recreated.
            var fileImageSource = new UriImageSource { CachingEnabled = true };
            // The dotted path first reads FILE_DATA on the item and then reads FILE_URL on that
            // object.
            fileImageSource.SetBinding(UriImageSource.UriProperty, "FILE_DATA.FILE_URL");
            fileImage.Source = fileImageSource;
            messageGrid.Children.Add(fileImage);

            itemGrid.Children.Add(messageGrid);

            var arrowLabel = new Label
            {
                Text = "\uF054",
                FontFamily = (string)FindResource("FontAwesomeSolid"),
                TextColor = Color.DarkGray,
                FontSize = 15,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(arrowLabel, 2);
            Grid.SetColumn(arrowLabel, 3);
            itemGrid.Children.Add(arrowLabel);

            // The transparent frame is added after the content, so it sits on top across rows 1–2
            // and all four columns and takes taps for the whole row.
            var tapFrame = new Frame
            {
                BackgroundColor = Color.Transparent,
                HasShadow = false
            };
            Grid.SetRow(tapFrame, 1);
            Grid.SetColumn(tapFrame, 0);
            Grid.SetColumnSpan(tapFrame, 4);
            Grid.SetRowSpan(tapFrame, 2);
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += NotificationGestureRecognizer_Tapped;
            // The path "." binds the item itself, so the Tapped handler receives the tapped
            // notification as its parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            tapFrame.GestureRecognizers.Add(tapGesture);
            itemGrid.Children.Add(tapFrame);

            // The 1-unit light-gray BoxView spans all four columns and draws the line between
            // rows.
            var separator = new BoxView { BackgroundColor = Color.LightGray };
            Grid.SetRow(separator, 3);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 4);
            itemGrid.Children.Add(separator);

            return itemGrid;
        }

        #endregion Item Template
    }
}
