/*
 * Holds an hour and shows it as a range, so 9 becomes "9:00 - 9:59".
 */
namespace CustomerApp.Models;

public class SelectableHour
{
	public int Hour { get; set; }
	public override string ToString() => $"{Hour}:00 - {Hour}:59";
}
