/*
 * Identifies the vehicle and the private registration to set on it.
 */
using System;

namespace CustomerApp.Models.Requests
{
    public record UpdateRegistrationPayload(Guid VehicleId, string PrivateRegistration);
}
