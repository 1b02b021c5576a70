/*
 * Holds a registration's MOT due date, months remaining, status and test history. Registration
 * must be set on construction.
 */
using CustomerApp.Enums;

namespace CustomerApp.Models.Dashboard;

public class MotData
{
    public required string Registration { get; set; }
    public DateTime MotTestDueDate { get; set; }
    public int MotMonthsRemaining { get; set; }
    public MotStatus MotStatus { get; set; }
    public List<MotTest> MotTests { get; set; } = new();
}
