/*
 * Declares a read-write integer AnimationStyle property for configuring a navigation action bar.
 */
namespace CustomerApp.Controls
{
    public interface INavigationActionBarConfig
    {
        int AnimationStyle { get; set; }
    }
}
