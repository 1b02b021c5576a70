/*
 * Asks for a valuation of a required registration at a given mileage.
 */
namespace CustomerApp.Models;

public record ValuationRequest
{
    public required string Registration { get; set; }
    public int Mileage { get; set; }
}
