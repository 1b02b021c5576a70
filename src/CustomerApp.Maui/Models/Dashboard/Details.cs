/*
 * Holds a vehicle's optional make, model and variant text.
 */
namespace CustomerApp.Models.Dashboard;

public class Details
{
    public string? Make { get; set; }
    public string? Model { get; set; }
    public string? Variant { get; set; }
}
