/*
 * A CollectionView subclass with no members of its own; its constructor does nothing.
 */
namespace CustomerApp.Controls;

public class NoBounceCollectionView : CollectionView
{
	public NoBounceCollectionView()
	{
	}
}
