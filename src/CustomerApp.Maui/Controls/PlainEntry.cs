/*
 * An Entry whose SetFocus call is passed to its PlainEntryHandler; it does nothing when no such
 * handler is attached.
 */
using CustomerApp.Handlers.Controls;

namespace CustomerApp.Controls;

public class PlainEntry : Entry
{
    public void SetFocus(bool focused)
    {
        if (Handler is PlainEntryHandler handler)
        {
            handler.SetFocus(focused);
        }
    }
}
