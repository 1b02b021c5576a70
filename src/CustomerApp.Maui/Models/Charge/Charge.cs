// The charging models that the dealer app's charge screens and ChargeService name.
using System.Text.Json.Serialization;
using CustomerApp.Enums.Charge;
using CustomerApp.Models;

namespace CustomerApp.Models.Charge;

public partial class ChargeLocation : ObservableObject
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public string? Address { get; set; }
    public string? Postcode { get; set; }
    public Location? Location { get; set; }
    public ChargeImage[] Images { get; set; } = Array.Empty<ChargeImage>();
    public Charger[] Chargers { get; set; } = Array.Empty<Charger>();
    public string? ContactNumber { get; set; }
    public string? ContactEmail { get; set; }

    [ObservableProperty]
    [property: JsonIgnore]
    private bool _isSelected;
}

public class ChargeImage
{
    public string? Url { get; set; }
}

public class Charger
{
    public Connector[]? Connectors { get; set; }
}

public class Connector
{
    public ConnectorType Standard { get; set; }
    public double MaxElectricPower { get; set; }
}

public class ChargerList
{
    public string? Connector { get; set; }
    public int Count { get; set; }
    public double MaxElectricPower { get; set; }
}

public class OpeningHour
{
}

public class ChargeBooking
{
    [JsonPropertyName("id")]
    public Guid BookingId { get; set; }
    public Guid VehicleId { get; set; }
    public Guid LocationId { get; set; }
    public string LocationName { get; set; } = string.Empty;
    public string? EvseName { get; set; }
    public string Registration { get; set; } = string.Empty;
    public ConnectorType? ConnectorType { get; set; }
    public ChargeBookingStatus Status { get; set; }
    public DateTime AppointmentStartDateTime { get; set; }
    public DateTime AppointmentEndDateTime { get; set; }
    public string PayAndChargeUrl { get; set; } = string.Empty;

    [JsonIgnore]
    public SelectableSlot Slot => new() { StartTime = AppointmentStartDateTime, Duration = (int)(AppointmentEndDateTime - AppointmentStartDateTime).TotalMinutes };
}

public class ChargeHistoryBooking
{
    public ChargeBooking? Booking { get; set; }
    public Cdr? Cdr { get; set; }
}

public class Cdr
{
    public string? Id { get; set; }
    public DateTime StartDateTime { get; set; }
    public DateTime EndDateTime { get; set; }
    public decimal TotalEnergy { get; set; }
    public decimal TotalTime { get; set; }
    public decimal PricePerkWh { get; set; }
    public decimal TotalCost { get; set; }
    public string? Currency { get; set; }
}

public class ChargeTariff
{
    public decimal PricePerkWh { get; set; }
}

public class ChargeAvailability
{
    public List<SelectableSlot> AvailableSlots { get; set; } = new();
}

public class SelectableSlot
{
    public DateTime StartTime { get; set; }
    public int Duration { get; set; }
}

public class BookChargeParameters
{
    public ChargeBooking? ChargeBooking { get; set; }
    public ChargeLocation? ChargeLocation { get; set; }
}

public class SelectChargeTimeParameters
{
    public SelectChargeTimeParameters(VehicleSelection vehicle)
    {
        Vehicle = vehicle;
    }

    public VehicleSelection Vehicle { get; }
    public ChargeLocation? ChargeLocation { get; set; }
    public ConnectorType? ConnectorType { get; set; }
    public SelectableSlot? SelectedSlot { get; set; }
}

public class SelectedChargeSlotResult
{
    public SelectableSlot? SelectedSlot { get; set; }
    public ConnectorType? SelectedConnectorType { get; set; }
}
