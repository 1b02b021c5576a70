/*
 * An Editor that gets its font family from an app resource and can be focused or unfocused through
 * its handler.
 */
using CustomerApp.Handlers.Controls;
using CustomerApp.Helpers;

namespace CustomerApp.Controls;

public class PlainEditor : Editor
{
    public PlainEditor()
    {
        FontFamily = ResourceHelper.Get<string>("RegularFontName");
    }
    /// <summary>
    /// Does nothing unless a PlainEditorHandler is attached.
    /// </summary>
    public void SetFocus(bool focused)
    {
        if (Handler is PlainEditorHandler handler)
        {
            handler.SetFocus(focused);
        }
    }
}
