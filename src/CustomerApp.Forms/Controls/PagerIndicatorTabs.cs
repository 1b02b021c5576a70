// Missing own control: a row of tabs, one per page of a carousel; tapping a tab selects its page.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class PagerIndicatorTabs : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(PagerIndicatorTabs),
            propertyChanged: (b, o, n) => ((PagerIndicatorTabs)b).Tabs());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(PagerIndicatorTabs), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((PagerIndicatorTabs)b).Tabs());

        public PagerIndicatorTabs() { Orientation = StackOrientation.Horizontal; }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        void Tabs()
        {
            Children.Clear();
            int i = 0;
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var tab = new Button { Text = (++i).ToString(), Opacity = Equals(item, SelectedItem) ? 1 : 0.5 };
                tab.Clicked += (s, e) => SelectedItem = item;
                Children.Add(tab);
            }
        }
    }
}
