/*
 * Builds a detail page for one past activity. The constructor sets the safe area and tablet
 * margins, starts RefreshData without awaiting it and wires the back button. RefreshData shows a
 * loading popup, adds the card from CreateDesignGridRadius and a divider line to MainStack, then
 * hides the popup. The card is a three-column grid with a banner row, a header row ending in an
 * arrow, and a hidden section of rewards and footer bullets. Tapping anywhere on the card shows or
 * hides that section and flips the arrow.
 */
using System;
using CustomerApp.Model;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPassedDetailPage : ContentPage
    {
        /// <summary>
        /// Guards the back button: it is false while a pop is running, so taps during the pop are
        /// ignored.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// The activity is only passed on to RefreshData; the page keeps no reference to it.
        /// </summary>
        public ActivityPassedDetailPage(Activity_Model item)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            ///on Device Android Tablet
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                // Android and iOS tablets get the same 45/40/45 margins; phones keep the margin
                // from the XAML.
                MainStack.Margin = new Thickness(45,40,45,0);
            }
            //on Device iOS Tablet
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                MainStack.Margin = new Thickness(45, 40, 45, 0);
            }
            // RefreshData is async void and is not awaited, so the constructor can go on to wire
            // the back button before the card is added.
            RefreshData(item);
            
            btnBack.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Clearing the flag before PopAsync and setting it back after its await drops
                    // any second tap that arrives while the pop is running.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PopAsync();
                        FlagClick = true;

                    }
                })
            });
        }
        /// <summary>
        /// Errors here, such as a malformed image URL making new Uri throw, cannot reach the caller
        /// of an async void method, so the catch shows them in an alert instead.
        /// </summary>
        async void RefreshData(Activity_Model _data)
        {
            try
            {
                await PopupExtension.ShowLoading();
                // The card goes first and the divider second, so the line always sits under the
                // card.
                MainStack.Children.Add(CreateDesignGridRadius(_data));
                if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
                {
                    // Negative side margins stretch the line past the stack's edges, by 60 units
                    // on Android tablets and by 15 on all other devices.
                    MainStack.Children.Add(new BoxView { HeightRequest = 1,  BackgroundColor = Color.WhiteSmoke, Margin = new Thickness(-60, 10, -60, 10) });
                }
                else
                {
                    MainStack.Children.Add(new BoxView { HeightRequest = 1,  BackgroundColor = Color.WhiteSmoke, Margin = new Thickness(-15, 10, -15, 10) });
                }

                
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs on success and on failure, so the loading popup is always closed.
                await PopupExtension.HideLoading();
            }


        }
        /// <summary>
        /// Grid rows are filled in order: row 0 banner, row 1 icon, title and arrow, row 2 the
        /// reward section. The row counter moves on even when a row gets no content, so these
        /// positions never shift.
        /// </summary>
        Grid CreateDesignGridRadius(Activity_Model item)
        {
            int row = 0;
            Grid btn = new Grid
            {
                ColumnSpacing = 10,
                RowSpacing = 10,
                ColumnDefinitions =
                        {
                            new ColumnDefinition {Width=new GridLength(1,GridUnitType.Star)},
                            new ColumnDefinition {Width=new GridLength(1,GridUnitType.Auto)},
                            new ColumnDefinition {Width=new GridLength(1,GridUnitType.Star)}
                        },
                RowDefinitions =
                        {
                            new RowDefinition {Height = new GridLength(1,GridUnitType.Star) },
                            new RowDefinition {Height = new GridLength(1,GridUnitType.Star) },

                        },

            };
            //====================== IMAGE ROW ONE ===================//
            if (Device.RuntimePlatform == "Android")
            {
                // A banner is added only when the URL is neither null nor empty; otherwise row 0
                // stays empty.
                if (!(item.IMAGE_BANNER_URL is null) && item.IMAGE_BANNER_URL != "")
                {
                    // Android phones and tablets both use AspectFill, which fills the area and
                    // crops the image.
                    var imageBanner = new FFImageLoading.Forms.CachedImage
                    {
                        Source = ImageSource.FromUri(new Uri(item.IMAGE_BANNER_URL)),
                        BackgroundColor = Color.Transparent,
                        Aspect = Aspect.AspectFill,
                        Margin = new Thickness(0, 0, 0, 0),

                    };
                    // The banner spans all three columns, so it covers the full width of the card.
                    btn.Children.Add(imageBanner, 0, row);
                    Grid.SetColumnSpan(imageBanner, 3);
                }

            }
            // Only iOS tablets use Aspect.Fill, which stretches the banner to the cell. Idioms not
            // checked here, such as desktop, get no banner.
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                if (!(item.IMAGE_BANNER_URL is null) && item.IMAGE_BANNER_URL != "")
                {
                    var imageBanner = new FFImageLoading.Forms.CachedImage
                    {
                        Source = ImageSource.FromUri(new Uri(item.IMAGE_BANNER_URL)),
                        BackgroundColor = Color.Transparent,
                        Aspect = Aspect.Fill,
                        Margin = new Thickness(0, 0, 0, 0),
                    };
                    btn.Children.Add(imageBanner, 0, row);
                    Grid.SetColumnSpan(imageBanner, 3);
                }
            }
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
            {
                if (!(item.IMAGE_BANNER_URL is null) && item.IMAGE_BANNER_URL != "")
                {
                    var imageBanner = new FFImageLoading.Forms.CachedImage
                    {
                        Source = ImageSource.FromUri(new Uri(item.IMAGE_BANNER_URL)),
                        BackgroundColor = Color.Transparent,
                        Aspect = Aspect.AspectFill,
                        Margin = new Thickness(0, 0, 0, 0),
                    };
                    btn.Children.Add(imageBanner, 0, row);
                    Grid.SetColumnSpan(imageBanner, 3);
                }
            }
            // Always run, so the header stays in row 1 whether or not a banner was added.
            row += 1;
            if (!(item.IMAGE_ICON_URL is null) && item.IMAGE_ICON_URL != "")
            {
                // With an icon, the 60 by 60 image takes column 0 and the title takes the
                // Auto-width column 1.
                btn.Children.Add(new FFImageLoading.Forms.CachedImage
                {
                    Source = ImageSource.FromUri(new Uri(item.IMAGE_ICON_URL)),
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 60,
                    WidthRequest = 60,
                }, 0, row);
                btn.Children.Add(new Label
                {
                    Text = item.HEAD_TITLE,
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"],
                    TextColor = Color.FromHex("0057a8"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,

                }, 1, row);
            }
            else
            {
                // Without an icon, the title spans columns 0 and 1 and starts at the left edge.
                var titleLabel = new Label
                {
                    Text = item.HEAD_TITLE,
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"],
                    TextColor = Color.FromHex("0057a8"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,

                };
                btn.Children.Add(titleLabel, 0, row);
                Grid.SetColumnSpan(titleLabel, 2);
                if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
                {
                    // Android tablets get a larger title only in this no-icon branch; a title next
                    // to an icon keeps the style size.
                    titleLabel.FontSize = 25;
                }
            }

            // The arrow sits at the top of column 2 and is shared with the tap handler, which
            // rotates it.
            var imageArrow = new Image()
            {
                Source = ImageSource.FromFile("ArrowBlue"),
                HeightRequest = 10,
                WidthRequest = 10,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 5, 0, 0),
            };
            btn.Children.Add(imageArrow, 2, row);

            // The reward section uses row 2.
            row += 1;
            //=============== Reward ===============//
            var stackReward = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                IsVisible = false,
            };
            // The reward section starts hidden and spans all columns; the tap handler shows it.
            btn.Children.Add(stackReward, 0, row);
            Grid.SetColumnSpan(stackReward, 3);
            // Each reward adds a bold title, then one plain label per person, all stacked in the
            // order of the collections. A reward with no persons shows only its title.
            foreach (var item_reward in item.REWARD_Collection)
            {
                var _mainLabel = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"],
                    TextColor = Color.FromHex("0057a8"),
                    Text = item_reward.TITLE_REWARD,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                };
                if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
                {
                    _mainLabel.FontSize = 24;
                }
                stackReward.Children.Add(_mainLabel);
                foreach (var _item_person in item_reward.PERSON_Collection)
                {
                    var _rewardLabel = new Label()
                    {
                        Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                        TextColor = Color.Black,
                        Text = _item_person.NAME,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Start,
                    };
                    stackReward.Children.Add(_rewardLabel);
                }

            }

            var stack = new StackLayout()
            {
                Margin = new Thickness(0, 10, 0, 0),
            };
            // The footer stack is placed inside the reward section, so the footer bullets also
            // appear only when the card is expanded.
            stackReward.Children.Add(stack);
            var mainRadiusGrid = new Grid()
            {

                Margin = new Thickness(0, 15, 0, 0),
                ColumnSpacing = 10,
                RowSpacing = 0,
                ColumnDefinitions =
                        {
                            new ColumnDefinition {Width=new GridLength(1,GridUnitType.Star)},
                            new ColumnDefinition {Width=new GridLength(1,GridUnitType.Auto)},
                        },
                RowDefinitions =
                        {
                            new RowDefinition {Height = new GridLength(1,GridUnitType.Star) },
                        },
            };
            stack.Children.Add(mainRadiusGrid);
            // Row index inside mainRadiusGrid, separate from the outer grid's row counter.
            var r = 0;

            // Each footer item takes one row: a bullet in column 0 and its title in the Auto
            // column 1. With no footer items the grid stays empty.
            foreach (var item_foot in item.FOOTER_Collection)
            {
                //Point
                var _radiusLabel = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                    TextColor = Color.Black,
                    Text = "•",
                    Margin = new Thickness(0, -1, 0, 0),
                    VerticalTextAlignment = TextAlignment.Start,

                };
                // The -1 top margin nudges the bullet up to line up with the first line of the
                // title.
                mainRadiusGrid.Children.Add(_radiusLabel, 0, r);

                var _pointLabel = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                    TextColor = Color.Black,
                    Text = item_foot.TITLE,
                    VerticalTextAlignment = TextAlignment.Start,
                };

                mainRadiusGrid.Children.Add(_pointLabel, 1, r);

                // The grid starts with one row definition, and each item adds another. With 2
                // items, rows 0 and 1 are filled and there are 3 definitions, so the last one is
                // always empty.
                mainRadiusGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                r += 1;
            }

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The handler reads IsVisible to decide the new state, so each tap switches between
            // collapsed (arrow at 0) and expanded (arrow at 180).
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                if (stackReward.IsVisible)
                {
                    stackReward.IsVisible = false;
                    imageArrow.Rotation = 0;
                }
                else
                {
                    stackReward.IsVisible = true;
                    imageArrow.Rotation = 180;
                }
            };
            // The recognizer is attached to the whole grid, so a tap on the banner, the title or
            // the open reward list also toggles it.
            btn.GestureRecognizers.Add(tapGestureRecognizer);
            return btn;
        }
    }
}
