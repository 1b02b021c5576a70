/*
 * Holds the charge detail record for a receipt popup: Prepare stores the passed Cdr in the
 * observable Cdr property for binding, and the Close command only pops the popup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models.Charge;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class ChargeReceiptPopupViewModel : ViewModelBase<Cdr>
{
    
    [ObservableProperty] Cdr _cdr;

    public ChargeReceiptPopupViewModel(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
    {
    }

    public override void Prepare(Cdr parameter)
    {
        Cdr = parameter;
    }

    #region Commands

    [RelayCommand]
    private async Task Close()
    {
        await NavigationService.PopAsync();
    }

    #endregion
}
