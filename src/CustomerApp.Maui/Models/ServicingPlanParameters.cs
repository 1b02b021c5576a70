/*
 * Gathers a vehicle's details with its service plan state and dates; VehicleInfo must be set,
 * while the nullable dates may stay unset.
 */
using CustomerApp.Models.User;

namespace CustomerApp.Models;

public class ServicingPlanParameters
{
    public required VehicleInfo VehicleInfo { get; set; }

    public DateTime? ServicePlanPurchaseDate { get; set; }

    public DateTime? ServicingDueDate { get; set; }

    public bool HasActiveServicePlan { get; set; }

    public bool ServiceBookingEnabled { get; set; }
}
