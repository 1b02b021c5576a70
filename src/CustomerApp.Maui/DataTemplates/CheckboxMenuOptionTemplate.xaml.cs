/*
 * Builds the checkbox menu row template by loading its paired XAML markup.
 */
namespace CustomerApp.DataTemplates;

public partial class CheckboxMenuOptionTemplate
{
    public CheckboxMenuOptionTemplate()
    {
        InitializeComponent();
    }
}
