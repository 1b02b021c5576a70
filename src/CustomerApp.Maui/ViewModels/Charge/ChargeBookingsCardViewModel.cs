/*
 * Shows up to three of the user's charge bookings on a card and handles taps to edit one or to
 * view the full list. SetupBookings must run first, since it makes the card visible and fills the
 * displayed bookings. EditBooking checks connectivity and how soon the booking starts before
 * opening the booking editor as a modal. A flag makes it ignore further taps while that modal is
 * open.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Models.Charge;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class ChargeBookingsCardViewModel : ViewModelBase
{
    public ChargeBookingsCardViewModel(
        INavigationService navigationService,
        IPreferences preferences) : base(navigationService, preferences)
    {
    }
    /// <summary>
    /// Set only around the modal navigation in EditBooking, so repeated taps during it return at
    /// once.
    /// </summary>
    private bool _isExecuting = false;

    public void SetupBookings(ChargeBooking[] bookings)
    {
        ShowCard = true;
        // Example: five bookings show three plus the view-more link, while exactly three show all
        // three with no link.
        ShowViewMore = bookings.Length > 3;
        DisplayBookings = bookings.Take(3).ToArray();
    }

    [ObservableProperty]
    private bool _showCard;

    [ObservableProperty] 
    private ChargeBooking[] _displayBookings = Array.Empty<ChargeBooking>();
    
    [ObservableProperty]
    private bool _showViewMore;

    [RelayCommand]
    private async Task EditBooking(ChargeBooking booking)
    {
        if (_isExecuting)
        {
            return;
        }

        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }
        
        // 1800000 ms is 30 minutes, and bookings that have already started count as 0, so they are
        // refused too.
        if (CalculateStartSessionInterval(booking) < 1800000)
        {
            await NavigationService.ShowErrorPopup("This booking can no longer be edited",  "As this session starts within the next 30 minutes it can no longer be edited.");
            return;
        }
        
        _isExecuting = true;
        
        var parameters = new BookChargeParameters()
        {
            ChargeBooking = booking
        };
        
        await NavigationService.NavigateToModalAsync<BookChargeViewModel, BookChargeParameters>(parameters);
        
        _isExecuting = false;
    }

    private double CalculateStartSessionInterval(ChargeBooking booking)
    {
        var interval = booking.AppointmentStartDateTime - DateTime.Now;

        // Clamps start times in the past to 0 instead of returning a negative interval.
        return interval.TotalMilliseconds <= 0 ? 0 : interval.TotalMilliseconds;
    }
    

    [RelayCommand]
    private async Task ViewMore()
    {
        await NavigationService.NavigateToAsync<ChargeBookingsViewModel>();
    }
}
