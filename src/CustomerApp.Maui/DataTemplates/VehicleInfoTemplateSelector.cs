/*
 * Chooses how each vehicle card in a CollectionView is built. It picks the pending-order template
 * or the default one, then wraps it in a new DataTemplate that sets padding and width by the
 * item's position in the list. Position is only known when the container's ItemsSource is an
 * IList; otherwise every item gets the middle-item layout. Both templates need a StackLayout root
 * whose first child is a View, or building the content throws on the cast.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using CustomerApp.Models.User;

namespace CustomerApp.DataTemplates;

public class VehicleInfoTemplateSelector : DataTemplateSelector
{
    public DataTemplate DefaultTemplate { get; set; }
    public DataTemplate NewCarTemplate { get; set; }
    public Thickness FirstItemMargin { get; set; }
    public Thickness LastItemMargin { get; set; }
    public Thickness SingleItemMargin { get; set; }

    private readonly double _widthRequest;
    private readonly double _singleWidthRequest;

    public VehicleInfoTemplateSelector()
    {
        // Widths are fixed once, from the display width. On a 390-wide display, a card in a longer
        // list is 390 - 21 - 70 = 299 wide, and a lone card is 390 - 42 = 348 wide.
        _widthRequest = DeviceDisplayHelper.DisplayWidth - 21d - 70d;
        _singleWidthRequest = DeviceDisplayHelper.DisplayWidth - 21d - 21d;
    }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is not VehicleInfo vehicleInfo) return null;
        var container1 = (container as CollectionView)?.ItemsSource as IList;
        // If either template is not set, no template is returned.
        if (DefaultTemplate == null || NewCarTemplate == null) return null;
        var dataTemplateToUse = vehicleInfo.OrderType == OrderType.Pending ? NewCarTemplate : DefaultTemplate;
        if (container1 != null)
        {
            // A lone item gets SingleItemMargin and the wider single-card width.
            if (container1.Count == 1)
                return new DataTemplate(() =>
                {
                    // The content is created from the chosen template each time the returned
                    // template is used, and the item is assigned directly as its BindingContext.
                    var dataTemplateRoot = (StackLayout)dataTemplateToUse.CreateContent();
                    dataTemplateRoot.Padding = SingleItemMargin;
                    ((View)dataTemplateRoot.Children.First()).WidthRequest = _singleWidthRequest;
                    dataTemplateRoot.BindingContext = item;
                    return dataTemplateRoot;
                });
            
            // IndexOf uses the list's equality, so an item that appears twice is placed by its
            // first position.
            if (container1.IndexOf(vehicleInfo) == 0)
                return new DataTemplate(() =>
                {
                    var dataTemplateRoot = (StackLayout)dataTemplateToUse.CreateContent();
                    dataTemplateRoot.Padding = FirstItemMargin;
                    ((View)dataTemplateRoot.Children.First()).WidthRequest = _widthRequest;
                    dataTemplateRoot.BindingContext = item;
                    return dataTemplateRoot;
                });
            
            if (container1.IndexOf(vehicleInfo) == container1.Count - 1)
            {
                // With exactly two items, the last card's padding becomes 7 on the left and 0 at
                // top and bottom, keeping its right padding. This overwrites the LastItemMargin
                // property itself, so the change stays for later selections.
                if (container1.Count == 2) 
                    LastItemMargin = new Thickness(7, 0, LastItemMargin.Right, 0);
                return new DataTemplate(() =>
                {
                    var dataTemplateRoot = (StackLayout)dataTemplateToUse.CreateContent();
                    dataTemplateRoot.Padding = LastItemMargin;
                    ((View)dataTemplateRoot.Children.First()).WidthRequest = _widthRequest;
                    dataTemplateRoot.BindingContext = item;
                    return dataTemplateRoot; 
                });
            }
        }
        // Items in the middle, and every item when the source is not an IList, get padding of 7 on
        // the left only.
        return new DataTemplate(() =>
        {
            var dataTemplateRoot = (StackLayout)dataTemplateToUse.CreateContent();
            dataTemplateRoot.Padding = new Thickness(7, 0, 0, 0);
            ((View)dataTemplateRoot.Children.First()).WidthRequest = _widthRequest;
            dataTemplateRoot.BindingContext = item;
            return dataTemplateRoot;
        });
    }
}
