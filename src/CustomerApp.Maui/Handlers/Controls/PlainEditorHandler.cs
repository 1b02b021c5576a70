/*
 * Android editor handler that strips the native multi-line text box's background and padding so it
 * draws flush with its container. It also lets callers move keyboard focus directly on the native
 * view. A focus listener is attached on connect and detached on disconnect.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.Handlers;

namespace CustomerApp.Handlers.Controls;
public class PlainEditorHandler : EditorHandler
{
    /// <summary>
    /// Set the focus state on the native Editor control
    /// </summary>
    /// <param name="focused"></param>
    public void SetFocus(bool focused)
    {
        // PlatformView exists only while the handler is connected to a native view.
        if (focused)
            PlatformView.RequestFocus();
        else
            PlatformView.ClearFocus();
    }
    protected override AppCompatEditText CreatePlatformView()
    {
        var nativeInput = base.CreatePlatformView();
        // Setting Background to null removes the default drawable and its underline. The
        // transparent colour keeps the area see-through.
        nativeInput.Background = null;
        nativeInput.SetBackgroundColor(Android.Graphics.Color.Transparent);
        nativeInput.SetPadding(0, 0, 0, 0);
        return nativeInput;
    }

    protected override void ConnectHandler(AppCompatEditText platformView)
    {
        base.ConnectHandler(platformView);
        platformView.FocusChange += OnFocusChange;
    }

    protected override void DisconnectHandler(AppCompatEditText platformView)
    {
        base.DisconnectHandler(platformView);
        // Unsubscribing here stops the detached native view from keeping a reference to this
        // handler.
        platformView.FocusChange -= OnFocusChange;
    }

    private void OnFocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
    {
    }
}
