/*
 * Describes one of the user's vehicles, with its order link and a combined make-and-model label.
 */
using CustomerApp.Enums;

namespace CustomerApp.Models.User;

public class VehicleInfo
{
	public required Guid Id { get; set; }
	public required string DisplayRegistration { get; set; }
	public required string Make { get; set; }
    public required string Model { get; set; }
	public OrderType OrderType { get; set; }
	public int SmoOrderId { get; set; }
	public bool HasBeenDisplayed { get; set; }

	/// <summary>
	/// Example: Make "Ford" and Model "Focus" give "Ford Focus".
	/// </summary>
	public string MakeAndModel => $"{Make}{Space}{Model}";
    /// <summary>
    /// True only when both parts contain visible text.
    /// </summary>
    public bool MakeAndModelKnown => !string.IsNullOrWhiteSpace(Make) && !string.IsNullOrWhiteSpace(Model);

    private char Space => !string.IsNullOrEmpty(Make) ? ' ' : '\0';
}
