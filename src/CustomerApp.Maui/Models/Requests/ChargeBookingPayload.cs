/*
 * Holds the identifiers, start time, duration, registration and optional connector type needed to
 * request a charging booking.
 */
using CustomerApp.Enums.Charge;
using System;

namespace CustomerApp.Models.Requests
{
    public record ChargeBookingPayload
    {
        public Guid Id { get; set; } = default;
        public Guid AccountId { get; set; } = default;
        public Guid VehicleId { get; set; } = default;
        public Guid LocationId { get; set; } = default;
        public Guid TariffId { get; set; } = default;
        public DateTime StartDate { get; set; }
        public int Duration { get; set; }
        /// <summary>
        /// The null-forgiving default silences the nullable warning, but Registration stays null
        /// until it is assigned.
        /// </summary>
        public string Registration { get; set; } = default!;
        public ConnectorType? ConnectorType { get; set; }
    }
}
