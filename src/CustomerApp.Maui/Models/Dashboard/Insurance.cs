/*
 * Holds optional vehicle tax due and insurance renewal dates.
 */
namespace CustomerApp.Models.Dashboard;

public class Insurance
{
    public DateTime? TaxDue { get; set; }
    public DateTime? InsuranceRenewal { get; set; }
}
