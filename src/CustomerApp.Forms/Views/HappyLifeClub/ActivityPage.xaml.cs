/*
 * Shows a list of activities fetched from a remote service, each as a tappable card whose reward
 * list and footer notes expand and collapse. The constructor enlarges the header and margins on
 * tablets, starts the asynchronous load and wires the back button. RefreshData posts to the
 * service, checks two success flags in the JSON reply, turns the activity collection into one card
 * plus a divider each in MainStack, then wires the taps that open ActivityPassedPage. One
 * FlagClick field is shared by the back button and both navigation handlers, so extra taps while a
 * navigation is awaited are ignored.
 */
using System;
using System.Collections.Generic;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPage : ContentPage
    {
        /// <summary>
        /// Tap guard shared by the back button and both push handlers. Each one sets it false
        /// before awaiting navigation and true afterwards, so any tap that arrives during a pending
        /// push or pop fails the check and does nothing. Because there is one field, a pending back
        /// navigation also blocks the forward taps, and the reverse.
        /// </summary>
        bool FlagClick = true;
        public ActivityPage()
        {
            InitializeComponent();
            // Keeps the page content within the iOS safe-area insets.
            iOSPage.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // Android and iOS tablets get the same taller header row and 45-unit side margins.
            // Phones keep the values set in XAML.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                   
                      RowHeader.Height = 55;
                    MainStack.Margin = new Thickness(45, 40, 45, 0);

                }
                else
                {
                }



            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    RowHeader.Height = 55;
                    MainStack.Margin = new Thickness(45, 40, 45, 0);
                }
                else
                {
                }

            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                }
                else
                {
                }

            }




            // RefreshData is async void, so the constructor does not wait for it. The page appears
            // first and the cards are appended when the reply arrives. Errors are caught inside
            // the method and shown as alerts.
            RefreshData();

            btnBack.GestureRecognizers.Add(new TapGestureRecognizer
            {

                Command = new Command(async () =>
                {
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
        /// Each call appends cards to MainStack without clearing it. It also adds another
        /// recognizer to bx2 and lbRewardPast, so it relies on running once per page, as the
        /// constructor does.
        /// </summary>
        async void RefreshData()
        {
            try
            {

                // The loading popup opens before the request. The finally block hides it on every
                // path, including a thrown exception.
                await PopupExtension.ShowLoading();
                // The request body is null. A reply that is not valid JSON makes JObject.Parse
                // throw, and the catch block shows the exception message.
                var JsonResult = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/getReward", null);
                var obj = JObject.Parse(JsonResult);
                if (obj != null)
                {
                    // The status token is compared as text. A JSON true and the string "True" both
                    // print as "True" and pass. Any other value skips rendering with no alert. A
                    // missing key throws and is reported by the catch block.
                    if (obj["status"].ToString() == "True")
                    {
                        // Parsing the output's text works both when output is a nested object and
                        // when it is a JSON-encoded string, because ToString on an object yields
                        // its JSON.
                        var output = JObject.Parse(obj["output"].ToString());

                        if (output["ProcessResult"]["Successed"].ToString() == "True")
                        {

                            // If the collection key is missing or null, iterating the result
                            // throws, and the catch block reports it.
                            var collection = JsonConvert.DeserializeObject<List<Activity_Model>>(output["ACTIVE_ACTIVITY_Collection"].ToString());

                            foreach (var item in collection)
                            {
                                MainStack.Children.Add(CreateDesignGridRadius(item));
                                // A thin divider follows every card. Its negative side margins let
                                // it run past MainStack's margin: -60 on Android tablets, where
                                // that margin is 45, and -15 elsewhere.
                                if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
                                {
                                    MainStack.Children.Add(new BoxView
                                    {
                                        HeightRequest = 1,
                                        BackgroundColor = Color.WhiteSmoke,
                                        Margin = new Thickness(-60, 10, -60, 10)
                                    });
                                }
                                else
                                {
                                    MainStack.Children.Add(new BoxView
                                    {
                                        HeightRequest = 1,
                                        BackgroundColor = Color.WhiteSmoke,
                                        Margin = new Thickness(-15, 10, -15, 10)
                                    });
                                }
                            }
                           
                        }
                        else
                        {
                            // Shows the service's own error message when the request was processed
                            // but not successful.
                            await DisplayAlert("แจ้งเตือน", output["ProcessResult"]["ErrorMessage"].ToString(), "OK");
                        }
                    }
                }
                // Both recognizers are added whatever the status checks decided. They are skipped
                // only if an exception was thrown earlier. Both open the same page.
                bx2.GestureRecognizers.Add(new TapGestureRecognizer
                {

                    Command = new Command(ActivityPage_Tapped)
                });
                lbRewardPast.GestureRecognizers.Add(new TapGestureRecognizer
                {

                    Command = new Command(ActivityPage_Tapped1)
                });
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }

            finally
            {
                await PopupExtension.HideLoading();
            }
        }
        /// <summary>
        /// Builds one card as a three-column grid (star, auto, star). Row 0 holds the banner, row 1
        /// the icon, title and arrow, and row 2 the hidden reward panel. The local i tracks the
        /// current row. Tapping anywhere on the card toggles the panel.
        /// </summary>
        Grid CreateDesignGridRadius(Activity_Model item)
        {
            int i = 0;
            Grid btn = new Grid
            {
                ColumnSpacing = 10,
                RowSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1,GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1,GridUnitType.Auto)},
                    new ColumnDefinition {Width = new GridLength(1,GridUnitType.Star)},
                   },
                RowDefinitions =
                    {
                    new RowDefinition {Height = new GridLength(1,GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1,GridUnitType.Star)}

                    },
            };


            // The banner is added only when its URL is non-empty. A malformed URL makes new Uri
            // throw, which leaves this method and lands in RefreshData's catch. Cards already
            // added stay, and the rest are not built. Android uses AspectFill on every idiom, iOS
            // tablets use Fill, which stretches, and iOS phones use AspectFill.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (!string.IsNullOrEmpty(item.IMAGE_BANNER_URL))
                {
                    CachedImage image = new CachedImage
                    {
                        Source = ImageSource.FromUri(new Uri(item.IMAGE_BANNER_URL)),
                        Aspect = Aspect.AspectFill,
                        BackgroundColor = Color.Transparent,
                        Margin = new Thickness(0, 0, 0, 0)
                    };
                    btn.Children.Add(image, 0, i);
                    Grid.SetColumnSpan(image, 3);
                }
            }
            if (Device.RuntimePlatform == Device.iOS)
            {

                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    if (!string.IsNullOrEmpty(item.IMAGE_BANNER_URL))
                    {
                        CachedImage image = new CachedImage
                        {
                            Source = ImageSource.FromUri(new Uri(item.IMAGE_BANNER_URL)),
                            Aspect = Aspect.Fill,
                            BackgroundColor = Color.Transparent,
                            Margin = new Thickness(0, 0, 0, 0)
                        };
                        btn.Children.Add(image, 0, i);
                        Grid.SetColumnSpan(image, 3);
                    }
                }


            }

            if (Device.RuntimePlatform == Device.iOS)
            {

                if (Device.Idiom == TargetIdiom.Phone)
                {
                    if (!string.IsNullOrEmpty(item.IMAGE_BANNER_URL))
                    {
                        CachedImage image = new CachedImage
                        {
                            Source = ImageSource.FromUri(new Uri(item.IMAGE_BANNER_URL)),
                            Aspect = Aspect.AspectFill,
                            BackgroundColor = Color.Transparent,
                            Margin = new Thickness(0, 0, 0, 0)
                        };
                        btn.Children.Add(image, 0, i);
                        Grid.SetColumnSpan(image, 3);
                    }
                }


            }
            // i advances even when no banner was added. In that case row 0 stays empty, and the
            // title row is row 1 either way.
            i++;
            // With an icon, the icon sits in column 0 and the title in the auto-width column 1.
            // Without one, the title spans columns 0 and 1. The arrow takes column 2 in both
            // layouts.
            if (!string.IsNullOrEmpty(item.IMAGE_ICON_URL))
            {
                CachedImage image_icon = new CachedImage
                {
                    Source = ImageSource.FromUri(new Uri(item.IMAGE_ICON_URL)),

                    BackgroundColor = Color.Transparent,
                    HeightRequest = 60,
                    WidthRequest = 60

                };
                btn.Children.Add(image_icon, 0, i);
               
                Label lbTitle = new Label
                {
                    Text=item.HEAD_TITLE,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    TextColor = Color.FromHex("0057a8")
                };
                btn.Children.Add(lbTitle, 1, i);
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        lbTitle.FontSize = 25;
                    }
                }
            }
               
            else
            {
                Label lbTitle = new Label
                {
                    Text = item.HEAD_TITLE,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    TextColor = Color.FromHex("0057a8")
                };
                btn.Children.Add(lbTitle, 0, i);
                Grid.SetColumnSpan(lbTitle, 2);
            }

            // Loads a bundled image by name. The tap handler below rotates it to show whether the
            // card is open.
            var imageArrow = new Image
            {
                Source = ImageSource.FromFile("ArrowBlue"),
                HeightRequest = 10,
                WidthRequest = 10,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 5, 0, 0)
            };
            btn.Children.Add(imageArrow, 2, i);
            i++;

            // Starts collapsed. It holds every reward title, the person names under each reward
            // and the footer notes, so the single IsVisible flag hides or shows them all together.
            var stackReward = new StackLayout
            {
                IsVisible = false,
                Margin = new Thickness(0, 10, 0, 0)
            };
            btn.Children.Add(stackReward, 0, i);
            Grid.SetColumnSpan(stackReward, 3);
            // Each reward adds its bold title followed by one plain label per person, in
            // collection order. A null reward or person collection throws, like the banner URL
            // case.
            foreach (var reward in item.REWARD_Collection)
            {

                Label lbTitleReward = new Label
                {
                    Text = reward.TITLE_REWARD,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                     TextColor = Color.FromHex("0057a8")
                };

             
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        lbTitleReward.FontSize = 24;
                    }
                }
                stackReward.Children.Add(lbTitleReward);
                foreach (var person in reward.PERSON_Collection)
                {
                    Label lbPersonReward = new Label
                    {
                        Text = person.NAME,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Start,
                        Style = (Style)Application.Current.Resources["labelStyle"],
                        TextColor = Color.Black
                    };

                    stackReward.Children.Add(lbPersonReward);

                }
            }




            // The footer block is appended after all rewards, inside the collapsible panel, so it
            // is hidden along with them.
            var stackDetail = new StackLayout();
            stackDetail.Margin = new Thickness(0, 10, 0, 0);

            stackReward.Children.Add(stackDetail);
            // Two columns: a star-width column for the bullet and an auto-width column for the
            // note text.
            var gridSpot = new Grid
            {
                ColumnSpacing = 10,
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width= new GridLength(1,GridUnitType.Star)},
                    new ColumnDefinition{Width= new GridLength(1,GridUnitType.Auto)}
                },
                RowDefinitions =
                {
                    new RowDefinition{Height= new GridLength(1,GridUnitType.Star)},

                }
            };
            stackDetail.Children.Add(gridSpot);

            //== ADD Footer
            int j = 0;
            // j is the row for each note: the bullet goes in column 0 and the text in column 1. A
            // row definition is added per note after the one predefined row. With two notes, rows
            // 0 and 1 are filled and three definitions exist.
            foreach (var memo in item.FOOTER_Collection)
            {
                var lbMemo = new Label
                {
                    Text = "•",
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, -1, 0, 0),

                    Style = (Style)Application.Current.Resources["labelStyle"],
                    TextColor = Color.Black
                };

               

                gridSpot.Children.Add(lbMemo, 0, j);

                var lbMemoTitle = new Label
                {
                    Text = memo.TITLE,
                    VerticalTextAlignment = TextAlignment.Start,

                    Style = (Style)Application.Current.Resources["labelStyle"],
                    TextColor = Color.Black
                };

               
                gridSpot.Children.Add(lbMemoTitle, 1, j);

                gridSpot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                j++;
            }

            // The open or closed state lives in this card's own stackReward.IsVisible, captured by
            // the closure, so each card toggles independently. The arrow rotation goes between 0
            // and 180.
            var tapGestureRecognizer = new TapGestureRecognizer();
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

            btn.GestureRecognizers.Add(tapGestureRecognizer);

            return btn;
        }
        /// <summary>
        /// Pushes ActivityPassedPage without animation. The push is behind the shared FlagClick
        /// guard, so repeated taps on bx2 while it is pending are ignored.
        /// </summary>
        async void ActivityPage_Tapped()
        {
            if (FlagClick)
        {
            FlagClick = false;

            await Navigation.PushAsync(new ActivityPassedPage(),false);
            FlagClick = true;

        }

        }
        /// <summary>
        /// Same behaviour as ActivityPage_Tapped, bound to lbRewardPast. Both read and write the
        /// same guard, so a tap on either is ignored while a push from the other is pending.
        /// </summary>
        async void ActivityPage_Tapped1()
        {
            if (FlagClick)
        {
            FlagClick = false;

            await Navigation.PushAsync(new ActivityPassedPage(),false);
            FlagClick = true;

        }

        }
    }

}
