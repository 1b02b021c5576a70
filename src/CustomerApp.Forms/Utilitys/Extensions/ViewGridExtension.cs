// Missing own helper: places a view in a grid cell inline, view.Grid(column, row), as the plan cards are built (MedicalPriceSearch).
using Xamarin.Forms;

namespace CustomerApp.Utilitys.Extensions
{
    public static class ViewGridExtension
    {
        public static T Grid<T>(this T view, int column, int row) where T : View
        {
            Xamarin.Forms.Grid.SetColumn(view, column);
            Xamarin.Forms.Grid.SetRow(view, row);
            return view;
        }
    }
}
