/*
 * Chooses the row template a menu list uses for each item by reading the item's option type. The
 * six template properties are assigned by whoever creates the selector, and the selector only
 * hands one of them back, so an unknown type gets the none template.
 */
using CustomerApp.Enums;
using CustomerApp.Models;

namespace CustomerApp.DataTemplates;
public class MenuOptionTemplateSelector : DataTemplateSelector
{
    public DataTemplate ChevronLinkTemplate { get; set; }
    public DataTemplate LinkTemplate { get; set; }
    public DataTemplate CheckboxTemplate { get; set; }
    public DataTemplate SpacingTemplate { get; set; }
    public DataTemplate NoneTemplate { get; set; }
    public DataTemplate GroupMenuHeaderTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // The cast throws for any item that is not a StandardMenuItem, and a template property
        // left unset comes back as null.
        return ((StandardMenuItem)item).Type switch
        {
            MenuOptionType.Checkbox => CheckboxTemplate,
            MenuOptionType.Link => LinkTemplate,
            MenuOptionType.NavigationChevron => ChevronLinkTemplate,
            MenuOptionType.Spacing => SpacingTemplate,
            MenuOptionType.GroupHeader => GroupMenuHeaderTemplate,
            _ => NoneTemplate
        };
    }
}
