/*
 * Builds the group heading template for menus by loading its paired XAML markup.
 */
namespace CustomerApp.DataTemplates;

public partial class GroupMenuHeaderTemplate
{
    public GroupMenuHeaderTemplate()
    {
        InitializeComponent();
    }
}
