// Missing own type: a customer's marketing consent (HS GetCustomerConsentInfo / AddCustomerConsentInfo).
namespace CustomerApp.Model
{
    public class ConsentModel
    {
        public string CONSENT_TYPE { get; set; }
        public string FLAG { get; set; }
    }
}
