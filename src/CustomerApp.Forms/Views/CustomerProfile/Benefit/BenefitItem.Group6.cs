/*
 * Builds one bordered card for a single policy and appends it to the ListBenefitRetire layout. The
 * card is a blue grid with two rows: a fixed header row holding the policy number and benefit
 * text, and an auto-height row holding an icon and the pension detail. A tap anywhere on the card
 * opens a BenefitItemDetail page built from both arguments, then sends an analytics event. The
 * page-level FlagClick field stops a second navigation from starting while the first is still
 * awaited.
 */
using System;
using CustomerApp.Controls;
using CustomerApp.Model.ElteRio;
using CustomerApp.Utilitys;
using FFImageLoading;
using FFImageLoading.Work;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
    public partial class BenefitItem : ContentPage
    {
        /// <summary>
        /// Each call adds one more card and removes nothing, so calling it twice for the same
        /// policy shows two cards. The group argument supplies the detail method and coverage
        /// group; the policy argument supplies the id, number, title and texts.
        /// </summary>
        private void DisplayDATA_BENEFIT_R6AC_ARRAY(PolicyHealthCoverageDetail PENSION_GROUP_DATA,PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA)
        {
            var grid_border = new GridRadius
            {
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 0, 10, 0)
            };

            // Column 0 is a fixed 20 units wide for the icon. Columns 1 and 2 split the remaining
            // width evenly.
            Grid grid = new Grid()
            {
                BackgroundColor = Color.FromHex("#0057a8"),
                VerticalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width=new GridLength(20) },
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                },
                RowDefinitions =
                {
                    new RowDefinition {Height=new GridLength(40) },
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
                }
            };

            // Added before the labels so it sits beneath them, and spanned across both rows and
            // all three columns so it covers the whole grid.
            BoxView backgroundTap = new BoxView
            {
                BackgroundColor = Color.FromHex("#0057a8"),
                VerticalOptions = LayoutOptions.Start
            };
            grid.Children.Add(backgroundTap, 0, 0);
            Grid.SetColumnSpan(backgroundTap, 3);
            Grid.SetRowSpan(backgroundTap, 2);

            Label label_poiicy_no = new Label
            {
                Text = POLICY_LIST_DATA.POLICY_NO,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(10)
            };
            grid.Children.Add(label_poiicy_no, 1,0);
            
            Label label_benefit = new Label
            {
                Text = POLICY_LIST_DATA.BENEFIT_DISPLAY,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(0, 0, 20, 0)
            };
            grid.Children.Add(label_benefit, 2, 0);
            
            Image img_true = new Image()
            {
                Source = "icon_true",
                WidthRequest = 15,
                HeightRequest = 15,
                Margin = new Thickness(5, 0, 0, 0)
            };
            grid.Children.Add(img_true, 0,1);
            
            Label label_benefit_retire = new Label
            {
                Text = POLICY_LIST_DATA.PENSION_DETAIL,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(10)
            };

            TapGestureRecognizer Tap = new TapGestureRecognizer();
            Tap.Command = new Command(async () =>
            {
                // Example: with two quick taps, the first sets the flag to false, so the second
                // finds it false and does nothing. The flag returns to true only after the push
                // has completed and the event has been sent.
                if (FlagClick)
                {
                    FlagClick = false;
                    // The final false argument pushes the page without animation.
                    await Navigation.PushAsync(new BenefitItemDetail(POLICY_LIST_DATA.POLICY_ID,
                        PENSION_GROUP_DATA.POLICY_DETAIL_METHOD, PENSION_GROUP_DATA.COV_GROUP, POLICY_LIST_DATA.POLICY_NO,POLICY_LIST_DATA.TITLE), false);
                    eventTracker.SendEvent("insurance_benefits",
                        Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันบำนาญ",
                            "", POLICY_LIST_DATA.TITLE ?? ""));
                    FlagClick = true;
                }
            });

            // The recognizer is attached to the whole grid rather than to one label, so a tap on
            // any part of the card triggers navigation.
            grid.GestureRecognizers.Add(Tap);
            grid.Children.Add(label_benefit_retire, 1,1);
            // Spanning columns 1 and 2 gives the detail text all of the width to the right of the
            // icon.
            Grid.SetColumnSpan(label_benefit_retire, 2);
            
            grid_border.Children.Add(grid);
            // Only the border is added to the list, and the grid reaches the list inside it.
            ListBenefitRetire.Children.Add(grid_border);

        }

    }
}
