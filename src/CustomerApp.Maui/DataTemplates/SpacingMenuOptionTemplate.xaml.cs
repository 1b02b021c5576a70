/*
 * Builds the blank spacer menu row template by loading its paired XAML markup.
 */
namespace CustomerApp.DataTemplates;

public partial class SpacingMenuOptionTemplate
{
    public SpacingMenuOptionTemplate()
    {
        InitializeComponent();
    }
}
