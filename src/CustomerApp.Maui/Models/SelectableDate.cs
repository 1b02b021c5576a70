/*
 * Pairs a fixed date with a generated Selected property that raises change notifications for
 * binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CustomerApp.Models;

public partial class SelectableDate : ObservableObject
{
	public DateOnly Date { get; init; }
	[ObservableProperty] bool _selected;

	public SelectableDate(DateOnly dateTime)
	{
		Date = dateTime;
	}
}
