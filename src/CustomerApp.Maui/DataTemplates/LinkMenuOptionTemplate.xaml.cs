/*
 * Builds the plain link menu row template by loading its paired XAML markup.
 */
namespace CustomerApp.DataTemplates;

public partial class LinkMenuOptionTemplate
{
    public LinkMenuOptionTemplate()
    {
        InitializeComponent();
    }
}
