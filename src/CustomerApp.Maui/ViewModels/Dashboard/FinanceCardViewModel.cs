/*
 * Turns a purchase's finance record into bindable card values and opens the finance or sales
 * agreement pages for that vehicle. SetupCar must run before the commands can do anything, because
 * it stores the purchase whose vehicle id they navigate with. A purchase with no finance record
 * leaves every bound property at its default. Cash purchases fill in the price and purchase date.
 * Any other type fills in the term, months left, payment and due date. State names which of three
 * layouts applies.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Dashboard;

public sealed partial class FinanceCardViewModel : BaseCardViewModel
{
    private readonly INavigationService _navigationService;
    private Purchase _vehicle;

    [ObservableProperty]
    private double? _cashPrice;

    [ObservableProperty]
    private DateTime? _purchaseDate;

    [ObservableProperty]
    private bool _showNextPayment;

    [ObservableProperty]
    private int _monthsLeftOnFinance;

    [ObservableProperty]
    private int _totalFinanceMonths;

    [ObservableProperty]
    private double? _monthlyPayment;

    [ObservableProperty]
    private DateTime? _paymentDueDate;

    [ObservableProperty]
    private string _financeType;

    [ObservableProperty]
    private string _state;

    public FinanceCardViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;

    }
        
    public void SetupCar(Purchase car)
    {
        _vehicle = car; 
        var finance = car.Finance;

        if (finance == null) return;

        if (finance.Type == "Cash")
        {
            // A missing price falls back to zero, so the card still shows a number.
            CashPrice = finance.Price?.Deal ?? 0.00;
            PurchaseDate = car.PurchaseDate;
            State = "Cash";
        }
        else
        {
            FinanceType = "My finance";
            TotalFinanceMonths = finance.Term;

            // A negative current month stops here, after the term is shown but before the payment
            // fields and State are set.
            if (finance.CurrentFinanceMonth < 0)
                return;
            
            var monthsLeft = finance.Term - finance.CurrentFinanceMonth;
            // Clamped at zero. For example, a 36 month term at month 40 gives -4, which is shown
            // as 0 and also hides the next payment.
            MonthsLeftOnFinance = monthsLeft < 0 ? 0 : monthsLeft;
            ShowNextPayment = MonthsLeftOnFinance > 0;
            MonthlyPayment = finance.MonthlyPayment;
            PaymentDueDate = finance.NextPayment;

            State = finance.FinanceComplete ? "FinanceComplete" : "Finance";
        }
    }

    [RelayCommand]
    public async Task NavigateToFinance()
    {
        if (_vehicle != null)
            await _navigationService.NavigateToAsync<MyFinanceViewModel, Guid>(_vehicle.VehicleId);
    }

    [RelayCommand]
    public async Task ShowSalesAgreement()
    {
        if (_vehicle != null)
            await _navigationService.NavigateToAsync<SalesAgreementViewModel, Guid>(_vehicle.VehicleId);
    }
}
