/*
 * Exposes a fixed display string as an ISelectable, with a generated IsSelected property that
 * raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CustomerApp.Models;

public partial class SelectableItem : ObservableObject, ISelectable
{
	[ObservableProperty]
	private bool _isSelected;

	public string DisplayValue { get; }

	public SelectableItem(string displayValue)
	{
		DisplayValue = displayValue;
	}
}
