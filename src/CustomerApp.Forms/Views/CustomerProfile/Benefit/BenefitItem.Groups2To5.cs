/*
 * Builds the tappable header cards that list each policy under one of four benefit categories on
 * the benefit page, one card per call. The four methods build the same layout: a bordered rounded
 * container holding a colored three-column title grid that shows the policy number on the left and
 * the benefit display text on the right. They differ only in the coverage-group object they read,
 * the analytics label they send and the page container the card is added to. A tap opens a
 * BenefitItemDetail page for that policy and then logs an analytics event. The shared FlagClick
 * field keeps a second tap from starting another navigation while one is still being awaited.
 */
using CustomerApp.Controls;
using CustomerApp.Model.ElteRio;
using CustomerApp.Utilitys;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
    public partial class BenefitItem : ContentPage
    {
        /// <summary>
        /// Adds one policy card to ListBenefitMedical. The coverage-group argument supplies
        /// POLICY_DETAIL_METHOD and COV_GROUP for the detail page. The policy argument supplies the
        /// header texts and the id, number and title passed on. Neither argument is read until the
        /// tap handler runs, except for the two header texts.
        /// </summary>
        private void DisplayDATA_BENEFIT_R2AC_ARRAY(PolicyHealthCoverageDetail IPD_GROUP_DATA, PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA)
        {

            // Outer card: a 2-unit border and 8-unit corner radius around a transparent
            // background. The 10-unit left and right margins inset it from the container's edges.
            GridRadius all_policy = new GridRadius
            {
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 0, 10, 0)
            };
            // Zero row and column spacing lets the background box and the labels fill the header
            // with no gaps of the page showing through.
            var gridTitle = new Grid { RowSpacing = 0, ColumnSpacing = 0,BackgroundColor = Color.FromHex("#0057a8") };
            // Column 0 is a fixed 20-unit lead-in. Columns 1 and 2 split the rest equally. On a
            // 360-wide card, for example, each star column gets (360 - 20) / 2 = 170 before
            // margins. The single row is fixed at 60 units high.
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition() { Width = 20 });
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridTitle.RowDefinitions.Add(new RowDefinition() { Height = 60 });

            // A solid box placed first, so it sits behind the labels added later. It is stretched
            // across all three columns to paint the full header band.
            var boxTitle = new BoxView() { BackgroundColor = Color.FromHex("#0057a8") };
            gridTitle.Children.Add(boxTitle, 0, 0);
            Grid.SetColumnSpan(boxTitle, 3);
            Grid.SetRowSpan(boxTitle, 2);

            // The policy number is left-aligned in column 1. Both labels read labelHeaderStyle
            // from the application resources, so that key has to exist there when the card is
            // built. Tablets get a uniform 12-unit margin, other devices 10.
            gridTitle.Children.Add(new Label
            {
                Text = POLICY_LIST_DATA.POLICY_NO,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(10),
            }, 1, 0);
            // The benefit display text is right-aligned in column 2. Off tablets it has only a
            // 20-unit right margin, so the text ends 20 units short of the card edge. On tablets
            // it gets 12 on every side.
            gridTitle.Children.Add(new Label
            {
                Text = POLICY_LIST_DATA.BENEFIT_DISPLAY,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(0, 0, 20, 0)
            }, 2, 0);


           
            // The tap is attached to the whole title grid, so touching the box or either label
            // triggers it.
            gridTitle.GestureRecognizers.Add(
                    new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            // FlagClick is shared by every card on the page. While one tap's
                            // navigation is pending, it is false, and taps on any card are
                            // ignored.
                            if (FlagClick)
                            {
                                // Cleared before the await, so a quick double tap cannot push two
                                // detail pages.
                                FlagClick = false;
                                // The detail page gets the policy id from the policy row and the
                                // detail method and coverage group from the group object. The
                                // number and title are passed along for display. The false
                                // argument turns off the push animation.
                                await Navigation.PushAsync(new BenefitItemDetail(POLICY_LIST_DATA.POLICY_ID, IPD_GROUP_DATA.POLICY_DETAIL_METHOD, IPD_GROUP_DATA.COV_GROUP, POLICY_LIST_DATA.POLICY_NO, POLICY_LIST_DATA.TITLE), false);
                                //Send Event Firebase Analytic
                                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันสุขภาพ", "", POLICY_LIST_DATA.TITLE ?? ""));
                                // Restored only after the push completes and the event is sent, so
                                // tapping works again once the user is back on this page.
                                FlagClick = true;
                            }



                        })
                    });
            // The title grid is the card's only child. The card therefore shows the header alone,
            // with no body below it.
            all_policy.Children.Add(gridTitle);
            // Each call appends, so cards appear in call order. Calling twice with the same policy
            // adds two cards.
            ListBenefitMedical.Children.Add(all_policy);
        }

        /// <summary>
        /// Same card as the medical one, but the coverage group comes from the daily-hospital-cash
        /// group object. The card goes into the income-compensation container.
        /// </summary>
        private void DisplayDATA_BENEFIT_R3AC_ARRAY(PolicyHealthCoverageDetail DAILY_HOSPITAL_CASH_GROUP_DATA, PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA)
        {

            GridRadius all_policy = new GridRadius
            {
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 0, 10, 0)
            };
            var gridTitle = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.FromHex("#0057a8") };
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition() { Width = 20 });
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTitle.RowDefinitions.Add(new RowDefinition() { Height = 60 });

            var boxTitle = new BoxView() { BackgroundColor = Color.FromHex("#0057a8") };
            gridTitle.Children.Add(boxTitle, 0, 0);
            Grid.SetColumnSpan(boxTitle, 3);
            Grid.SetRowSpan(boxTitle, 2);

            gridTitle.Children.Add(new Label
            {
                Text = POLICY_LIST_DATA.POLICY_NO,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(10),
            }, 1, 0);
            gridTitle.Children.Add(new Label
            {
                Text = POLICY_LIST_DATA.BENEFIT_DISPLAY,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(0, 0, 20, 0)
            }, 2, 0);



            // The tap handler follows the same FlagClick guard as the other cards. Because the
            // flag is shared, a pending navigation from any category blocks taps here too.
            gridTitle.GestureRecognizers.Add(
                    new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                // POLICY_DETAIL_METHOD and COV_GROUP are read from the group
                                // object when the tap happens, not when the card is built, because
                                // the lambda captures the parameter.
                                await Navigation.PushAsync(new BenefitItemDetail(POLICY_LIST_DATA.POLICY_ID, DAILY_HOSPITAL_CASH_GROUP_DATA.POLICY_DETAIL_METHOD, DAILY_HOSPITAL_CASH_GROUP_DATA.COV_GROUP, POLICY_LIST_DATA.POLICY_NO, POLICY_LIST_DATA.TITLE), false);
                                //Send Event Firebase Analytic
                                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันชดเชยรายได้", "", POLICY_LIST_DATA.TITLE ?? ""));
                                FlagClick = true;
                            }



                        })
                    });
            all_policy.Children.Add(gridTitle);
            // Income-compensation cards are collected in their own container, separate from the
            // medical list.
            ListBenefitIncomeCompensation.Children.Add(all_policy);
        }

        /// <summary>
        /// Same card again, placed in the sickness container. Its group argument supplies the
        /// detail method and coverage group for navigation.
        /// </summary>
        private void DisplayDATA_BENEFIT_R4AC_ARRAY(PolicyHealthCoverageDetail IPD_GROUP_DATA, PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA)
        {

            GridRadius all_policy = new GridRadius
            {
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 0, 10, 0)
            };
            var gridTitle = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.FromHex("#0057a8") };
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition() { Width = 20 });
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTitle.RowDefinitions.Add(new RowDefinition() { Height = 60 });

            var boxTitle = new BoxView() { BackgroundColor = Color.FromHex("#0057a8") };
            gridTitle.Children.Add(boxTitle, 0, 0);
            Grid.SetColumnSpan(boxTitle, 3);
            Grid.SetRowSpan(boxTitle, 2);

            gridTitle.Children.Add(new Label
            {
                Text = POLICY_LIST_DATA.POLICY_NO,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(10),
            }, 1, 0);
            gridTitle.Children.Add(new Label
            {
                Text = POLICY_LIST_DATA.BENEFIT_DISPLAY,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(0, 0, 20, 0)
            }, 2, 0);



            gridTitle.GestureRecognizers.Add(
                    new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                // The policy title goes to the detail page as it is. The analytics
                                // call below replaces a null title with an empty string.
                                await Navigation.PushAsync(new BenefitItemDetail(POLICY_LIST_DATA.POLICY_ID, IPD_GROUP_DATA.POLICY_DETAIL_METHOD, IPD_GROUP_DATA.COV_GROUP, POLICY_LIST_DATA.POLICY_NO, POLICY_LIST_DATA.TITLE), false);
                                //Send Event Firebase Analytic
                                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันโรคร้ายแรง", "", POLICY_LIST_DATA.TITLE ?? ""));
                                FlagClick = true;
                            }



                        })
                    });
            all_policy.Children.Add(gridTitle);
            // Appended to ListBenefitSickness. The event label sent on tap is the one specific to
            // this category.
            ListBenefitSickness.Children.Add(all_policy);
        }

        /// <summary>
        /// Fourth variant: the group argument feeds navigation, and the card lands in the
        /// disability container.
        /// </summary>
        private void DisplayDATA_BENEFIT_R5AC_ARRAY(PolicyHealthCoverageDetail CI_GROUP_DATA, PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA)
        {

            GridRadius all_policy = new GridRadius
            {
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 0, 10, 0)
            };
            var gridTitle = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.FromHex("#0057a8") };
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition() { Width = 20 });
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTitle.RowDefinitions.Add(new RowDefinition() { Height = 60 });

            var boxTitle = new BoxView() { BackgroundColor = Color.FromHex("#0057a8") };
            gridTitle.Children.Add(boxTitle, 0, 0);
            Grid.SetColumnSpan(boxTitle, 3);
            Grid.SetRowSpan(boxTitle, 2);

            gridTitle.Children.Add(new Label
            {
                Text = POLICY_LIST_DATA.POLICY_NO,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(10),
            }, 1, 0);
            gridTitle.Children.Add(new Label
            {
                Text = POLICY_LIST_DATA.BENEFIT_DISPLAY,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(12) : new Thickness(0, 0, 20, 0)
            }, 2, 0);



            gridTitle.GestureRecognizers.Add(
                    new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                // The detail page is pushed here without animation. The analytics
                                // event is sent only after this await returns.
                                await Navigation.PushAsync(new BenefitItemDetail(POLICY_LIST_DATA.POLICY_ID, CI_GROUP_DATA.POLICY_DETAIL_METHOD, CI_GROUP_DATA.COV_GROUP, POLICY_LIST_DATA.POLICY_NO, POLICY_LIST_DATA.TITLE), false);
                                //Send Event Firebase Analytic
                                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันทุพพลภาพถาวรสิ้นเชิง", "", POLICY_LIST_DATA.TITLE ?? ""));
                                FlagClick = true;
                            }



                        })
                    });
            all_policy.Children.Add(gridTitle);
            // Cards for this category stack in ListBenefitDisability in the order this method is
            // called.
            ListBenefitDisability.Children.Add(all_policy);
        }
    }
}
