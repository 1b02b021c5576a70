/*
 * Holds a vehicle's finance agreement: payment figures, term, mileage allowance and completion
 * state. The nullable numbers stay null when absent, but Deposit, Term and CurrentFinanceMonth
 * read as zero, so zero cannot be told apart from missing for those.
 */
namespace CustomerApp.Models.Dashboard;

public class Finance
{
    public double Deposit { get; set; }
    public string? PaymentMethod { get; set; }
    public bool IsSubPrime { get; set; }
    public Price? Price { get; set; }
    public string? Type { get; set; }
    public Mileage? Mileage { get; set; }
    public bool FinanceComplete { get; set; }
    public DateTime? DateFinanceComplete { get; set; }
    public double? Apr { get; set; }
    public double? MonthlyPayment { get; set; }
    public int Term { get; set; }
    public double? TotalPayable { get; set; }
    public double? InterestRate { get; set; }
    public DateTime? NextPayment { get; set; }
    public double? CreditAmount { get; set; }
    public double? CompletionFee { get; set; }
    public int CurrentFinanceMonth { get; set; }
    public double? FutureValue { get; set; }
    public string? Provider { get; set; }
}
