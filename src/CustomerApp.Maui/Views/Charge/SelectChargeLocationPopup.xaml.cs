/*
 * Modal popup that loads its XAML layout and binds it to the supplied
 * SelectChargeLocationViewModel, which holds the location selection behaviour.
 */
using AsyncAwaitBestPractices;
using CustomerApp.ViewModels.Charge;
using CustomerApp.Exceptions;
using CustomerApp.Helpers;
using CustomerApp.Services;
using CustomerApp.Views.Popups;
using Microsoft.Maui.Controls.Shapes;
using CustomerApp.Models.Charge;

namespace CustomerApp.Views.Charge;

public partial class SelectChargeLocationPopup : BaseModalPopupPage
{
    public SelectChargeLocationPopup(SelectChargeLocationViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
