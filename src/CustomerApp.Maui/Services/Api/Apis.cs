// The dealer gateway's Refit interfaces, rebuilt from Refit.Implementation.g.cs; the routes are this project's own.
using CustomerApp.Enums.Charge;
using CustomerApp.Models;
using CustomerApp.Models.Charge;
using CustomerApp.Models.Dashboard;
using CustomerApp.Models.Requests;
using CustomerApp.Models.User;
using Refit;

namespace CustomerApp.Services.Api;

public interface IApi : IGatewayApi, INotificationApi, IUserApi, ISupportApi, IValuationApi, ISalesAgreementApi, IVehicleImageApi, IChargeApi
{
}

[Headers("Authorization: Bearer")]
public interface IGatewayApi
{
    [Get("/dashboard")] Task<ApiResponse<DashboardData>> GetDashboard();
    [Get("/vehicles/{registration}/mot")] Task<ApiResponse<MotData>> GetMot(string registration);
    [Get("/branches")] Task<ApiResponse<Branch[]>> GetBranches();
    [Post("/vehicles/mileage")] Task<ApiResponse<HttpResponseMessage>> UpdateMileage([Body] MileagePayload mileagePayload);
    [Post("/finance/complete")] Task<ApiResponse<HttpResponseMessage>> MarkFinanceComplete([Body] FinanceCompletePayload financeCompletePayload);
    [Post("/vehicles/services")] Task<ApiResponse<HttpResponseMessage>> AddAService([Body] AddAServicePayload addAServicePayload);
    [Put("/vehicles/registration")] Task<ApiResponse<HttpResponseMessage>> UpdateRegistration([Body] UpdateRegistrationPayload updateRegistrationPayload);
    [Post("/vehicles/archive")] Task<ApiResponse<HttpResponseMessage>> ArchiveVehicle([Body] ArchiveVehiclePayload payload);
    [Put("/vehicles/reminders/tax")] Task<ApiResponse<HttpResponseMessage>> UpdateTaxReminderDate([Body] UpdateTaxReminderDatePayload updateTaxReminderDate);
    [Put("/vehicles/reminders/insurance")] Task<ApiResponse<HttpResponseMessage>> UpdateInsuranceReminderDate([Body] UpdateInsuranceReminderDatePayload updateInsuranceReminderDate);
    [Post("/gifts/selection")] Task<ApiResponse<HttpResponseMessage>> SelectGift([Body] GiftSelectionPayload payload);
}

[Headers("Authorization: Bearer")]
public interface INotificationApi
{
    [Put("/notifications/installations")] Task<ApiResponse<string>> UpsertHubDevice([Body] UpsertInstallationRequest requestModel);
    [Delete("/notifications/installations/{installationId}")] Task<ApiResponse<HttpResponseMessage>> DeleteHubDevice(string installationId);
    [Post("/notifications/sync")] Task<ApiResponse<List<Notification>>> NotificationSync([Body] NotificationLastSyncRequest requestModel);
    [Delete("/notifications")] Task<ApiResponse<HttpResponseMessage>> NotificationsDelete();
    [Delete("/notifications/{notificationId}")] Task<ApiResponse<HttpResponseMessage>> NotificationDelete(int notificationId);
    [Get("/notifications/settings")] Task<ApiResponse<NotificationSettingsResponse>> GetNotifications();
    [Put("/notifications/{notificationId}/read")] Task<ApiResponse<int>> SetNotificationRead(int notificationId);
    [Get("/notifications/unread-count")] Task<ApiResponse<int>> GetUnreadNotificationCount();
    [Put("/notifications/settings/mileage")] Task<ApiResponse<HttpResponseMessage>> UpdateMileageNotification([Body] Dictionary<string, string> requestModel);
    [Put("/notifications/settings/mot")] Task<ApiResponse<HttpResponseMessage>> UpdateMotNotification([Body] Dictionary<string, string> requestModel);
    [Put("/notifications/settings/servicing")] Task<ApiResponse<HttpResponseMessage>> UpdateServicingNotification([Body] Dictionary<string, string> requestModel);
    [Put("/notifications/settings/insurance")] Task<ApiResponse<HttpResponseMessage>> UpdateInsuranceNotification([Body] Dictionary<string, string> requestModel);
    [Put("/notifications/settings/road-tax")] Task<ApiResponse<HttpResponseMessage>> UpdateRoadTaxNotification([Body] Dictionary<string, string> requestModel);
    [Put("/notifications/settings/marketing")] Task<ApiResponse<HttpResponseMessage>> UpdateMarketingNotification([Body] Dictionary<string, string> requestModel);
}

[Headers("Authorization: Bearer")]
public interface IUserApi
{
    [Post("/user/change-password")] Task<ApiResponse<HttpResponseMessage>> ChangePassword();
    [Post("/user/forgot-password")] Task<ApiResponse<HttpResponseMessage>> ForgotPassword([Body] ForgotPassword content);
}

[Headers("Authorization: Bearer")]
public interface ISupportApi
{
    [Post("/support")] Task<ApiResponse<HttpResponseMessage>> SubmitSupportForm([Body] SupportFormRequest requestModel);
}

[Headers("Authorization: Bearer")]
public interface IValuationApi
{
    [Post("/valuations")] Task<ApiResponse<ValuationResponse>> GetQuickValuation([Body] ValuationRequest request);
}

[Headers("Authorization: Bearer")]
public interface ISalesAgreementApi
{
    [Get("/sales-agreements/{orderId}")] Task<ApiResponse<HttpResponseMessage>> FetchSalesAgreement(string orderId);
}

[Headers("Authorization: Bearer")]
public interface IVehicleImageApi
{
    [Post("/vehicles/image-search")] Task<ApiResponse<ImageSearchResponse>> ImageRegistrationSearch([Body] ImageRegPayload requestModel);
}

[Headers("Authorization: Bearer")]
public interface IChargeApi
{
    [Get("/charge/locations/{locationId}/availability")] Task<ApiResponse<ChargeAvailability>> GetChargerAvailability(Guid locationId, ConnectorType connectorType, [Query(Format = "yyyy-MM-dd")] DateOnly date);
    [Get("/charge/tariff")] Task<ApiResponse<ChargeTariff>> GetChargeTariff();
    [Get("/charge/locations")] Task<ApiResponse<ChargeLocation[]>> GetChargeLocations();
    [Get("/charge/locations/{id}")] Task<ApiResponse<ChargeLocation>> GetChargeLocation(int id);
    [Get("/charge/location-history")] Task<ApiResponse<ChargeLocation[]>> GetChargeLocationHistory(int numberOfLocations);
    [Get("/charge/bookings")] Task<ApiResponse<ChargeBooking[]>> GetBookings();
    [Get("/charge/bookings/{id}")] Task<ApiResponse<ChargeBooking>> GetBookingById(Guid id, string sessionId);
    [Post("/charge/bookings")] Task<ApiResponse<Guid>> CreateBooking([Body] ChargeBookingPayload booking);
    [Put("/charge/bookings/{id}")] Task<ApiResponse<HttpResponseMessage>> UpdateBooking(Guid id, [Body] ChargeBookingPayload booking);
    [Delete("/charge/bookings/{id}")] Task<ApiResponse<HttpResponseMessage>> DeleteBooking(Guid id);
    [Get("/charge/booking-history")] Task<ApiResponse<ChargeHistoryBooking[]>> GetBookingsHistory(int pageNumber, int numberPerPage);
    [Post("/charge/bookings/{id}/stop")] Task<ApiResponse<HttpResponseMessage>> StopChargeSession(Guid id);
}
