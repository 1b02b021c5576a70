/*
 * Describes a maturity payment: title, policy number, payment date and payment option, all
 * strings.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.PersonalHistoryStatement.TransactionDetail
{
    public class PolicyPayMaturity
    {
        [JsonProperty("TransactionTitle")]
        public string TransactionTitle { get; set; }
        [JsonProperty("PolicyNo")]
        public string PolicyNo { get; set; }
        [JsonProperty("PaymentDate")]
        public string PaymentDate { get; set; }
        [JsonProperty("PaymentOption")]
        public string PaymentOption { get; set; }
    }
}
