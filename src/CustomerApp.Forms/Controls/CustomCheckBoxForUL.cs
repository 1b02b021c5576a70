/*
 * Same tappable check-box row as the plain square variant, bound to an ItemFavorite whose
 * DESCRIPTION is shown and whose FLAG is toggled on each tap. It differs in keeping the icon
 * pinned to the top of its row and in a darker label color. Property changes to ItemValue,
 * FontSize and ImgSize reach the refresh methods through bindable-property callbacks, while a tap
 * mutates the item and refreshes directly.
 */
using System;
using CustomerApp.Model;
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    class CustomCheckBoxForUL: Grid
    {
        ImageSource ImageSourceCh;
        ImageSource ImageSourceNoCh;
        Image ImageCheck;
        Label labelCheck;
        public CustomCheckBoxForUL()
        {
            ImageSourceCh = ImageSource.FromFile("CheckBoxIconSelect.png");
            ImageSourceNoCh = ImageSource.FromFile("CheckBoxIcon.png");
            // VerticalOptions Start keeps the icon at the top of its cell, so when the label is
            // taller than the icon, for example text wrapped across several lines, the icon stays
            // at the top of the row instead of centering.
            ImageCheck = new Image
            {
                Source = ImageSource.FromFile("CheckBoxIcon.png"),
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions=LayoutOptions.Start,
            };
            // Requires "labelStyle" in the application resources; the explicit darker gray
            // overrides any color that style sets.
            labelCheck = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.FromRgb(102, 102, 102),
            };
            // Two equal star columns: icon on the left, label on the right.
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.Children.Add(ImageCheck, 0, 0);
            this.Children.Add(labelCheck, 1, 0);

            // The whole grid is the tap target.
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += Tgr_Tapped;
            this.GestureRecognizers.Add(tgr);
        }

        private void Tgr_Tapped(object sender, System.EventArgs e)
        {
            if (ItemValue == null)
                return;
            ItemFavorite item = ItemValue as ItemFavorite;
            // Toggles FLAG on the bound object in both directions; since ItemValue is not
            // reassigned, no property callback runs, hence the direct call to ItemValueChanged.
            item.FLAG = !item.FLAG;
            ItemValueChanged();
        }
        public object ItemValue
        {
            get { return GetValue(ItemValueProperty); }
            set { SetValue(ItemValueProperty, value); }
        }

        void ItemValueChanged()
        {
            // Nothing is drawn for a null item, and the previous text and icon remain.
            if (ItemValue == null)
                return;
            ItemFavorite item = ItemValue as ItemFavorite;
            labelCheck.Text = item.DESCRIPTION;
            ImageCheck.Source = item.FLAG ? ImageSourceCh : ImageSourceNoCh;
        }

        public object FontSize
        {
            get { return GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }


        void FontSizeChanged()
        {
            double fontSize = 0;
            // Parses the text form of the value; a bound 12 gives 12.0, and a failed parse returns
            // early with the label unchanged.
            if (!double.TryParse(FontSize.ToString(), out fontSize))
                return;
            labelCheck.FontSize = fontSize;
        }

        public object ImgSize
        {
            get { return GetValue(ImgSizeProperty); }
            set { SetValue(ImgSizeProperty, value); }
        }

        void ImgSizeChanged()
        {
            double imgSize = 0;
            if (!double.TryParse(ImgSize.ToString(), out imgSize))
                return;

            // The icon is kept square at the parsed size.
            ImageCheck.HeightRequest = imgSize;
            ImageCheck.WidthRequest = imgSize;
            // Top alignment is applied again with every size change, matching the constructor.
            ImageCheck.VerticalOptions = LayoutOptions.Start;
        }

        /// <summary>
        /// Static registrations the control needs before its first SetValue; each callback casts
        /// the bindable to this type and refreshes the affected part.
        /// </summary>
        public static readonly BindableProperty ItemValueProperty = BindableProperty.Create("ItemValue", typeof(object), typeof(CustomCheckBoxForUL), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
        {
            var customSwitch = (CustomCheckBoxForUL)bindable;
            customSwitch.ItemValueChanged();
        });
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(object), typeof(CustomCheckBoxForUL), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
        {
            var customSwitch = (CustomCheckBoxForUL)bindable;
            customSwitch.FontSizeChanged();
        });
        public static readonly BindableProperty ImgSizeProperty = BindableProperty.Create("ImgSize", typeof(object), typeof(CustomCheckBoxForUL), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
        {
            var customSwitch = (CustomCheckBoxForUL)bindable;
            customSwitch.ImgSizeChanged();
        });
    }
}
