namespace CustomerApp.Models.Dashboard;

public class Mileage
{
    /// <summary>
    /// Reported reads as zero when absent, while the other figures are null.
    /// </summary>
    public double Reported { get; set; }
    public double? Annual { get; set; }
    public double? Contract { get; set; }
    public double? ExcessPerMile { get; set; } // extra charge per extra mile done
}
