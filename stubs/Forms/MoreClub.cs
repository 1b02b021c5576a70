// Stand-in for Xamarin.Forms: the Grid.IGridList<T> name the HappyLifeClub screens declare.
namespace Xamarin.Forms
{
    public partial class Grid
    {
        public interface IGridList<T> : Xamarin.Forms.IGridList<T> where T : View { }
    }
}

namespace Xamarin.Forms
{
    public partial class Image
    {
        public static readonly BindableProperty IsOpaqueProperty = BindableProperty.Make<Image, bool>("IsOpaque");
        public bool IsOpaque { get => (bool)GetValue(IsOpaqueProperty); set => SetValue(IsOpaqueProperty, value); }
    }
}
