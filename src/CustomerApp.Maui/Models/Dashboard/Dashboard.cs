// The dashboard models that the first commit's Models/Dashboard/Old files name but do not hold.
using System.Text.Json.Serialization;
using CustomerApp.Enums;
using CustomerApp.Models.Marketing;

namespace CustomerApp.Models.Dashboard
{

    public class Purchase
    {
        public Guid VehicleId { get; set; }
        public int OrderId { get; set; }
        public string? Registration { get; set; }
        public string? PrivateRegistration { get; set; }
        public string? DisplayRegistration { get; set; }
        public Details? Details { get; set; }
        public Finance? Finance { get; set; }
        public Insurance? Insurance { get; set; }
        public Servicing? Servicing { get; set; }
        public List<AddOn>? AddOns { get; set; }
        public string[]? AvailableAddons { get; set; }
        public double ReportedMileage { get; set; }
        public DateTime? ReportedMileageDate { get; set; }
        public double? InitialMileage { get; set; }
        public DateTime? PurchaseDate { get; set; }
        public string? BranchId { get; set; }
        public bool ShowAutopartsCard { get; set; }
        public bool ShowValuationsCard { get; set; }

        [JsonIgnore]
        public bool HasPrivateRegistration => !string.IsNullOrWhiteSpace(PrivateRegistration);

        [JsonIgnore]
        public string MakeAndModel => $"{Details?.Make} {Details?.Model}".Trim();
    }

    public class Servicing
    {
        public double? LastServiceMileage { get; set; }
        public DateTime? LastServiceDate { get; set; }
        public List<UserServiceEntry>? UserServiceEntries { get; set; }
        public DateTime? DueDate { get; set; }
        public int? DueMileage { get; set; }
        public ServiceStatus ServiceStatus { get; set; }
        public int? ServicePlanTotalAllowance { get; set; }
        public int ServiceInterval { get; set; }
        public int ServiceMilesInterval { get; set; }
        public int ServiceDueInMonths { get; set; }
        public double ServiceDueInMiles { get; set; }
    }

    public class UserServiceEntry
    {
        public DateTime? DateServiced { get; set; }
        public string? Source { get; set; }
    }

    public class CarService
    {
        public DateTime ServiceDate { get; set; }
        public bool IsSelneVoService { get; set; }
    }

    public class MotTest
    {
        public DateTime CompletedDate { get; set; }
        public string? TestResult { get; set; }
        public int OdometerValue { get; set; }
        public List<MotComment> RfrAndComments { get; set; } = new();
        [JsonIgnore] public List<MotComment> DangerousFails { get; } = new();
        [JsonIgnore] public List<MotComment> MajorFails { get; } = new();
        [JsonIgnore] public List<MotComment> MinorFails { get; } = new();
        [JsonIgnore] public List<MotComment> Advisories { get; } = new();
    }

    public class MotComment
    {
        public string? Type { get; set; }
        public bool Dangerous { get; set; }
    }

    public class PendingOrder
    {
        public int? SmoOrderId { get; set; }
        public OrderedVehicleDetails? OrderedVehicleDetails { get; set; }
    }

    public class Order
    {
        public int SmoOrderId { get; set; }
        public int? GiftSelectionItemId { get; set; }
        public DateTime? RedemptionDate { get; set; }
    }

    public class Promotion
    {
        public string? ImageUrl { get; set; }
        public string? Message { get; set; }
        public string? Url { get; set; }
    }

    public class Name
    {
        public string? First { get; set; }
    }

    public class Reward
    {
    }

    public class Price
    {
        public double? Cash { get; set; }
        public double? Deal { get; set; }
    }
}

namespace CustomerApp.Models.Marketing
{
    public class OrderedVehicleDetails
    {
        public string? Make { get; set; }
        public string? Model { get; set; }
    }
}
