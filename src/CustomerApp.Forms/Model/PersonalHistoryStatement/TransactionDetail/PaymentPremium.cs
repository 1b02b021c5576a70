/*
 * Describes a premium payment: policy, payment date, amount, option, YearLot, mode, next due date
 * and maturity date.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.PersonalHistoryStatement.TransactionDetail
{
    public class PaymentPremium
    {
        [JsonProperty("TransactionTitle")]
        public string TransactionTitle { get; set; }
        [JsonProperty("PolicyNo")]
        public string PolicyNo { get; set; }
        [JsonProperty("PaymentDate")]
        public string PaymentDate { get; set; }
        /// <summary>
        /// The amount and every date are strings, so arithmetic or date comparison needs parsing
        /// first.
        /// </summary>
        [JsonProperty("PaymentAmount")]
        public string PaymentAmount { get; set; }
        [JsonProperty("PaymentOption")]
        public string PaymentOption { get; set; }
        [JsonProperty("YearLot")]
        public string YearLot { get; set; }
        [JsonProperty("Mode")]
        public string Mode { get; set; }
        [JsonProperty("NextDue")]
        public string NextDue { get; set; }
        [JsonProperty("MaturityDate")]
        public string MaturityDate { get; set; }
    }
}
