/*
 * Describes a dividend payment with title, policy number, payment date, YearLot and payment
 * option, all as strings.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.PersonalHistoryStatement.TransactionDetail
{
    public class PolicyPayDividend
    {
        [JsonProperty("TransactionTitle")]
        public string TransactionTitle { get; set; }
        [JsonProperty("PolicyNo")]
        public string PolicyNo { get; set; }
        [JsonProperty("PaymentDate")]
        public string PaymentDate { get; set; }
        [JsonProperty("YearLot")]
        public string YearLot { get; set; }
        [JsonProperty("PaymentOption")]
        public string PaymentOption { get; set; }
    }
}
