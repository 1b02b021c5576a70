/*
 * Builds the product recommendation cards and a three-part coverage bar for a family guarantee
 * search page, and refreshes the summary labels when the user picks a product. CreateStack builds
 * one card per ProductRecommendationModel. Tapping a card runs Tgr_Tapped, which highlights that
 * card inside stackMain, uses the card's position there to index
 * RecomData.V_PRODUCT_RECOMMEND_Collection, fills lb6–lb8 and rebuilds stackBar through CreateBar.
 * Product_List_ItemAppearing does the same update from a CardsView's selected index.
 * Popup_Disappearing stores the chosen premium in ParamData, scrolls to the top and awaits
 * LoadData, so cards and collection entries must stay in the same order.
 */
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using PanCardView;
using PanCardView.Commands;
using PanCardView.EventArgs;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class GuaranteeForFamilySearch : ContentPage
    {
        /// <summary>
        /// Returns the outer horizontal StackLayout, and Tgr_Tapped depends on it being exactly the
        /// tapped sender and a direct child of stackMain. The card starts fully opaque only while
        /// itemCount is 0; any other card starts at 0.5 until tapped. Its BindingContext carries
        /// the plan ID in a PLAN_ID_MODEL.
        /// </summary>
        private View CreateStack(ProductRecommendationModel item)
        {

            var res_stackMain = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,

                Margin = new Thickness(5, 0, 5, 0),
                Opacity = itemCount == 0 ? 1 : 0.5,
                BindingContext = new PLAN_ID_MODEL
                {
                    PLAND_ID = item.PlanID
                }
            };
            // The recognizer sits on the outer stack, so the sender passed to Tgr_Tapped is
            // res_stackMain itself, not an inner view.
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += Tgr_Tapped;
            res_stackMain.GestureRecognizers.Add(tgr);

            var res_group = new GridRadius()
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RoundedCornerRadius = 10
            };
            // Android tablets get a corner radius of 4 instead of 10; the margin stays zero in
            // both cases.
            if (Device.RuntimePlatform == "Android")
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    res_group.Margin = new Thickness(0, 0, 0, 0);
                    res_group.RoundedCornerRadius = 4;
                }

            }

            res_stackMain.Children.Add(res_group);

            var res_content = new Grid()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 265,
                RowSpacing = 0
            };
            // Tablet cards are 400 wide and phone cards 265, the same widths given to the image
            // below so it fills the card.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                res_content.WidthRequest = 400;
            }

            res_content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Four rows top to bottom: image (225 on tablet, 149.06 on phone), title (auto),
            // bullet list (takes the rest) and the 40-high "interested" button row.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                res_content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(225, GridUnitType.Absolute) });
            }
            else
            {
                res_content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(149.06, GridUnitType.Absolute) });
            }

            res_content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); //Title
            res_content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            res_content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) }); // ถาม

            res_group.Children.Add(res_content);

            #region Image
            // The same default_Product placeholder shows while the image loads and if loading
            // fails.
            var originalimage = new CachedImage
            {
                Source = item.Image,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                LoadingPlaceholder = "default_Product",
                ErrorPlaceholder = "default_Product",
            };

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                originalimage.WidthRequest = 400;
            }
            else
            {
                originalimage.WidthRequest = 265;
            }

            res_content.Children.Add(originalimage, 0, 0);

            #endregion

            #region 1
            var origintitle = new Label
            {
                Text = item.Title,
                Margin = new Thickness(10, 10, 10, 20),
                FontSize = 30,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                TextColor = Color.FromHex("#0A5DAB")
            };
            res_content.Children.Add(origintitle, 0, 1);

            #endregion

            #region 2
            // Holds four bullet rows for Description1 to Description4. Each row is a horizontal
            // stack of an IconBullet and a bold label, and all four rows are always built, even
            // when a description is empty.
            var stackContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 0, 0, 20),
                Spacing = 5
            };

            res_content.Children.Add(stackContent, 0, 2);

            StackLayout stackContent1 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0)
            };

            stackContent.Children.Add(stackContent1);

            stackContent1.Children.Add(IconBullet());


            Label labelContent1 = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Text = item.Description1
            };

            stackContent1.Children.Add(labelContent1);

            StackLayout stackContent2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0)
            };

            stackContent.Children.Add(stackContent2);

            stackContent2.Children.Add(IconBullet());


            Label labelContent2 = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Text = item.Description2
            };

            stackContent2.Children.Add(labelContent2);

            StackLayout stackContent3 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0)
            };

            stackContent.Children.Add(stackContent3);

            stackContent3.Children.Add(IconBullet());


            Label labelContent3 = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Text = item.Description3
            };

            stackContent3.Children.Add(labelContent3);

            StackLayout stackContent4 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0)
            };

            stackContent.Children.Add(stackContent4);

            stackContent4.Children.Add(IconBullet());


            Label labelContent4 = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Text = item.Description4
            };

            stackContent4.Children.Add(labelContent4);

            #endregion

            #region 3
            var stacForAsk = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 0),
            };

            res_content.Children.Add(stacForAsk, 0, 3);

            // The -3 top margin pulls the blue button strip up against the content above it.
            var frameForAsk = new StackLayout
            {
                Margin = new Thickness(0, -3, 0, 0),
                BackgroundColor = Color.FromHex("#0057a8"),
                VerticalOptions = LayoutOptions.End
            };

            stacForAsk.Children.Add(frameForAsk);

            var labelAsk = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                FontSize = 32,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Text = "สนใจผลิตภัณฑ์",
                TextColor = Color.White
            };

            frameForAsk.Children.Add(labelAsk);

            frameForAsk.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // FlagClick is cleared while the product link is opened and then set back. A
                    // tap is ignored while it is false. A URL that is missing or not absolute
                    // fails TryCreate and is skipped without any message.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        if (Uri.TryCreate(item.URL, UriKind.Absolute, out Uri productUri))
                        {
                            Device.OpenUri(productUri);
                        }
                        FlagClick = true;
                    }
                })
            });
            #endregion

            return res_stackMain;
        }

        /// <summary>
        /// Card tap handler: marks the tapped card as selected, then shows the matching product's
        /// sums and bar.
        /// </summary>
        private void Tgr_Tapped(object sender, EventArgs e)
        {
            var res = sender as StackLayout;
            ScrollTop.ScrollToAsync(res, ScrollToPosition.Center, false);
            res.Opacity = 1;
            // Only the tapped card keeps opacity 1, and every other child of stackMain drops to
            // 0.5, so exactly one card looks selected.
            foreach (View view in stackMain.Children)
            {
                if (view == res)
                {
                    view.Opacity = 1;
                }
                else
                {
                    view.Opacity = 0.5;
                }
            }

            // The card's position among stackMain's children is the index into the recommendation
            // collection. This works only while cards are added in collection order and stackMain
            // holds nothing else.
            var value = stackMain.Children.IndexOf(res);

            // Labels show the old sum, the recommended sum and the fixed family recommendation,
            // each with the " บาท" suffix.
            lb6.Text = RecomData.V_PRODUCT_RECOMMEND_Collection[value].OLD_SUMM.ToString().TextCommaInt() + " บาท";
            lb7.Text = RecomData.V_PRODUCT_RECOMMEND_Collection[value].RECOMMEND_SUMM.ToString().TextCommaInt() + " บาท";
            lb8.Text = RecomData.SUMM_FAM_RECOMMAND_FIX.ToString().TextCommaInt() + " บาท";

            // The old bar is removed before a new one is added, so stackBar always holds a single
            // bar. The list order old, recommended, target is the order CreateBar expects.
            stackBar.Children.Clear();
            ListCreateStackBar = new List<long>();
            ListCreateStackBar.Add(RecomData.V_PRODUCT_RECOMMEND_Collection[value].OLD_SUMM);
            ListCreateStackBar.Add(RecomData.V_PRODUCT_RECOMMEND_Collection[value].RECOMMEND_SUMM);
            // SUMM_FAM_RECOMMAND_FIX is read through .Value, so it must have a value here.
            ListCreateStackBar.Add(RecomData.SUMM_FAM_RECOMMAND_FIX.Value);

            stackBar.Children.Add(CreateBar(ListCreateStackBar));
        }

        /// <summary>
        /// Expects at least three values, [old, recommended, target], and sizes the first two as
        /// percentages of the target. Example: 30000, 50000, 100000 gives value 30, value1 50 and
        /// value2 20, so the star columns are 30:50:20.
        /// </summary>
        public StackLayout CreateBar(List<long> data)
        {
            var count = 0;
            StackLayout main = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(15, 0, 15, 0),
            };
            Grid stack = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 5,
                ColumnSpacing = 0
            };

            var count_sum = data[0] + data[1] + data[2];
            // A zero target gives NaN (0/0) or infinity (x/0), and both are reset to 0. With old
            // and recommended both zero, value2 becomes 100 and the bar is entirely grey.
            var value = (Convert.ToDouble(data[0]) / Convert.ToDouble(data[2])) * 100;
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                value = 0;
            }
            var value1 = (Convert.ToDouble(data[1]) / Convert.ToDouble(data[2])) * 100;
            if (double.IsNaN(value1) || double.IsInfinity(value1))
            {
                value1 = 0;
            }

            var value2 = 100 - (value + value1);

            // When the old sum alone is over the target, the whole bar goes to the first colour.
            // Example: 150000 / 100000 gives 150, which becomes 100, 0, 0.
            if (value > 100)
            {
                value = 100;
                value1 = 0;
                value2 = 0;
            }

            // Caps the recommended part to whatever the old part leaves of 100. The next check
            // covers the case where neither part alone is over 100 but their sum is.
            if (value1 > 100)
            {
                value1 = 100 - value;
                value2 = 0;
            }

            // Example: 80000 and 50000 against 100000 give 80 + 50 = 130. value1 becomes 20 and
            // value2 becomes 0, so the parts still total 100.
            if (value + value1 > 100)
            {
                value1 = 100 - value;
                value2 = 0;
            }

            ColumnDefinition col1 = new ColumnDefinition { Width = new GridLength(value, GridUnitType.Star) };
            ColumnDefinition col2 = new ColumnDefinition { Width = new GridLength(value1, GridUnitType.Star) };
            ColumnDefinition col3 = new ColumnDefinition { Width = new GridLength(value2, GridUnitType.Star) };
            stack.ColumnDefinitions.Add(col1);
            stack.ColumnDefinitions.Add(col2);
            stack.ColumnDefinitions.Add(col3);

            // Row 0 stays empty. The bar itself is drawn in row 1.
            stack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            stack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            main.Children.Add(stack);

            // Grey background track in row 1. The coloured boxes added afterwards in the same row
            // are drawn over it.
            var box = new BoxView
            {
                BackgroundColor = Color.FromHex("#c9c9c9"),
                HeightRequest = 10
            };

            stack.Children.Add(box, 0, 1);

            // Each value adds one extra auto-width column after the three star columns and puts a
            // box in column 0, 1 or 2. The boxes are green, then blue, then the same grey as the
            // track.
            foreach (var item in data)
            {
                stack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                var box1 = new BoxView();
                switch (count)
                {

                    case 0:
                        box1.BackgroundColor = Color.FromHex("#c7d744");
                        break;
                    case 1:
                        box1.BackgroundColor = Color.FromHex("#00a6e6");
                        break;
                    default:
                        box1.BackgroundColor = Color.FromHex("#c9c9c9");
                        break;
                }
                box1.HeightRequest = 10;
                stack.Children.Add(box1, count, 1);
                count++;

                // The span is set to data.Count + 1 on every pass (4 for three values), so the
                // track sits under all the coloured boxes.
                Grid.SetColumnSpan(box, data.Count + 1);
            }

            return main;
        }

        /// <summary>
        /// Runs when the premium popup closes. A non-zero premium is accepted. A zero premium
        /// restores the previous value from OldPremium. Both paths update lb2 and
        /// ParamData.PREMIUM, scroll to the top and then await LoadData.
        /// </summary>
        private async void Popup_Disappearing(object sender, EventArgs e)
        {
            if (Premium.PremiumGua != 0)
            {
                lb2.Text = Premium.PremiumGua.ToString().TextCommaInt() + " บาท";
                ParamData.PREMIUM = Premium.PremiumGua;
                await ScrollTop.ScrollToAsync(0, 0, false);
                await LoadData();
            }
            else
            {
                lb2.Text = OldPremium.PremiumGua.ToString().TextCommaInt() + " บาท";
                Premium = OldPremium.Clone() as PREMIUM_VALUE_MODEL;
                ParamData.PREMIUM = Premium.PremiumGua;
                await ScrollTop.ScrollToAsync(0, 0, false);
                await LoadData();
            }
        }

        /// <summary>
        /// Returns a new image on each call so that every bullet row gets its own view instead of
        /// sharing one.
        /// </summary>
        private Image IconBullet()
        {
            return new Image()
            {
                Margin = new Thickness(0, 2, 0, 0),
                HeightRequest = 15,
                Source = "VectorSmart1",
                WidthRequest = 15,
                VerticalOptions = LayoutOptions.Start
            };
        }

        /// <summary>
        /// Carousel counterpart of Tgr_Tapped. It takes the index from the CardsView's
        /// SelectedIndex rather than from a tapped card, and it does not change any opacity.
        /// </summary>
        private void Product_List_ItemAppearing(CardsView view, ItemAppearingEventArgs args)
        {
            int value = view.SelectedIndex;

            lb6.Text = RecomData.V_PRODUCT_RECOMMEND_Collection[value].OLD_SUMM.ToString().TextCommaInt() + " บาท";
            lb7.Text = RecomData.V_PRODUCT_RECOMMEND_Collection[value].RECOMMEND_SUMM.ToString().TextCommaInt() + " บาท";
            lb8.Text = RecomData.SUMM_FAM_RECOMMAND_FIX.ToString().TextCommaInt() + " บาท";

            stackBar.Children.Clear();
            ListCreateStackBar = new List<long>();
            ListCreateStackBar.Add(RecomData.V_PRODUCT_RECOMMEND_Collection[value].OLD_SUMM);
            ListCreateStackBar.Add(RecomData.V_PRODUCT_RECOMMEND_Collection[value].RECOMMEND_SUMM);
            // The same three-value order as in Tgr_Tapped, so CreateBar colours the parts the same
            // way.
            ListCreateStackBar.Add(RecomData.SUMM_FAM_RECOMMAND_FIX.Value);

            stackBar.Children.Add(CreateBar(ListCreateStackBar));
        }

        /// <summary>
        /// The tap parameter must be a string. When IsNotNull accepts it, the string must be a
        /// well-formed absolute URI, because it goes straight to the Uri constructor.
        /// </summary>
        private void ProductDetail_Tapped(object sender, EventArgs e)
        {
            var parameter = ((TappedEventArgs)e).Parameter;
            var productDetail = parameter as string;
            if (productDetail.IsNotNull())
            {
                Device.OpenUri(new Uri(productDetail));
                return;
            }
        }
    }
}
