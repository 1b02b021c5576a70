/*
 * Backs the tracker product screen for a single purchase. It shows fixed benefit text and logs a
 * screen view each time the view appears. Prepare stores the purchase and builds its display
 * details, so the bindings stay empty until it runs.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApp.Constants;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Products;

public partial class MyTrackerViewModel : ViewModelBase, IViewModel<Purchase>
{
    private readonly IAnalyticsService _analyticsService;
        
    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    private Purchase? _vehicle;

    public MyTrackerViewModel(INavigationService navigationService, IPreferences preferences, IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _analyticsService = analyticsService;
        // The title is set once here and does not depend on the purchase.
        Title = "My Tracker";
    }

    /// <summary>
    /// A new array is returned on each read.
    /// </summary>
    public IEnumerable<string> Benefits => new[]
    {
        "Preserves your insurance excess",
        "Protects your no claims bonus",
        "Avoids car hire costs and insurance claims"
    };

    public void Prepare(Purchase vehicle)
    {
        Vehicle = vehicle;
        VehicleDetails = new VehicleDetails(vehicle);
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("ProductsMyTracker");
    }
}
