/*
 * A View subclass with no members of its own; its constructor does nothing.
 */
namespace CustomerApp.Controls;

public class OverlayView : View
{
	public OverlayView()
	{
	}
}
