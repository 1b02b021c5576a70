// Contract of GatewayService, read off its implementation's public members.
using CustomerApp.Enums;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Models.User;

namespace CustomerApp.Services.GatewayService;

public interface IGatewayService
{
    ValueTask<Result<DashboardData?>> GetDashboard(bool refresh = true);
    Task<MotData?> GetMot(string registration, bool forceRefresh = true, CancellationToken? cancellationToken = default);
    Task<Purchase?> GetVehiclePurchase(Guid vehicleId, bool refresh = false);
    Booking[] GetMotBookings(string? displayRegistration);
    Booking[] GetServiceBookings(string? displayRegistration);
    Task<Status> AddAService(Guid vehicleId, DateTime date, string? mileage, VehicleServiceHistorySource source);
    Task<Status> UpdateRegistration(Guid vehicleId, string registration);
    Task<Status> UpdateMileage(Guid vehicleId, double mileage);
    Task<Status> MarkFinanceComplete(FinanceCompletePayload financeCompletePayload);
    Task<Status> ArchiveVehicle(int orderId);
    Task<Status> UpdateTaxReminderDate(Guid vehicleId, DateTime? reminderDate);
    Task<Status> UpdateInsuranceReminderDate(Guid vehicleId, DateTime? reminderDate);
    Task<Result<ImageSearchResponse?>> SubmitImageRegistrationSearch(string encodedImage);
    Task<Status> SelectGift(double orderId, int giftId);
    Task<bool> DoesVehicleExist(Guid vehicleId, bool forceRefresh);
    VehicleDetails? GetVehicleDetails(Guid vehicleId);
    Purchase? GetCachedVehiclePurchase(Guid vehicleId);
    Purchase[] GetElectricVehicles();
    Branch[]? GetCachedBranchesData();
}
