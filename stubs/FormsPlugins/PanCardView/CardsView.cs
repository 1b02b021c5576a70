// Stand-in for PanCardView: card views that show the selected item through the item template (nothing is drawn or swiped).
using System.Collections;
using System.Linq;
using PanCardView.EventArgs;
using PanCardView.Processors;
using Xamarin.Forms;

namespace PanCardView
{
    public delegate void CardsViewItemAppearingHandler(CardsView view, ItemAppearingEventArgs args);

    public class CardsView : ContentView
    {
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView),
            propertyChanged: (b, o, n) => ((CardsView)b).Show());

        public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CardsView), false);

        IEnumerable itemsSource;
        int selectedIndex;

        public event CardsViewItemAppearingHandler ItemAppearing;

        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        public bool IsCyclical { get => (bool)GetValue(IsCyclicalProperty); set => SetValue(IsCyclicalProperty, value); }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                selectedIndex = 0;
                Show();
            }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                var count = itemsSource?.Cast<object>().Count() ?? 0;
                selectedIndex = count == 0 ? 0 : IsCyclical ? (value % count + count) % count : System.Math.Clamp(value, 0, count - 1);
                Show();
            }
        }

        void Show()
        {
            var item = itemsSource?.Cast<object>().ElementAtOrDefault(selectedIndex);
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var view = item == null ? null : template?.CreateContent() as View;
            if (view != null) view.BindingContext = item;
            Content = view;
            if (item != null) ItemAppearing?.Invoke(this, new ItemAppearingEventArgs());
        }
    }

    public class CoverFlowView : CardsView
    {
        public static readonly BindableProperty PositionShiftPercentageProperty = BindableProperty.Create(nameof(PositionShiftPercentage), typeof(double), typeof(CoverFlowView), 0.0);

        public CoverFlowView(CoverFlowProcessor processor) { }

        public double PositionShiftPercentage { get => (double)GetValue(PositionShiftPercentageProperty); set => SetValue(PositionShiftPercentageProperty, value); }
    }
}

namespace PanCardView.EventArgs
{
    public class ItemAppearingEventArgs : System.EventArgs { }
}

namespace PanCardView.Processors
{
    public class CoverFlowProcessor
    {
        public double ScaleFactor { get; set; }
        public double OpacityFactor { get; set; }
    }
}

namespace PanCardView.Extensions { class Imported { } }

namespace PanCardView.Controls { class Imported { } }

namespace PanCardView.Commands { class Imported { } }

namespace PanCardView.Interfaces { class Imported { } }
