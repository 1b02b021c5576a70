/*
 * Handles the Android back button: an open popup consumes the press first, and otherwise the main
 * activity is finished.
 */
using AndroidX.Activity;
using Mopups.Droid.Implementation;

namespace CustomerApp;

public class BackPress : OnBackPressedCallback
{
    MainActivity _mainActivity;
    /// <summary>
    /// Passing true registers the callback as enabled.
    /// </summary>
    public BackPress(MainActivity mainActivity) : base(true)
    {
        _mainActivity = mainActivity;
    }

    public override void HandleOnBackPressed()
    {
        // Handle if a popup is active
        if (AndroidMopups.SendBackPressed())
        {
            return;
        }

        _mainActivity.Finish();

    }
}
