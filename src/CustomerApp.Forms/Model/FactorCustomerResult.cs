/*
 * Holds a customer's current age and sex together with a ProcessResult, as plain settable
 * properties.
 */
namespace CustomerApp.Model
{
    public class FactorCustomerResult
    {
        public int currentAge { get; set; }
        public string sex { get; set; }
        public ProcessResult ProcessResult { get; set; }

        public FactorCustomerResult()
        {
        }
    }
}
