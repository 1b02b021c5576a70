/*
 * Identifies the vehicle to update and gives its tax due date, which may be null.
 */
using System;

namespace CustomerApp.Models.Requests
{
	public record UpdateTaxReminderDatePayload(Guid VehicleId, DateTime? DueDate);
}
