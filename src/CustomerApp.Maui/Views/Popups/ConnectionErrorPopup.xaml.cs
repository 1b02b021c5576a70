using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class ConnectionErrorPopup : BasePopupPage
{
    public ConnectionErrorPopup(ConnectionErrorViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
