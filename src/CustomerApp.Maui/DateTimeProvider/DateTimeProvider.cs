/*
 * Supplies the device's current local clock time behind the IDateTimeProvider interface.
 */
namespace CustomerApp.DateTimeProvider;

public class DateTimeProvider : IDateTimeProvider
{
	public DateTime GetNow()
	{
		return DateTime.Now;
	}
}
