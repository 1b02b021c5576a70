/*
 * Backs the customer services popup, which offers call, email and close actions. When the view
 * appears, the phone number is fetched from the config service in the background and, if it is
 * non-empty, shown in the call button text. Call dials the stored number, and Email opens a
 * message to a fixed address.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.ApplicationModel.Communication;

namespace CustomerApp.ViewModels;

public sealed partial class CustomerServicesViewModel : ViewModelBase
{
    private readonly IPhoneDialer _phoneDialer;
    private readonly IEmail _email;
    private readonly IAnalyticsService _analyticsService;
    private readonly IConfigService _configService;

    ///<inheritdoc/>
    public CustomerServicesViewModel(INavigationService navigationService, Microsoft.Maui.Storage.IPreferences preferences, IPhoneDialer phoneDialer, IEmail email, IAnalyticsService analyticsService, IConfigService configService) : base(navigationService, preferences)
    {
        _phoneDialer = phoneDialer;
        _email = email;
        _analyticsService = analyticsService;
        _configService = configService;
        Title = "Customer services";
        Message = "Queries? Concerns? Feedback? \r\nOur customer service advisors are here to help.";
    }

    public override void ViewAppeared()
    {
        // The config lookup runs as a fire-and-forget task, so ViewAppeared returns without
        // waiting; until it finishes, customerServiceNumber is empty and CallCommandText keeps its
        // empty default.
        Task.Run(async () =>
        {
            customerServiceNumber = await _configService.GetStringAsync("customer_services_number");

            if (!string.IsNullOrEmpty(customerServiceNumber))
            {
                CallCommandText = $"Call us on {customerServiceNumber}";
            }
        }).SafeFireAndForget();

        base.ViewAppeared();
    }

    private string customerServiceNumber = string.Empty;

    [ObservableProperty]
    private string? message;

    [ObservableProperty]
    private string callCommandText = string.Empty;

    [RelayCommand]
    void Call()
    {
        try
        {
            // If this is tapped before the number loads, the dialer gets an empty string; any
            // exception from the dialer goes to analytics instead of reaching the UI.
            _phoneDialer.Open(customerServiceNumber);
        }
        catch (Exception ex)
        {
            _analyticsService.TrackException(ex);
        }
    }

    [RelayCommand]
    void Email() => EmailHelper.SendEmail("customer.services@dealership.example");

    [RelayCommand]
    private async Task Cancel() => await NavigationService.ClosePopupAsync();
}
