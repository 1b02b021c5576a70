// The dealer app's models that its services and view models name and no first-commit file holds.
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using CustomerApp.Models.Dashboard;

namespace CustomerApp.Models;

public partial class Branch : ObservableObject
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public string? FormattedAddress { get; set; }
    public Location? Location { get; set; }
    public bool Sales { get; set; }
    public bool Servicing { get; set; }
    public bool Rental { get; set; }
    public bool Motability { get; set; }

    [ObservableProperty]
    [property: JsonIgnore]
    private bool _isSelected;
}

public class Notification
{
    public int Id { get; set; }
    public bool HasBeenRead { get; set; }
    public DateTime CreatedOn { get; set; }
    public Dictionary<string, string> CustomData { get; set; } = new();
}

public record NotificationLastSyncRequest(string LastSync);

public class NotificationSettingsResponse
{
    public bool UpdateMileage { get; set; }
    public int UpdateMileageDaysToRemind { get; set; }
    public bool ServicingDue { get; set; }
    public int ServicingDueDaysToRemind { get; set; }
    public bool MotDue { get; set; }
    public int MotDueDaysToRemind { get; set; }
    public bool InsuranceRenewal { get; set; }
    public int InsuranceRenewalDaysToRemind { get; set; }
    public bool TaxDue { get; set; }
    public int TaxDueDaysToRemind { get; set; }
    public bool Marketing { get; set; }
}

public record ForgotPassword(string email, string confirm);

public class ImageSearchResponse
{
    public bool Success { get; set; }
    public string? RedirectUrl { get; set; }
    public string? ErrorMessage { get; set; }
}

public class AuthResponse
{
    public AuthResponse()
    {
    }

    public AuthResponse(string token)
    {
        Token = token;
        Success = true;
    }

    public bool Success { get; set; }
    public LoginErrorType ErrorType { get; set; }
    public string? ErrorMessage { get; set; }
    public Exception? Error { get; set; }
    public string? Token { get; set; }
}

public class NotificationPayload
{
    public int Id { get; set; }
    public Dictionary<string, string> CustomData { get; set; } = new();
}

public class NotificationItem : ISelectable
{
    public string Title { get; set; } = string.Empty;
    public int Frequency { get; set; }
    public string DisplayValue => Title;
}

public class NotificationGroup : List<Notification>
{
    public int Id { get; set; }
    public string TimePeriod { get; set; } = string.Empty;
}

public partial class CheckboxMenuItem : StandardMenuItem
{
    private readonly Func<CheckboxMenuItem, Task> _toggled;

    [ObservableProperty]
    private bool _isChecked;

    public CheckboxMenuItem(int id, string title, bool isChecked, Func<CheckboxMenuItem, Task> toggled) : base(id, title, MenuOptionType.Checkbox)
    {
        _isChecked = isChecked;
        _toggled = toggled;
    }

    [RelayCommand]
    private Task Toggle() => _toggled(this);
}

public class Product
{
    public string Name { get; set; } = string.Empty;
    public ProductType ProductType { get; set; }
}

public class ProductGroup : List<Product>
{
    public ProductGroup(string name, IEnumerable<Product> products) : base(products)
    {
        Name = name;
    }

    public string Name { get; }
}

public partial class MyProductsTab : ObservableObject
{
    public MyProductsTab(int id, string title, int numUnread)
    {
        Id = id;
        Title = title;
        _numUnread = numUnread;
    }

    public int Id { get; }
    public string Title { get; }

    [ObservableProperty]
    private int _numUnread;

    [ObservableProperty]
    private bool _isSelected;
}

public class MotPageData
{
    public MotPageData(Guid vehicleId, bool bookServiceEnabled)
    {
        VehicleId = vehicleId;
        BookServiceEnabled = bookServiceEnabled;
    }

    public Guid VehicleId { get; set; }
    public bool BookServiceEnabled { get; set; }
}

public class AddAService
{
    public Guid VehicleId { get; set; }
    public DateTime? ServiceDate { get; set; }
    public AddServiceType ServiceType { get; set; }
}

public class CustomWebviewModel
{
    public string? Url { get; set; }
    public string? Title { get; set; }
    public Dictionary<string, object>? CustomData { get; set; }
}

public class CurrentVehicle
{
    private PendingOrder? _pendingOrder;
    private Purchase? _purchase;

    public OrderType OrderType { get; private set; }
    public PendingOrder? PendingOrder { get => _pendingOrder; set { _pendingOrder = value; OrderType = OrderType.Pending; } }
    public Purchase? Purchase { get => _purchase; set { _purchase = value; OrderType = OrderType.Purchase; } }
}

public class Message
{
    public Message(string title, string details, PopupType type, bool showIcon)
    {
        Title = title;
        Details = details;
        Type = type;
        ShowIcon = showIcon;
    }

    public string Title { get; }
    public string Details { get; }
    public PopupType Type { get; }
    public bool ShowIcon { get; }
}

public interface ISelectable
{
    string DisplayValue { get; }
}

public interface IMenuItem<T>
{
    T Id { get; }
    string Title { get; }
}

public interface IMenuItemGroup<T>
{
    T Id { get; }
    string Title { get; }
}

public class ConfirmationMessage(string heading, string? body, string buttonText, ButtonState state)
{
    public string Heading { get; } = heading;
    public string? Body { get; } = body;
    public string ButtonText { get; } = buttonText;
    public ButtonState state { get; } = state;
}
