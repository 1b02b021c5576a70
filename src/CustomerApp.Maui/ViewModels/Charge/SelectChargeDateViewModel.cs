// Picks a charging slot: a day, a start time and a length, checked against the charger's free slots.
using CustomerApp.Enums.Charge;
using CustomerApp.Models;
using CustomerApp.Models.Charge;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class SelectChargeDateViewModel : ViewModelBase<SelectChargeTimeParameters, SelectedChargeSlotResult>
{
    private readonly IChargeService _chargeService;
    private SelectChargeTimeParameters? _parameters;

    [ObservableProperty]
    private IList<SelectableSlot> _availableSlots = new List<SelectableSlot>();

    [ObservableProperty]
    private SelectableDate? _selectedDate;

    [ObservableProperty]
    private TimeSpan _selectedTime = new(9, 0, 0);

    [ObservableProperty]
    private SelectableDuration? _selectedDuration;

    [ObservableProperty]
    private ConnectorType _selectedConnectorType;

    [ObservableProperty]
    private bool _showUnavailableError;

    public SelectChargeDateViewModel(INavigationService navigationService, IPreferences preferences, IChargeService chargeService)
        : base(navigationService, preferences)
    {
        _chargeService = chargeService;
    }

    public IList<SelectableDate> Dates { get; } = Enumerable.Range(0, 7).Select(d => new SelectableDate(DateOnly.FromDateTime(DateTime.Today.AddDays(d)))).ToList();

    public IList<SelectableDuration> Durations { get; } = new[] { 30, 60, 90, 120 }.Select(d => new SelectableDuration { Duration = d }).ToList();

    public IList<ConnectorType> ConnectorTypes { get; private set; } = new List<ConnectorType>();

    public override void Prepare(SelectChargeTimeParameters parameter)
    {
        _parameters = parameter;
        ConnectorTypes = parameter.ChargeLocation?.Chargers.SelectMany(c => c.Connectors ?? []).Select(c => c.Standard).Distinct().ToList() ?? new List<ConnectorType>();
        OnPropertyChanged(nameof(ConnectorTypes));
        SelectedConnectorType = parameter.ConnectorType ?? ConnectorTypes.FirstOrDefault();

        var slot = parameter.SelectedSlot;
        var day = DateOnly.FromDateTime(slot?.StartTime ?? DateTime.Today);
        SelectDate(Dates.FirstOrDefault(d => d.Date == day) ?? Dates[0]);
        if (slot is not null)
        {
            SelectedTime = slot.StartTime.TimeOfDay;
            SelectDuration(Durations.FirstOrDefault(d => d.Duration == slot.Duration) ?? Durations[0]);
        }
        else
        {
            SelectDuration(Durations[0]);
        }
    }

    public override Task InitialiseAsync() => LoadAvailability();

    [RelayCommand]
    private async Task DateSelected(SelectableDate date)
    {
        SelectDate(date);
        await LoadAvailability();
    }

    [RelayCommand]
    private void SelectDuration(SelectableDuration duration)
    {
        foreach (var d in Durations)
            d.IsSelected = d == duration;
        SelectedDuration = duration;
    }

    [RelayCommand]
    private async Task Confirm()
    {
        if (SelectedDate is null || SelectedDuration is null)
            return;

        var start = SelectedDate.Date.ToDateTime(TimeOnly.FromTimeSpan(SelectedTime));
        var end = start.AddMinutes(SelectedDuration.Duration);
        ShowUnavailableError = start < DateTime.Now || !AvailableSlots.Any(s => s.StartTime <= start && end <= s.StartTime.AddMinutes(s.Duration));
        if (ShowUnavailableError)
            return;

        ResultCompletionSource.TrySetResult(new SelectedChargeSlotResult
        {
            SelectedSlot = new SelectableSlot { StartTime = start, Duration = SelectedDuration.Duration },
            SelectedConnectorType = SelectedConnectorType
        });
        await NavigationService.PopAsync();
    }

    [RelayCommand]
    private Task Close()
    {
        ResultCompletionSource.TrySetResult(null);
        return NavigationService.PopAsync();
    }

    private void SelectDate(SelectableDate date)
    {
        foreach (var d in Dates)
            d.Selected = d == date;
        SelectedDate = date;
    }

    private async Task LoadAvailability()
    {
        if (_parameters?.ChargeLocation is not { } location || SelectedDate is null)
            return;

        IsBusy = true;
        ShowUnavailableError = false;
        AvailableSlots = (await _chargeService.GetChargerAvailability(location.Id, SelectedConnectorType, SelectedDate.Date)).AvailableSlots;
        IsBusy = false;
    }
}
