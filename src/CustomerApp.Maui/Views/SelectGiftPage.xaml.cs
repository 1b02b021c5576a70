/*
 * Gift selection page. ViewModel throws InvalidOperationException if the binding context is not a
 * SelectGiftViewModel.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class SelectGiftPage : BasePage
{
    public SelectGiftViewModel ViewModel => BindingContext as SelectGiftViewModel ?? throw new InvalidOperationException();

    public SelectGiftPage(SelectGiftViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }

}
