/*
 * Shows a vehicle picker that returns its choice through a task. The caller passes the vehicle
 * list and the current selection to Prepare, then awaits Result. Picking a vehicle completes
 * Result with it and pops the page; closing completes Result with the selection passed in. Only
 * the first completion counts, because TrySetResult ignores later calls.
 */
using CustomerApp.Models;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Charge;

public partial class SelectChargeCarViewModel : ViewModelBase, IViewModel<Tuple<VehicleSelection[], VehicleSelection?>, VehicleSelection>
{
    /// <summary>
    /// Created once per instance, so each picker yields at most one result.
    /// </summary>
    private readonly TaskCompletionSource<VehicleSelection?> _resultCompletionSource = new();
    
    private bool _isExecuting;
    private VehicleSelection? _selectedVehicle;

    [ObservableProperty] private VehicleSelection[] _vehicles = Array.Empty<VehicleSelection>();

    public SelectChargeCarViewModel(INavigationService navigationService, IPreferences preferences)
        : base(navigationService, preferences)
    {
        
    }
    
    public  Task<VehicleSelection?> Result => _resultCompletionSource.Task;
 
    public void Prepare(Tuple<VehicleSelection[], VehicleSelection?> parameter)
    {
        Vehicles = parameter.Item1;
        _selectedVehicle = parameter.Item2;

        // Flags only the vehicle whose Id matches the current selection; a null selection clears
        // every flag.
        for (var i = 0; i < Vehicles.Length; i++)
        {
            Vehicles[i].IsSelected = Vehicles[i].Id == _selectedVehicle?.Id;
        }
    }
    
    [RelayCommand]
    private async Task SelectionChanged(VehicleSelection selectedItem)
    {
        // A null item is ignored, which leaves the picker open and Result pending.
        if (selectedItem == null) return;
 
        foreach (var vehicle in Vehicles)
        {
            vehicle.IsSelected = false;
        }
        
        selectedItem.IsSelected = true;
 
        // The result is set before popping, so the caller's await resumes with the chosen vehicle.
        _resultCompletionSource.TrySetResult(selectedItem);
        await NavigationService.PopAsync();
    }
    
    [RelayCommand]
    private async Task Close()
    {
        // Blocks a repeated close while the pop is still running.
        if (_isExecuting) return;
        
        _isExecuting = true;
        
        _resultCompletionSource.TrySetResult(_selectedVehicle);
        await NavigationService.PopAsync();
        
        _isExecuting = false;
    }
}
