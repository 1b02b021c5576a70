/*
 * Pairs the customer's orders with the gift options on offer for them.
 */
using System.Text.Json.Serialization;
using CustomerApp.Models.Gift;

namespace CustomerApp.Models.Dashboard;

public class GiftSelection
{
    public Order[]? Orders { get; set; }

    public GiftOption[]? Options { get; set; }
}
