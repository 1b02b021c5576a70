/*
 * Holds one service booking as it arrives in the dashboard JSON, along with a computed flag that
 * decides whether it is shown.
 */
using CustomerApp.Enums;
using System.Text.Json.Serialization;

namespace CustomerApp.Models.Dashboard;

public class Booking
{
    /// <summary>
    /// The JSON key "Id" fills BookingId, so renaming this property does not change the wire
    /// format.
    /// </summary>
    [JsonPropertyName("Id")]
    public Guid? BookingId { get; set; }
    public string? RegistrationNumber { get; set; }
    public ServiceType ServiceType { get; set; }
    public string? DmsBranchId { get; set; }
    public DateTime? AppointmentDateTime { get; set; }
    public BookingStatus? Status { get; set; }
    public string? BranchName { get; set; }
    public string? BranchPostcode { get; set; }
    public string? BranchAddress { get; set; }
    public string? BranchPhoneNumber { get; set; }
    public DateTime? DisplayBookingUntil { get; set; }
    public bool? ShowPrompt { get; set; }

    /// <summary>
    /// Not serialized. It is true only when an appointment time exists and the display cutoff is
    /// now or later in UTC. A null cutoff makes the lifted comparison false, so the booking is
    /// hidden.
    /// </summary>
    [JsonIgnore]
    public bool ShowBooking
        => DisplayBookingUntil >= DateTime.UtcNow && AppointmentDateTime.HasValue;
}
