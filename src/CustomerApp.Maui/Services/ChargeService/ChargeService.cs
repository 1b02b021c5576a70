/*
 * Wraps the charging API. It covers previously used and all charge locations, bookings (list,
 * fetch, create, update, delete), availability, history, tariff and stopping a session. Three
 * results are cached in the data cache under their own keys: previous locations for a day,
 * bookings for thirty days, and all locations for a year. The full location list is refreshed only
 * after a configured number of days, tracked by a timestamp in preferences, and each location is
 * stamped with contact details from remote config. Write operations call the API directly and
 * report success as a bool or returned id; they do not touch the cached booking list.
 */
using CustomerApp.Cache;
using CustomerApp.Constants;
using CustomerApp.Enums.Charge;
using CustomerApp.Models;
using CustomerApp.Models.Charge;
using CustomerApp.Models.Requests;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.Api;
using CustomerApp.Services.AuthenticationService;
using CustomerApp.Services.ConfigService;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System.Net;

namespace CustomerApp.Services.ChargeService;

public class ChargeService : BaseApiService, IChargeService
{
    private readonly IConfigService _configService;
    private readonly IConnectivity _connectivityService;
    private readonly IDataCache _dataCache;
    private readonly IPreferences _preferences;

    public ChargeService(
        IAuthenticationService authenticationService,
        IAnalyticsService analyticsService,
        IConfigService configService,
        IConnectivity connectivityService,
        IDataCache dataCache, 
        IPreferences preferences) 
        : base(authenticationService, analyticsService)
    {
        _connectivityService = connectivityService;
        _configService = configService;
        _dataCache = dataCache;
        _preferences = preferences;
    }

    public async Task<ChargeLocation[]> GetPreviouslyUsedChargeLocations(int numberOfLocations = 3, bool forceRefresh = false)
    {
        // The cache key does not include numberOfLocations, so a cached array is returned whatever
        // count is asked for.
        var chargeLocations = _dataCache.GetCacheIfAvailable<ChargeLocation[]>("CHARGE_PREVIOUS_LOCATIONS_DATA", forceRefresh);

        if (chargeLocations is not null)
        {
            return chargeLocations;
        }

        var response = await RemoteRequestAsync(async () => await Api.GetChargeLocationHistory(numberOfLocations))
            .ConfigureAwait(false);

        if (response is { Success: true, Value: not null })
        {
            _dataCache.SetData("CHARGE_PREVIOUS_LOCATIONS_DATA", response.Value, CacheConstants.OneDayExpiry);
            return response.Value;
        }

        // A failed request returns an empty array that is not cached, so the next call hits the
        // API again.
        return Array.Empty<ChargeLocation>();
    }

    public async Task RefreshChargeLocationsData(CancellationToken? cancellationToken = default)
    {
        double frequencyDays = await _configService.GetNumberAsync("charge_locations_update_frequency");

        var lastUpdatedDate = _preferences.Get("ChargeLocationsLastUpdateDate", default(DateTime));

        // The same whole-day rule as the branch refresh applies. A missing timestamp defaults to
        // year 1, which forces a fetch.
        if ((DateTime.UtcNow - lastUpdatedDate).Days <= frequencyDays)
        {
            return;
        }

        // Unlike the branch refresh, any internet connection is enough here; Wi-Fi is not
        // required, and there is no bundled fallback.
        if (_connectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            return;
        }
        
        var response = await RemoteRequestAsync(
            Api.GetChargeLocations, 
            true, 
            cancellationToken ?? CancellationToken.None)
            .ConfigureAwait(false);

        // Both contact values are read even when the request failed; they are only used on
        // success.
        var contactPhone = await _configService.GetStringAsync("charge_contact_phone");
        var contactEmail = await _configService.GetStringAsync("charge_contact_email");

        if (response is { Success: true, Value: not null })
        {
            var locations = response.Value.ToList();

            // Every location receives the same phone and email, which overwrites whatever the API
            // returned for those fields.
            locations.ForEach(location =>
            {
                location.ContactNumber = contactPhone;
                location.ContactEmail = contactEmail;
            });

            _preferences.Set("ChargeLocationsLastUpdateDate", DateTime.UtcNow);
            _dataCache.SetData("CHARGE_LOCATIONS_DATA", locations, CacheConstants.OneYearExpiry);
        }
    }

    public ChargeLocation[] GetCachedChargeLocations()
    {
        return _dataCache.GetCacheIfAvailable<ChargeLocation[]>("CHARGE_LOCATIONS_DATA", false) ?? Array.Empty<ChargeLocation>();
    }
    
