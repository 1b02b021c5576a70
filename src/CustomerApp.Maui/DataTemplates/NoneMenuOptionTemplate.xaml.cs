/*
 * Builds the fallback menu row template by loading its paired XAML markup.
 */
namespace CustomerApp.DataTemplates;

public partial class NoneMenuOptionTemplate
{
    public NoneMenuOptionTemplate()
    {
        InitializeComponent();
    }
}
