/*
 * Page logic that draws a horizontal ratio bar from two numbers, dims every child of stackMain
 * except the tapped one, reloads data with a new room rate after the rate popup closes, makes
 * small bullet icons and opens a product link. The popup handler snapshots Premium into OldPremium
 * and sets ParamData.ROOM_RATE before LoadData runs.
 */
using CustomerApp.Model;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using PanCardView;
using PanCardView.EventArgs;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CustomerApp.Views.InsurancePlan
{
    public partial class MedicalPriceSearch : ContentPage
    {
        /// <summary>
        /// Needs at least two values. The bar splits into star-weighted columns of data[0]/data[1]
        /// percent and the rest. For example, {30, 120} gives columns of 25 and 75.
        /// </summary>
        public Xamarin.Forms.StackLayout CreateBar(List<long> data)
        {
            int i = 0;
            StackLayout stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(15,0,15,0)
            };
            Grid grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 5,
                ColumnSpacing = 0
            };
            double pct = Convert.ToDouble(data[0]) / Convert.ToDouble(data[1]) * 100;
            // A zero divisor gives NaN or infinity, which resets the filled share to 0.
            if (double.IsNaN(pct)|| double.IsInfinity(pct))
            {
                pct = 0;
            }
            double pctEnd = 100 - pct;
            // When data[0] exceeds data[1], for example {150, 100}, pct is 150 and pctEnd would be
            // -50. Clamping it to 0 lets the first column take the whole width.
            if (pctEnd < 0)
                pctEnd = 0;
            ColumnDefinition col = new ColumnDefinition { Width = new GridLength(pct, GridUnitType.Star) };
            ColumnDefinition col2 = new ColumnDefinition { Width = new GridLength(pctEnd, GridUnitType.Star) };
            grid.ColumnDefinitions.Add(col);
            grid.ColumnDefinitions.Add(col2);
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
            stack.Children.Add(grid);
            // Grey track placed in row 1, column 0 and later spanned across all columns, so it
            // sits behind the coloured boxes.
            BoxView b = new BoxView { BackgroundColor = Color.FromHex("#c9c9c9"), HeightRequest = 10 };
            grid.Children.Add(b, 0, 1);
            foreach (var item in data)
            {
                BoxView boxView = new BoxView
                {
                    BackgroundColor = i ==0? Color.FromHex("#c7d744"): i == 1 ? Color.FromHex("#c9c9c9") : Color.FromHex("#c9c9c9"),
                    HeightRequest = 10,
                };
                grid.Children.Add(boxView, i, 1);
                i++;
                Grid.SetColumnSpan(b, data.Count + 1);
                i++;
                Grid.SetColumnSpan(b, data.Count + 1);
            }
            return stack;
        }
        private void Tgr_Tapped(object sender, EventArgs e)
        {
            // The handler assumes the sender is a StackLayout. The tapped child keeps full opacity
            // and its siblings drop to 0.5, so only one looks selected.
            var lb = sender as StackLayout;
            lb.Opacity = 1;
            foreach (var item in stackMain.Children)
            {
                if (item == lb)
                {
                    item.Opacity = 1;
                }
                else
                {
                    item.Opacity = 0.5;
                }
            }
        }
        private async void Popup_Disappearing(object sender, EventArgs e)
        {
            lb2.Text = Premium.PremiumMedical.RATE_SHOW;
            lb6.Text = Premium.PremiumMedical.RATE_SHOW;
            // Snapshot of the premium taken after the popup's choice and before the reload.
            OldPremium = Premium.Clone() as PREMIUM_VALUE_MODEL;
            // The chosen rate must be in ParamData before LoadData so the reload uses it.
            ParamData.ROOM_RATE = Premium.PremiumMedical.RATE_VALUE;
            await LoadData();
        }
        Image IconBullet()
        {
            return new Image
            {
                HeightRequest = 15,
                Source = "VectorSmart1",
                WidthRequest = 15,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 2, 0, 0)
            };
        }
        private void Product_List_ItemAppearing(CardsView view, ItemAppearingEventArgs args)
        {
            var idx = view.SelectedIndex;
        }
        private void ProductDetail_Tapped(object sender, System.EventArgs e)
        {
            // The link comes from the tap gesture's parameter and is opened only when it is not
            // null.
            var url = (e as TappedEventArgs).Parameter as string;
            if (url.IsNotNull())
            {
                Device.OpenUri(new Uri(url));
            }
        }
    }
}
