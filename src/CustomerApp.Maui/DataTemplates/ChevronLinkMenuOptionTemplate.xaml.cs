/*
 * Builds the chevron link menu row template by loading its paired XAML markup.
 */
namespace CustomerApp.DataTemplates;

public partial class ChevronLinkMenuOptionTemplate
{
    public ChevronLinkMenuOptionTemplate()
    {
        InitializeComponent();
    }
}
