/*
 * A ScrollView subclass with no members of its own; its constructor does nothing.
 */
namespace CustomerApp.Controls;

public class NoBounceScrollView : ScrollView
{
	public NoBounceScrollView()
	{
	}
}
