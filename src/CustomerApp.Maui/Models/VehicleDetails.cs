/*
 * Read-only registration and make-and-model pair for display; missing inputs become empty strings,
 * never null.
 */
namespace CustomerApp.Models;

public readonly struct VehicleDetails
{
    public string Registration { get; }
    public string MakeAndModel { get; } = string.Empty;

    public VehicleDetails(Dashboard.Purchase? car)
    {
        Registration = car?.DisplayRegistration ?? string.Empty;

        // Returning early keeps MakeAndModel at its empty-string initializer, so a purchase
        // without Details yields only the registration.
        if (car?.Details is null)
        {
            return;
        }

        MakeAndModel = car.MakeAndModel;
    }

	public VehicleDetails(string? carRegistration, string? makeAndModel)
	{
		Registration = carRegistration ?? string.Empty;
		MakeAndModel = makeAndModel ?? string.Empty;
	}
}
