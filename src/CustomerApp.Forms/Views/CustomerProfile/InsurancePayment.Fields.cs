// Missing member of InsurancePayment: the running total of the amounts ticked for payment.
namespace CustomerApp.Views.CustomerProfile
{
    public partial class InsurancePayment
    {
        double SumA;
    }
}