    public async Task<ChargeBooking[]> GetChargeBookings(bool forceRefresh = true)
    {
        // The default forceRefresh of true is passed straight to the cache, so plain calls request
        // fresh data. GetBookingById passes false to reuse the cached list.
        const string key = "CHARGE_BOOKING_DATA";
        var chargeLocations = _dataCache.GetCacheIfAvailable<ChargeBooking[]>(key, forceRefresh);

        if(chargeLocations is not null)
        {
            return chargeLocations;
        }
        
        var response = await RemoteRequestAsync(Api.GetBookings).ConfigureAwait(false);

        if (response is { Success: true, Value: not null })
        {
            // Bookings are cached in ascending start-time order, so callers can take the first
            // entry as the earliest appointment.
            var sorted = response.Value
                .OrderBy(d => d.AppointmentStartDateTime)
                .ToArray();
            
            _dataCache.SetData(key, sorted, CacheConstants.ThirtyDayExpiry);
            return sorted;
        }

        return Array.Empty<ChargeBooking>();
    }

    public async Task<ChargeBooking?> GetChargeBooking(Guid id, string sessionId = "")
    {
        var response = await RemoteRequestAsync(async () => await Api.GetBookingById(id, sessionId))
                .ConfigureAwait(false);

        // Any failed response yields null, regardless of what Value holds.
        return response.Success ? response.Value : null;
    }
    
    public async Task<bool> UpdateChargeBooking(Guid bookingId, Guid vehicleId, Guid locationId, DateTime start, int duration, string vehicleReg, ConnectorType? connectorType)
    {
        // TariffId is always sent as Guid.Empty, both here and on create.
        var payload = new ChargeBookingPayload
        {
            VehicleId = vehicleId,
            LocationId = locationId,
            StartDate = start,
            Duration = duration,
            TariffId = Guid.Empty,
            Registration = vehicleReg,
            ConnectorType = connectorType
        };

        var response = await RemoteRequestAsync(async () => await Api.UpdateBooking(bookingId, payload))
            .ConfigureAwait(false);

        return response.Success;
    }
    
    public async Task<Guid?> CreateChargeBooking(Guid vehicleId, Guid locationId, DateTime start, int duration, string vehicleReg, ConnectorType? connectorType)
    {
        var payload = new ChargeBookingPayload
        {
            VehicleId = vehicleId,
            LocationId = locationId,
            StartDate = start,
            Duration = duration,
            TariffId = Guid.Empty,
            Registration = vehicleReg,
            ConnectorType = connectorType,
        };

        var response = await RemoteRequestAsync(async () => await Api.CreateBooking(payload))
            .ConfigureAwait(false);

        if (response.Success)
        {
            // On success this is the id returned by the API, which may itself be null.
            return response.Value;
        }

        return null;
    }
    
    public async Task<bool> DeleteChargeBooking(Guid bookingId)
    {
        var response = await RemoteRequestAsync(async () => await Api.DeleteBooking(bookingId))
            .ConfigureAwait(false);

        return response.Success;
    }

    public async Task<ChargeAvailability> GetChargerAvailability(Guid locationId, ConnectorType connectorType,
        DateOnly selectedDate)
    {
        var response = await RemoteRequestAsync(
                async () => await Api.GetChargerAvailability(locationId, connectorType, selectedDate))
            .ConfigureAwait(false);

        // Value is used without checking Success. A missing value becomes an empty
        // ChargeAvailability rather than null, so callers cannot tell failure from no
        // availability.
        return response.Value ?? new ChargeAvailability();
    }

    public async Task<ChargeHistoryBooking[]?> GetChargeHistories()
    {
        var response = await RemoteRequestAsync(async () => await Api.GetBookingsHistory(1, int.MaxValue)).ConfigureAwait(false);
        // Unlike most list methods here, this returns null rather than an empty array on failure
        // or a missing value.
        return response is { Success:true, Value: not null } ? response.Value : null;
    }

    public async Task<ChargeBooking?> GetBookingById(Guid id, bool forceRefresh = false)
    {
        // Matches on BookingId within the booking list and returns null when no booking has that
        // id.
        var chargeBookings = await GetChargeBookings(forceRefresh);
        return chargeBookings.FirstOrDefault(d => d.BookingId == id);
    }
    
    public async Task<ChargeTariff?> GetChargeTariff()
    {
        var response = await RemoteRequestAsync(Api.GetChargeTariff).ConfigureAwait(false);
        return response.Success ? response.Value : null;
    }
    
    public async Task<bool> StopChargeSession(Guid bookingId)
    {
        var response = await RemoteRequestAsync(async () => await Api.StopChargeSession(bookingId)).ConfigureAwait(false);
        return response.Success;
    }
}
