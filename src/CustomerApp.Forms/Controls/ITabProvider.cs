/*
 * Declares a read-write Xamarin.Forms ImageSource property for a tab provider.
 */
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public interface ITabProvider
    {
        ImageSource ImageSource { get; set; }
    }
}
