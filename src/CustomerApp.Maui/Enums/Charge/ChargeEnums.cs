// The dealer app's charging enums that no first-commit file holds.
using System.ComponentModel;

namespace CustomerApp.Enums.Charge;

public enum ConnectorType
{
    [Description("CHAdeMO")] Chademo,
    [Description("CCS")] IEC_62196_T2_Combo
}

public enum ChargeBookingStatus { Pending, Ongoing, Completed, Cancelled, Expired }

public enum ChargeSession { LaterToday, CanBeStarted, Started, Finished, Missed }
