/*
 * Subclasses Picker without adding members; the constructor only calls the base.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;

namespace CustomerApp.Controls;

public class BorderlessPicker : Picker
{
    public BorderlessPicker() : base ()
    {

    }
}
