/*
 * Collects every section of the customer dashboard into one deserialized object. Each list and the
 * gift selection start out empty rather than null, so a payload that omits a section still leaves
 * something to iterate.
 */
using System.Text.Json.Serialization;
using CustomerApp.Models.Marketing;

namespace CustomerApp.Models.Dashboard;

public class DashboardData
{
    public Name? Name { get; set; }
    public List<Purchase> Purchases { get; set; } = new();
    public List<PendingOrder> PendingOrders { get; set; } = new();
    public List<Reward> Rewards { get; set; } = new();
    public List<Competition> Competitions { get; set; } = new();
    public List<Booking> Bookings { get; set; } = new();
    public List<Promotion> Promotions { get; set; } = new();
    public GiftSelection GiftSelection { get; set; } = new();
}
