/*
 * Shows, as cards, the insurance plans that match a product recommendation, with a link to each
 * plan's web page. The constructor stores the caller's plan list and recommendation model and sets
 * up the shared tab menu as the binding context. Each time the page appears, LoadData matches the
 * two sets by trimmed, upper-cased plan ID. It reorders the recommendation's plans to follow the
 * plan list's order and binds the matching plans to Product_List, or alerts when none match.
 * CreateStack builds one card per plan, and the tap handlers open plan links or dim unselected
 * cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using FFImageLoading.Forms;

using CustomerApp.Controller;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Model;
using CustomerApp.Controls;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class VatSearch : ContentPage
    {

        /// <summary>
        /// Cleared while a card's link tap is being handled and set back afterwards, so a tap is
        /// acted on only when the flag is true.
        /// </summary>
        bool FlagClick = true;
        List<ProductRecommendationModel> PlanData = new List<ProductRecommendationModel>();
        V_PRODUCT_MODEL RecomData = new V_PRODUCT_MODEL();

        public VatSearch(List<ProductRecommendationModel> _planData,V_PRODUCT_MODEL _data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            // The menu model that SetResposiveMainMenu returns is also the page's binding context,
            // so the XAML bindings resolve against it.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "VatSearch", this, showBackButton: true);
            BindingContext = TabMenuModel;

            RecomData = new V_PRODUCT_MODEL();
            RecomData = _data;

            PlanData = new List<ProductRecommendationModel>();
            PlanData = _planData;

        }

        /// <summary>
        /// This runs on every appearance, including a return from a pushed page, so LoadData runs
        /// again each time on the already reordered recommendation collection.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadData();
        }

        int itemCount = 0;
        private async Task LoadData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // The IDs are trimmed and upper-cased on both sides, so " abc" and "ABC" count as
                // the same plan.
                var planList = RecomData.V_PRODUCT_RECOMMEND_Collection.Select(x => x.PLAN_ID.Trim().ToUpper());
                // This query is lazy: it keeps PlanData's order and is evaluated again by Any()
                // and again when the list enumerates it as ItemsSource.
                var planMatching = PlanData.Where((planRow) => planList.Any((x) => x == planRow.PlanID.Trim().ToUpper()));
                var newSortPlanList = planMatching.Select(x => x.PlanID.Trim().ToUpper()).ToList();
                // Drops recommended plans that have no match and tags each remaining one, via
                // SetSequene, with its position in newSortPlanList, then orders by that. Example:
                // PlanData IDs [" b", "A", "C"] and recommended ["a", "B"] give newSortPlanList
                // ["B", "A"], so "B" gets 1-less index 0, "a" gets 1, and the result is [B, a].
                RecomData.V_PRODUCT_RECOMMEND_Collection = RecomData.V_PRODUCT_RECOMMEND_Collection.Where(p => newSortPlanList.Any(x => x == p.PLAN_ID.Trim().ToUpper())).Select(p => p.SetSequene(newSortPlanList.IndexOf(p.PLAN_ID.Trim().ToUpper()))).OrderBy(y => y.Sequene).ToList();
                if (planMatching != null && planMatching.Any())
                {
                    Product_List.ItemsSource = planMatching;
                }
                else
                {
                    // When nothing matches, the page stays open with an empty list; only the alert
                    // is shown.
                    await DisplayAlert("แจ้งเตือน", "ไม่มีแบบประกันที่เข้ากับข้อมูลที่ท่านเลือก", "OK");
                    return;
                }
            }
            catch (Exception e)
            {
                // Any failure while loading shows a generic alert and closes this page without
                // animation.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                await Navigation.PopAsync(false);
            }
            finally
            {
                // Runs on every path, including the early return above, so the loading popup never
                // stays up.
                await PopupExtension.HideLoading();
            }

        }

        /// <summary>
        /// Builds one plan card: a horizontal stack whose binding context carries the plan ID,
        /// wrapping a rounded container that holds a one-column grid. The grid's rows are the
        /// image, the title, the four description bullets and a 40-unit action band.
        /// </summary>
        private View CreateStack(ProductRecommendationModel item)
        {
            StackLayout stack = new StackLayout()
            {

                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(5, 0, 5, 0),
                BindingContext = new PLAN_ID_MODEL
                {
                    PLAND_ID = item.PlanID,
                },

            };

            GridRadius wrapper = new GridRadius
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RoundedCornerRadius = 10
            };
            // Android tablets get a smaller corner radius than other devices.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                wrapper.Margin = new Thickness(0, 0, 0, 0);
                wrapper.RoundedCornerRadius = 4;
            }

            stack.Children.Add(wrapper);

            var coycodeLabel = new Grid()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 265,
                RowSpacing = 0,
            };
            // Tablets use a 400-unit card width and phones 265; the image widths below match these
            // values.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                coycodeLabel.WidthRequest = 400;
            }

            coycodeLabel.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            // The first row has a fixed height, 225 on tablets and 149.06 otherwise, so every
            // card's image area lines up. The Auto title row and the Star bullet row share what
            // remains above the fixed bottom band.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                coycodeLabel.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(225)
                });

            }
            else
            {
                coycodeLabel.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(149.06)
                });
            }
            coycodeLabel.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            coycodeLabel.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            coycodeLabel.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(40)
            });

            wrapper.Children.Add(coycodeLabel);

            var img = new CachedImage
            {
                Source = item.Image,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                LoadingPlaceholder = ImageSource.FromFile("default_Product"),
                ErrorPlaceholder = ImageSource.FromFile("default_Product"),
            };
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                img.WidthRequest = 400;
            }
            else
            {
                img.WidthRequest = 265;
            }
            // The image goes in row 0 and keeps its aspect ratio within the fixed row height. The
            // default product image is shown while it loads or if it fails to load.
            coycodeLabel.Children.Add(img, 0, 0);

            var title = new Label
            {
                Text = item.Title,
                Margin = new Thickness(10, 10, 10, 20),
                FontSize = 30,
                Style = (Style)App.Current.Resources["labelBoldStyle"],
                TextColor = Color.FromHex("#0A5DAB")
            };

            coycodeLabel.Children.Add(title, 0, 1);

            StackLayout verticalStackLayout = new StackLayout()
            {

                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 0, 0, 20),
                Spacing = 5
            };


            coycodeLabel.Children.Add(verticalStackLayout, 0, 2);

            var stack1 = new StackLayout()
            {

                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0),
            };

            // The four bullet rows follow the same pattern, a fresh bullet icon next to a bold
            // label, filled from Description1 to Description4 in order.
            verticalStackLayout.Children.Add(stack1);
            stack1.Children.Add(IconBullet());

            stack1.Children.Add(new Label
            {
                Margin = new Thickness(0),
                Style = (Style)App.Current.Resources["labelBoldStyle"],
                Text = item.Description1,
            });


            var stack2 = new StackLayout()
            {

                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0),
            };
            verticalStackLayout.Children.Add(stack2);
            stack2.Children.Add(IconBullet());

            stack2.Children.Add(new Label
            {
                Margin = new Thickness(0),
                Style = (Style)App.Current.Resources["labelBoldStyle"],
                Text = item.Description2,
            });


            var stack3 = new StackLayout()
            {

                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0),
            };
            verticalStackLayout.Children.Add(stack3);
            stack3.Children.Add(IconBullet());

            stack3.Children.Add(new Label
            {
                Margin = new Thickness(0),
                Style = (Style)App.Current.Resources["labelBoldStyle"],
                Text = item.Description3,
            });


            var stack4 = new StackLayout()
            {

                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0),
            };
            verticalStackLayout.Children.Add(stack4);
            stack4.Children.Add(IconBullet());

            stack4.Children.Add(new Label
            {
                Margin = new Thickness(0),
                Style = (Style)App.Current.Resources["labelBoldStyle"],
                Text = item.Description4,
            });

            var stackBottom = new StackLayout()
            {

                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
            };
            stackBottom.Margin = new Thickness(0, 0, 0, 0);

            coycodeLabel.Children.Add(stackBottom, 0, 3);

            // The negative top margin pulls the blue band up by 3 units, closing any gap above it
            // within the bottom row.
            var detail_Layout = new StackLayout()
            {
                Margin = new Thickness(0, -3, 0, 0),
                BackgroundColor = Color.FromHex("#0057a8"),
                VerticalOptions = LayoutOptions.End

            };

            stackBottom.Children.Add(detail_Layout);


            var detailButton = new Label()
            {
                Margin = new Thickness(0, 5, 0, 0),
                FontSize = 32,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)App.Current.Resources["labelBoldStyle"],
                Text = "สนใจผลิตภัณฑ์",
                TextColor = Color.White
            };

            detail_Layout.Children.Add(detailButton);

            // Tapping the band opens the plan's URL only when it parses as an absolute URI; an
            // empty or relative URL does nothing.
            detail_Layout.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        if (Uri.TryCreate(item.URL, UriKind.Absolute, out Uri productUri))
                        {
                            Device.OpenUri(productUri);
                        }
                        FlagClick = true;
                    }

                }),
            });

            return stack;
        }

        /// <summary>
        /// Expects the sender to be a StackLayout among stackMain's children. The tapped one is
        /// shown at full opacity and every other child is dimmed to 0.5.
        /// </summary>
        private void Tgr_Tapped(object sender, EventArgs e)
        {
            var stack = sender as StackLayout;
            stack.Opacity = 1;
            foreach (var v in stackMain.Children)
            {
                if (v == stack)
                {
                    v.Opacity = 1;
                }
                else
                {
                    v.Opacity = 0.5;
                }
            }
        }


        /// <summary>
        /// A new Image is built on every call because a Xamarin.Forms view can belong to only one
        /// parent, so one bullet cannot be shared across rows.
        /// </summary>
        private Image IconBullet()
        {
            return new Image
            {
                Margin = new Thickness(0, 2, 0, 0),
                HeightRequest = 15,
                Source = "VectorSmart1",
                WidthRequest = 15,
                VerticalOptions = LayoutOptions.Start
            };
        }

        private void Product_List_ItemAppearing(PanCardView.CardsView view, PanCardView.EventArgs.ItemAppearingEventArgs args)
        {
            var v = view.SelectedIndex;
        }

        /// <summary>
        /// Reads the link from the tap's CommandParameter. It opens the link only when IsNotNull
        /// passes, building the Uri from the string directly.
        /// </summary>
        private void ProductDetail_Tapped(object sender, EventArgs e)
        {
            var link = (e as TappedEventArgs).Parameter as string;
            if (link.IsNotNull())
            {
                Device.OpenUri(new Uri(link));
            }
        }

    }
}
