/*
 * Shows a popup asking whether a booking was serviced, with its appointment date, and reports the
 * answer as a ConfirmService value: Confirm gives Serviced, NotConfirmed gives NotServiced and
 * Cancel gives Ignore, each routed through Close.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels;

public sealed partial class ConfirmServicePopupViewModel : ViewModelBase<Booking, ConfirmService>
{
    [ObservableProperty]
    private DateTime? bookingDate;

    ///<inheritdoc/>
    public ConfirmServicePopupViewModel(INavigationService navigationService, Microsoft.Maui.Networking.IConnectivity connectivity, Microsoft.Maui.Storage.IPreferences preferences) 
        : base(navigationService, preferences)
    {
    }

    public override void Prepare(Booking parameter)
    {
        // Copies the booking's appointment time into the bound BookingDate property for display.
        BookingDate = parameter.AppointmentDateTime;
    }

    [RelayCommand]
    private async Task Confirm() => await Close(ConfirmService.Serviced);

    [RelayCommand]
    private async Task NotConfirmed() => await Close(ConfirmService.NotServiced);

    [RelayCommand]
    private async Task Cancel() => await Close(ConfirmService.Ignore);

    private async Task Close(ConfirmService output)
    {
        // The popup is dismissed before the result is set, so code awaiting the result continues
        // only once the popup is gone.
        await NavigationService.ClosePopupAsync();

        ResultCompletionSource.TrySetResult(output);
    }

}
