/*
 * Builds the row template for the notification list in code. Each time the template is
 * instantiated it creates a four-column, four-row Grid, binds its labels to the item's TITLE,
 * NOTI_DATE_STR and MSG, and shows a PDF glyph or a cached remote image according to IsFileDataPdf
 * and IsFileDataImage. A transparent Frame laid over the content rows forwards taps, with the
 * bound item, to InformationGestureRecognizer_Tapped.
 */
using CustomerApp.Model;
using Newtonsoft.Json;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Notification
{
    public partial class Notification : ContentPage
    {
        /// <summary>
        /// Returns a template rather than a view, so every instantiation gets its own controls and
        /// its own tap recognizer.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            // A page-level resource wins over an application-level one with the same key. A key
            // missing from both makes the application indexer throw, and the casts at the call
            // sites fail if the resource has another type.
            object FindResource(string key)
            {
                return Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
            }

            // Columns are icon (auto), title (star), date (auto) and a fixed 35-unit chevron
            // column. Rows are a 3-unit top gap, the header row, a 50-unit message row and a
            // 1-unit separator row.
            return new DataTemplate(() =>
            {
                // define Grid UI. Note that we create a Grid control, add columns and rows, and add
                // up objects in code here - but you can use XAML if you want for the UI layout!
                var img = new Grid
                {
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition{Width = GridLength.Star},
                        new ColumnDefinition{Width = GridLength.Auto},
                        new ColumnDefinition{Width = new GridLength(35)},
                    },
                    RowDefinitions= {
                        new RowDefinition{Height = new GridLength(3)},
                        new RowDefinition{Height = GridLength.Star},
                        new RowDefinition{Height = new GridLength(50)},
                        new RowDefinition{Height = new GridLength(1)},
                    }
                };

                img.Children.Add(new Label
                {
                    Text = "\uf0e0",
                    FontFamily = (string)FindResource("FontAwesomeRegular"),
                    TextColor = (Color)FindResource("LORNEVIACorporateDarkBlue"),
                    FontSize = 25,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding =new Thickness(3,0)
                }, 0, 1);

                // set up our data binding for the title property:
                var imageLabel = new Label
                {
                    FontSize = 25,
                    FontFamily = (string)FindResource("DBOzoneX-Medium"),
                    TextColor = (Color)FindResource("LORNEVIACorporateDarkBlue"),
                    VerticalTextAlignment = TextAlignment.Center,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };

                // The path resolves against the row's BindingContext, which is the list item.
                imageLabel.SetBinding(Label.TextProperty, "TITLE");

                img.Children.Add(imageLabel, 1, 1);

                var dateLabel = new Label
                {
                    FontSize =  18,
                    FontFamily = (string)FindResource("DBOzoneX"),
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(10,0)
                };
                dateLabel.SetBinding(Label.TextProperty, "NOTI_DATE_STR");
                img.Children.Add(dateLabel, 2, 1);
                // Spanning columns 2 and 3 lets the date use the chevron column, which is empty in
                // row 1 because the chevron sits in row 2.
                Grid.SetColumnSpan(dateLabel, 2);

                // So the Column and Row definitions in this nested Grid
                // are separate from the columns and rows in grid above
                var titleGrid = new Grid
                {
                    ColumnSpacing=5,
                    Margin= new Thickness(0),
                    Padding= new Thickness(0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = GridLength.Auto },
                    },
                };

                titleGrid.Children.Add(new Label
                {
                    FontFamily = (string)FindResource("DBOzoneX"),
                    FontSize=20,
                    TextColor = Color.Black,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation

                }, 0, 0);
                // Children[0] is the message label only because it was added first, so reordering
                // the adds breaks this binding and the one below.
                titleGrid.Children[0].SetBinding(Label.TextProperty, "MSG");

                titleGrid.Children.Add(new Label
                {
                    Text = "\uf1c1",
                    FontFamily = (string)FindResource("FontAwesomeRegular"),
                    TextColor = (Color)FindResource("LORNEVIACorporateBlue"),
                    FontSize = 25,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center

                }, 1, 0);
                // The glyph and the image below share cell (1, 0), and their visibility bindings
                // decide which one shows.
                titleGrid.Children[1].SetBinding(IsVisibleProperty, "IsFileDataPdf");

                var fileImageSource = new UriImageSource
                {
                    CachingEnabled = true
                };
                // The nested path reads FILE_URL from the item's FILE_DATA object. With caching
                // on, rows that are recreated while scrolling reuse the downloaded image instead
                // of fetching it again.
                fileImageSource.SetBinding(UriImageSource.UriProperty, "FILE_DATA.FILE_URL");

                var fileImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 50,
                    WidthRequest = 50,
                };
                fileImage.SetBinding(IsVisibleProperty, "IsFileDataImage");
                fileImage.Source = fileImageSource;
                titleGrid.Children.Add(fileImage, 1, 0);

                // feed our  nested grid into the container grid
                img.Children.Add(titleGrid, 1, 2);
                // Placed at column 1 and spanning 2, the message block lines up under the title
                // and leaves column 0 empty as an indent. Column 3 stays free for the chevron.
                Grid.SetColumnSpan(titleGrid, 2);

                img.Children.Add(new Label
                {
                    Text = "\uf054",
                    FontFamily = (string)FindResource("FontAwesomeSolid"),
                    TextColor = Color.DarkGray,
                    FontSize = 15,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                }, 3, 2);

                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += InformationGestureRecognizer_Tapped;
                // The "." path makes the parameter the whole item, which the handler receives
                // through the tap event arguments.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var tapFrame = new Frame
                {
                    BackgroundColor = Color.Transparent,
                    HasShadow = false
                };
                tapFrame.GestureRecognizers.Add(tapGesture);
                // The Frame is added after the content, so it sits above it and catches taps
                // anywhere in rows 1–2 across all four columns. Its transparent background keeps
                // the content visible, and the top gap and separator rows stay outside the tap
                // area.
                img.Children.Add(tapFrame, 0, 1);
                Grid.SetColumnSpan(tapFrame, 4);
                Grid.SetRowSpan(tapFrame, 2);

                var separator = new BoxView
                {
                    BackgroundColor =Color.LightGray
                };
                // A 1-unit line across all four columns separates this row from the next.
                img.Children.Add(separator, 0, 3);
                Grid.SetColumnSpan(separator, 4);

                return img;
            });
        }
    }
}
