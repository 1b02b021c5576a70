/*
 * Both members are required, so every initializer must set the order id and source.
 */
namespace CustomerApp.Models.Requests;

public class ArchiveVehiclePayload
{
	public required int SmoOrderId { get; set; }

	public required string Source { get; set; }
}
