// Contract of ChargeService, read off its implementation's public members.
using CustomerApp.Enums.Charge;
using CustomerApp.Models.Charge;

namespace CustomerApp.Services.ChargeService;

public interface IChargeService
{
    Task<ChargeLocation[]> GetPreviouslyUsedChargeLocations(int numberOfLocations = 3, bool forceRefresh = false);
    Task RefreshChargeLocationsData(CancellationToken? cancellationToken = default);
    ChargeLocation[] GetCachedChargeLocations();
    Task<ChargeBooking[]> GetChargeBookings(bool forceRefresh = true);
    Task<ChargeBooking?> GetChargeBooking(Guid id, string sessionId = "");
    Task<bool> UpdateChargeBooking(Guid bookingId, Guid vehicleId, Guid locationId, DateTime start, int duration, string vehicleReg, ConnectorType? connectorType);
    Task<Guid?> CreateChargeBooking(Guid vehicleId, Guid locationId, DateTime start, int duration, string vehicleReg, ConnectorType? connectorType);
    Task<bool> DeleteChargeBooking(Guid bookingId);
    Task<ChargeAvailability> GetChargerAvailability(Guid locationId, ConnectorType connectorType, DateOnly selectedDate);
    Task<ChargeHistoryBooking[]?> GetChargeHistories();
    Task<ChargeBooking?> GetBookingById(Guid id, bool forceRefresh = false);
    Task<ChargeTariff?> GetChargeTariff();
    Task<bool> StopChargeSession(Guid bookingId);
}
