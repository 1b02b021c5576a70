/*
 * On Android, gives a bordered control button-like press feedback and command execution by
 * watching raw touches on its native view. The touch handler is attached when the native view is
 * created and removed on disconnect. Touches switch the FrameButton between its Pressed and Normal
 * visual states, and a release runs its command.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.Widget;
using CustomerApp.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace CustomerApp.Handlers.Controls;

public class FrameButtonHandler : BorderHandler
{
    protected override ContentViewGroup CreatePlatformView()
    {
        ContentViewGroup view = base.CreatePlatformView();
        view.Touch += OnTouch;
        return view;
    }

    protected override void DisconnectHandler(ContentViewGroup platformView)
    {
        platformView.Touch -= OnTouch;
        base.DisconnectHandler(platformView);
    }

    private void OnTouch(object sender, Android.Views.View.TouchEventArgs touchevent)
    {
        // Touches are ignored unless the virtual view is an enabled FrameButton.
        if (VirtualView is not FrameButton button)
        {
            return;
        }

        if (!button.IsEnabled)
        {
            return;
        }

        switch (touchevent.Event?.Action)
        {
            case MotionEventActions.Down:
                SetPressedState(button);
                break;
            // Only the action is checked, so a release still runs the command after the finger has
            // slid off the control.
            case MotionEventActions.Up:
                SetNormalState(button);
                button.ExecuteCommand();
                break;
            // A cancelled gesture restores the normal look without running the command.
            case MotionEventActions.Cancel:
                SetNormalState(button);
                break;
        }
    }

    private static void SetPressedState(Microsoft.Maui.Controls.VisualElement button)
    {
        if (button is not null)
        {
            Microsoft.Maui.Controls.VisualStateManager.GoToState(button, "Pressed");
        }
    }

    private static void SetNormalState(Microsoft.Maui.Controls.VisualElement button)
    {
        if (button is null)
        {
            return;
        }

        Microsoft.Maui.Controls.VisualStateManager.GoToState(button, "Normal");
    }
}
