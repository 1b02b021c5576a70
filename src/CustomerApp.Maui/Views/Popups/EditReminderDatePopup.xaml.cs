using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class EditReminderDatePopup : BasePopupPage
{
    public EditReminderDatePopup(EditReminderDateViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
