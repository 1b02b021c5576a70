/*
 * More tab page that builds its XAML and binds the injected view model. It starts with the
 * unselected icon, and the selected variant is exposed alongside it.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class MorePage : BaseTabPage, ITabPage
{
    public ImageSource SelectedImageSource { get; } = ImageSource.FromFile("triple_dot_horizontal_icon_filled_grey.png");
    public ImageSource UnSelectedImageSource { get; } = ImageSource.FromFile("triple_dot_horizontal_icon_grey.png");

    public MorePage(MoreViewModel vm)
	{
		InitializeComponent();
        this.BindingContext = vm;
        this.IconImageSource = UnSelectedImageSource;
    }
}
