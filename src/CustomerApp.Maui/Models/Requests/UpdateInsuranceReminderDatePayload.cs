/*
 * Identifies the vehicle to update and gives its insurance renewal date, which may be null.
 */
using System;

namespace CustomerApp.Models.Requests
{
	public record UpdateInsuranceReminderDatePayload(Guid VehicleId, DateTime? RenewDate);
}
