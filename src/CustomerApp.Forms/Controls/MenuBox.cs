// Missing own control: a menu tile showing a MenuBoxModel's icon and text; it takes its cell in the parent grid from the model's Index.
using CustomerApp.Model;
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    class MenuBox : ContentView
    {
        MenuBoxModel itemsSource;

        public MenuBoxModel ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                Content = new StackLayout { Children = { new Image { Source = value.Icon }, new Label { Text = value.Text, TextColor = value.TextColor, HorizontalTextAlignment = TextAlignment.Center } } };
                GestureRecognizers.Clear();
                if (value.BoxClick != null) GestureRecognizers.Add(value.BoxClick);
                Place();
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            Place();
        }

        void Place()
        {
            if (!(Parent is Grid grid) || itemsSource == null) return;
            var columns = System.Math.Max(1, grid.ColumnDefinitions.Count);
            Grid.SetColumn(this, itemsSource.Index % columns);
            Grid.SetRow(this, itemsSource.Index / columns);
        }
    }
}
