// Missing own control: an editor that shows a placeholder while empty (SendMessage).
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class PlaceholderEditor : Editor { }
}
