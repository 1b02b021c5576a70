namespace CustomerApp.ViewModels.Dashboard;

public abstract partial class BaseCardViewModel : BaseViewModel
{
}
