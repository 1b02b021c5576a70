// Contract of BookingService, read off its implementation's public members.
using CustomerApp.Models.Dashboard;

namespace CustomerApp.Services.BookingService;

public interface IBookingService
{
    Task BookAService(Purchase vehicle);
    Task BookAService(Guid vehicleId);
}
