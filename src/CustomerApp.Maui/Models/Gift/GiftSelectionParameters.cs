/*
 * Bundles an order id, the ordered vehicle details and the candidate gift options for the gift
 * selection step.
 */
using CustomerApp.Models.Marketing;
using System.Collections.Generic;

namespace CustomerApp.Models.Gift
{
    public class GiftSelectionParameters
    {
        public double? OrderId { get; set; }
        public OrderedVehicleDetails? VehicleDetails { get; set; }
        public List<GiftOption>? GiftOptions { get; set; }
    }
}
