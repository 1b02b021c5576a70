/*
 * Turns a car's insurance renewal and road tax due dates into a date plus a reminder level for the
 * dashboard card, and opens the reminders screen for that car. Both dates go through the same
 * rule, measured in days from midnight today.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Dashboard;

public sealed partial class RemindersCardViewModel : BaseCardViewModel
{
    private readonly INavigationService _navigationService;
    private Guid _vehicleId;

    [ObservableProperty]
    private DateTime? _roadTaxDueDate;

    [ObservableProperty]
    private ReminderType _roadTaxReminderStatus;

    [ObservableProperty]
    private DateTime? _insuranceDueDate;

    [ObservableProperty]
    private ReminderType _insuranceReminderStatus;

    public RemindersCardViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    public void SetupReminders(Purchase car)
    {
        _vehicleId = car.VehicleId;
        SetupInsuranceData(car);
        SetupRoadTaxData(car);
    }

    [RelayCommand]
    public async Task NavigateToReminders() => await _navigationService.NavigateToAsync<RemindersViewModel, Guid>(_vehicleId);

    private void SetupInsuranceData(Purchase car)
    {
        // With no renewal date the level is NotSet and the date is cleared, so a value from an
        // earlier car does not remain.
        if (car.Insurance.InsuranceRenewal is null)
        {
            InsuranceReminderStatus = ReminderType.NotSet;
            InsuranceDueDate = null;

            return;
        }

        InsuranceDueDate = car.Insurance.InsuranceRenewal;
        var n = (InsuranceDueDate.Value - DateTime.Today).TotalDays;
        // More than 30 days ahead is Default, above 0 up to 30 is DueSoon, and 0 or less is
        // Overdue. A date 31 days out gives Default, and today at midnight gives 0 and Overdue.
        // Today at 09:00 gives 0.375 and DueSoon.
        if (n > 30)
        {
            InsuranceReminderStatus = ReminderType.Default;
        }
        else if (n > 0)
        {
            InsuranceReminderStatus = ReminderType.DueSoon;
        }
        else
        {
            InsuranceReminderStatus = ReminderType.Overdue;
        }
    }

    private void SetupRoadTaxData(Purchase car)
    {
        // Same NotSet handling as for insurance, applied to the tax due date held on the insurance
        // record.
        if (car.Insurance.TaxDue is null)
        {
            RoadTaxReminderStatus = ReminderType.NotSet;
            RoadTaxDueDate = null;

            return;
        }

        RoadTaxDueDate = car.Insurance.TaxDue;
        var n = (RoadTaxDueDate.Value - DateTime.Today).TotalDays;
        if (n > 30)
        {
            RoadTaxReminderStatus = ReminderType.Default;
        }
        else if (n > 0)
        {
            RoadTaxReminderStatus = ReminderType.DueSoon;
        }
        else
        {
            RoadTaxReminderStatus = ReminderType.Overdue;
        }
    }
}
