/*
 * Groups a vehicle id with a flag for whether service booking is enabled; both stay settable after
 * construction.
 */
namespace CustomerApp.Models;

public class ServicePageData
{
    public ServicePageData(Guid vehicleId, bool bookServiceEnabled)
    {
        VehicleId = vehicleId;
        BookServiceEnabled = bookServiceEnabled;
    }

    public Guid VehicleId { get; set; }

    public bool BookServiceEnabled { get; set; }
}
