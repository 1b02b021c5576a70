/*
 * Carries an order id and an optional completion date.
 */
namespace CustomerApp.Models.User;

public class FinanceCompletePayload
{
	public int SmoOrderId { get; set; }
	public DateTime? DateCompleted { get; set; }
}
