/*
 * Builds parts of the sickness-insurance search page in code: product recommendation cards, a
 * two-part proportional bar, and handlers for taps, popup closing and card paging. CreateStack
 * places one recommendation inside a rounded GridRadius holding a five-row Grid (image, title,
 * bullet details, premium strip, link strip), and IconBullet supplies the bullet images. Several
 * members read state shared with the rest of the page class: RecomData and PlanData indexed by
 * itemCount, FlagClick as a tap guard, Premium/OldPremium, ParamData and eventTracker.
 * Popup_Disappearing copies the chosen rate back into the page and then reloads data through
 * LoadData.
 */
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using FFImageLoading.Forms;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class SicknessSearch : ContentPage
    {
        #region BrowseProduct
        /// <summary>
        /// Returns the outer horizontal StackLayout for one product card; its BindingContext
        /// carries only the plan ID, so bindings or handlers reading the context see the PlanID and
        /// none of the card's text.
        /// </summary>
        private View CreateStack(ProductRecommendationModel item)
        {
            var st = new StackLayout() { Orientation = StackOrientation.Horizontal };
            st.Margin = new Thickness(5, 0, 5, 0);
            st.BindingContext = new PLAN_ID_MODEL { PLAND_ID = item.PlanID };
            var shawdow = new GridRadius
            {
                Margin = new Thickness(0, 0, 0, 0)
            };
            shawdow.BackgroundColor = Color.Transparent;
            shawdow.HorizontalOptions = LayoutOptions.FillAndExpand;
            shawdow.RoundedCornerRadius = 10;
            // Only Android tablets drop the rounded look to a 4-point radius with no margin; every
            // other device keeps radius 10.
            if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
            {
                shawdow.Margin = new Thickness(0);
                shawdow.RoundedCornerRadius = 4;
            }

            st.Children.Add(shawdow);
            var grd = new Grid();
            grd.BackgroundColor = Color.White;
            grd.HorizontalOptions = LayoutOptions.FillAndExpand;
            grd.VerticalOptions = LayoutOptions.FillAndExpand;
            // Card width is 265 on phones and 400 on tablets; the image below gets the same width
            // so it fills the card.
            grd.WidthRequest = 265;
            grd.RowSpacing = 0;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                grd.WidthRequest = 400;
            }
            grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Row 0 holds the image at a fixed height (225 on tablets, 149.06 otherwise), row 1
            // the title sized to content, row 2 the details taking the remaining space, and rows 3
            // and 4 the two 40-point strips.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(225), });
            }
            else
            {
                grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(149.06), });

            }
            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto), });
            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star), });
            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40), });
            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40), });
            shawdow.Children.Add(grd);
            // add img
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
            grd.Children.Add(img, 0, 0);
            var title = new Label { Text = item.Title };
            title.Margin = new Thickness(10, 10, 10, 20);
            title.FontSize = 30;
            title.Style = (Xamarin.Forms.Style)Application.Current.Resources["labelBoldStyle"];
            title.TextColor = Color.FromHex("#0A5DAB");
            grd.Children.Add(title, 0, 1);


            // Holds the four bullet rows; each one pairs an IconBullet with a bold label for
            // Description1 to Description4 in that order.
            var stacdetail = new StackLayout() { Orientation = StackOrientation.Vertical };
            stacdetail.VerticalOptions = LayoutOptions.StartAndExpand;
            stacdetail.Margin = new Thickness(0, 0, 0, 20);
            stacdetail.Spacing = 5;
            grd.Children.Add(stacdetail, 0, 2);


            var stac1 = new StackLayout() { Orientation = StackOrientation.Horizontal };
            stac1.Margin = new Thickness(10, 0, 10, 0);
            stacdetail.Children.Add(stac1);

            stac1.Children.Add(IconBullet());

            var desc1 = new Label();
            desc1.Margin = new Thickness(0, 0, 0, 0);

            desc1.Style = (Xamarin.Forms.Style)Application.Current.Resources["labelBoldStyle"];
            desc1.Text = item.Description1;
            stac1.Children.Add(desc1);

            var stac2 = new StackLayout() { Orientation = StackOrientation.Horizontal };
            stac2.Margin = new Thickness(10, 0, 10, 0);
            stacdetail.Children.Add(stac2);

            stac2.Children.Add(IconBullet());

            var desc2 = new Label();
            desc2.Margin = new Thickness(0, 0, 0, 0);

            desc2.Style = (Xamarin.Forms.Style)Application.Current.Resources["labelBoldStyle"];
            desc2.Text = item.Description2;
            stac2.Children.Add(desc2);


            #region handel desc3
            StackLayout stac3 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stac3.Margin = new Thickness(10, 0, 10, 0);

            stacdetail.Children.Add(stac3);

            stac3.Children.Add(IconBullet());

            Label descLabel3 = new Label();
            descLabel3.Margin = new Thickness(0, 0, 0, 0);
            descLabel3.Style = (Xamarin.Forms.Style)Application.Current.Resources["labelBoldStyle"];
            descLabel3.Text = item.Description3;
            stac3.Children.Add(descLabel3);
            #endregion

            #region handle desc4


            StackLayout stac4 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stac4.Margin = new Thickness(10, 0, 10, 0);

            stacdetail.Children.Add(stac4);

            stac4.Children.Add(IconBullet());

            Label descLabel4 = new Label();
            descLabel4.Margin = new Thickness(0, 0, 0, 0);
            descLabel4.Style = (Xamarin.Forms.Style)Application.Current.Resources["labelBoldStyle"];
            descLabel4.Text = item.Description4;
            stac4.Children.Add(descLabel4);
            #endregion

            // premium
            var stcPremium = new StackLayout();
            stcPremium.Orientation = StackOrientation.Vertical;
            stcPremium.VerticalOptions = LayoutOptions.End;
            stcPremium.Margin = new Thickness(0, 0, 0, 0);
            grd.Children.Add(stcPremium, 0, 3);

            var pmstc = new StackLayout();
            pmstc.Margin = new Thickness(0, 0, 0, 0);
            pmstc.BackgroundColor = Color.FromHex("#00a6e6");
            pmstc.HeightRequest = 40;
            stcPremium.Children.Add(pmstc);

            var pm = new Label();
            pm.Margin = new Thickness(0, 5, 0, 0);
            pm.FontSize = 28;
            pm.HorizontalOptions = LayoutOptions.CenterAndExpand;
            pm.Style = (Xamarin.Forms.Style)Application.Current.Resources["labelBoldStyle"];
            // The premium shown comes from the RecomData entry at itemCount, not from the item
            // passed in, so the card is only consistent when itemCount points at the same
            // recommendation; TextCommaInt formats the number before it is wrapped in the fixed
            // prefix and suffix.
            pm.Text = String.Concat("เบี้ยประกันปีละ ", PublicClassConvert.TextCommaInt(RecomData.V_PRODUCT_RECOMMEND_Collection[itemCount].PREMIUM.ToString()), " บาท");
            pm.TextColor = Color.White;
            pmstc.Children.Add(pm);

            var stcAddPlan = new StackLayout();
            stcAddPlan.Orientation = StackOrientation.Vertical;
            stcAddPlan.VerticalOptions = LayoutOptions.End;
            stcAddPlan.Margin = new Thickness(0, 0, 0, 0);
            grd.Children.Add(stcAddPlan, 0, 4);

            var addstc = new StackLayout();
            addstc.Margin = new Thickness(0, 0, 0, 0);
            addstc.BackgroundColor = Color.FromHex("#0057a8");
            addstc.HeightRequest = 40;
            stcAddPlan.Children.Add(addstc);

            var btn = new Label();
            btn.Margin = new Thickness(0, 5, 0, 0);
            btn.FontSize = 32;
            btn.HorizontalOptions = LayoutOptions.CenterAndExpand;
            btn.Style = (Xamarin.Forms.Style)Application.Current.Resources["labelBoldStyle"];
            btn.Text = "สนใจผลิตภัณฑ์";
            btn.TextColor = Color.White;
            addstc.Children.Add(btn);

            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            // FlagClick is cleared while the link is handled and set back afterwards; a tap
            // arriving while it is false does nothing.
            tapGesture.Command = new Command(async () =>
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    // Only an absolute URL is opened; an empty or relative item.URL is skipped
                    // without any message.
                    if (Uri.TryCreate(item.URL, UriKind.Absolute, out Uri productUri))
                    {
                        Device.OpenUri(productUri);
                    }
                    FlagClick = true;


                }
            });

            // The tap is attached to the dark strip only, so tapping elsewhere on the card does
            // not open the link.
            addstc.GestureRecognizers.Add(tapGesture);


            return st;

        }

        #endregion

        #region createBar
        /// <summary>
        /// Draws a bar whose green part is data[0] as a share of data[1]; data must have at least
        /// two elements or the index reads fail.
        /// </summary>
        public StackLayout CreateBar(List<long> data)
        {
            var index = 0;
            var stack = new StackLayout() { Orientation = StackOrientation.Horizontal };
            stack.Margin = new Thickness(15, 0, 15, 0);
            var grd = new Grid();
            grd.HorizontalOptions = LayoutOptions.FillAndExpand;
            grd.VerticalOptions = LayoutOptions.CenterAndExpand;
            grd.RowSpacing = 5;
            grd.ColumnSpacing = 0;
            // Example: data [30, 120] gives 30 / 120 * 100 = 25, so the columns get star widths 25
            // and 75 and the green part covers a quarter.
            double firstCol = (Convert.ToDouble(data[0]) / Convert.ToDouble(data[1]) * 100);
            // Both zero gives NaN, and a zero total with a nonzero first value gives Infinity;
            // either case becomes 0 so the grid gets a valid width and the bar shows no green.
            if (Double.IsNaN(firstCol) || Double.IsInfinity(firstCol))
                firstCol = 0;
            double lastCol = 100 - firstCol;
            // If data[0] exceeds data[1], firstCol is over 100 and lastCol is clamped to 0, so the
            // green part fills the whole bar.
            if (lastCol < 0)
            {
                lastCol = 0;
            }
            ColumnDefinition cola = new ColumnDefinition { Width = new GridLength(firstCol, GridUnitType.Star) };
            ColumnDefinition colb = new ColumnDefinition { Width = new GridLength(lastCol, GridUnitType.Star) };
            grd.ColumnDefinitions.Add(cola);
            grd.ColumnDefinitions.Add(colb);

            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            stack.Children.Add(grd);

            // Grey background track placed in row 1 before the loop so later boxes in the same
            // cells are drawn above it; its span is widened inside the loop.
            BoxView boxRight = new BoxView() { BackgroundColor = Color.FromHex("#c9c9c9"), HeightRequest = 10 };//#c9c9c9

            grd.Children.Add(boxRight, 0, 1);

            foreach (var item in data)
            {
                // Only the box for index 0 is green; boxes for any later index are the same grey
                // as the track.
                BoxView box = new BoxView() { BackgroundColor = index == 0 ? Color.FromHex("#c7d744") : index == 1 ? Color.FromHex("#c9c9c9") : Color.FromHex("#c9c9c9"), HeightRequest = 10 };
                grd.Children.Add(box, index, 1);
                index++;

                Grid.SetColumnSpan(boxRight, data.Count + 1);
                index++;
                Grid.SetColumnSpan(boxRight, data.Count + 1);
            }

            return stack;
        }

        #endregion




        /// <summary>
        /// Highlights the tapped child of stackMain by keeping it fully opaque and fading all its
        /// siblings to half opacity; sender is expected to be a StackLayout in stackMain.
        /// </summary>
        void Tgr_Tapped(object sender, EventArgs e)
        {
            var st = sender as StackLayout;
            st.Opacity = 1;
            foreach (var item in stackMain.Children)
            {
                if (item == st)
                {
                    item.Opacity = 1;
                }
                else
                {
                    item.Opacity = 0.5;
                }
            }

        }

        /// <summary>
        /// Runs when the rate popup closes: shows the selected rate text in both labels, snapshots
        /// Premium so later changes can be compared, stores the rate value as the search sum, logs
        /// the search, then reloads.
        /// </summary>
        private async void Popup_Disappearing(object sender, EventArgs e)
        {
            lb2.Text = Premium.PremiumSick.RATE_SHOW;
            lb6.Text = Premium.PremiumSick.RATE_SHOW;
            // Clone is used so OldPremium does not follow later edits made to Premium.
            OldPremium = Premium.Clone() as PREMIUM_VALUE_MODEL;


            ParamData.SUMM = Premium.PremiumSick.RATE_VALUE;
            eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam(
                                    "click-search_insurance",
                                    "",
                                    "",
                                    ParamData.SEX == "M" ? "ชาย" : "หญิง",
                                    ParamData.ROOM_RATE != null && ParamData.ROOM_RATE != 0 ? string.Format("{0}", ParamData.ROOM_RATE) : "none"));

            // LoadData runs last so it sees ParamData.SUMM already updated from the popup.
            await LoadData();

        }

        /// <summary>
        /// Creates a new 15x15 bullet image for each call, since one view cannot be added to
        /// several parents.
        /// </summary>
        private Image IconBullet()
        {
            var img = new Image() { Margin = new Thickness(0, 2, 0, 0) };
            img.HeightRequest = 15;
            img.Source = "VectorSmart1";
            img.WidthRequest = 15;
            img.VerticalOptions = LayoutOptions.Start;
            return img;
        }

        private void Product_List_ItemAppearing(PanCardView.CardsView view, PanCardView.EventArgs.ItemAppearingEventArgs args)
        {
            // Reads the card view's selected index into a local variable only; the handler does
            // not change page state.
            int pos = view.SelectedIndex;
        }


        /// <summary>
        /// Opens the product URL passed as the tap parameter and then logs which product was
        /// opened, using the title and premium of the entries at itemCount.
        /// </summary>
        private void ProductDetail_Tapped(object sender, EventArgs e)
        {
            var url = (e as TappedEventArgs).Parameter as string;
            // A missing or empty parameter means no navigation and no analytics event.
            if (!string.IsNullOrEmpty(url))
            {


                Device.OpenUri(new Uri(url));
                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam(
                    "click-product-" + PlanData[itemCount].Title,
                    string.Format("insurance_premium-{0}", RecomData.V_PRODUCT_RECOMMEND_Collection[itemCount].PREMIUM)));
            }
        }

    }
}
