/*
 * Selectable vehicle entry: the id, registration and label are fixed at construction, and only the
 * generated IsSelected property changes and notifies bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CustomerApp.Models;

public sealed partial class VehicleSelection : ObservableObject
{
	public VehicleSelection(Guid id, string registration, string makeAndModel)
	{
		Id = id;
		Registration = registration;
		MakeAndModel = makeAndModel;
	}

	[ObservableProperty]
	private bool _isSelected;

	public Guid Id { get; }
	public string Registration { get; }
	public string MakeAndModel { get; }
}
