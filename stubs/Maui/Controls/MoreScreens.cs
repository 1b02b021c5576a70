// Stand-in for Microsoft.Maui.Controls: the members the dealer app's other screens call beyond the rest of this stand-in.
namespace Microsoft.Maui
{
    public static class ViewMeasureExtensions
    {
        public static void InvalidateMeasure(this IView view) => (view as Controls.VisualElement)?.InvalidateMeasure();
    }
}

namespace Microsoft.Maui.Controls
{
    using System;
    using System.Linq;

    public class ListView : SelectableItemsView
    {
        public ListView()
        {
            SelectionMode = SelectionMode.Single;
            SelectionChanged += (s, e) => ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(SelectedItem, ItemsSource?.Cast<object>().ToList().IndexOf(SelectedItem) ?? -1));
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
    }
}
