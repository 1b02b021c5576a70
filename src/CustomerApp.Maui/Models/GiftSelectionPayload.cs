/*
 * Pairs a chosen gift item id with the order it belongs to.
 */
namespace CustomerApp.Models;

public record GiftSelectionPayload
{
	public int GiftSelectionItemId { get; init; }
	public double SmoOrderId { get; init; }
}
