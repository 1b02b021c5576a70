/*
 * Immutable record of one logged service; the mileage is carried as text.
 */
namespace CustomerApp.Models.Requests;

public record AddAServicePayload(Guid VehicleId, DateTime DateServiced, string MileageAtService, string Source);
