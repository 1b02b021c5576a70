/*
 * Reports a vehicle's mileage; Source is fixed, so every instance sends "mobile".
 */
namespace CustomerApp.Models;

public record MileagePayload
{
	public double Mileage { get; init; }
	public Guid VehicleId { get; init; }
	public string Source => "mobile";
}
