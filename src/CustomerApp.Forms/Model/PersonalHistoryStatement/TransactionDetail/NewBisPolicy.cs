/*
 * Describes a policy entry with title, date, policy number, type and a PolicySend value, all held
 * as strings.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.PersonalHistoryStatement.TransactionDetail
{
    public class NewBisPolicy
    {
        [JsonProperty("TransactionTitle")]
        public string TransactionTitle { get; set; }
        /// <summary>
        /// The date arrives as text, so nothing parses it on read.
        /// </summary>
        [JsonProperty("TransactionDate")]
        public string TransactionDate { get; set; }
        [JsonProperty("PolicyNo")]
        public string PolicyNo { get; set; }
        [JsonProperty("PolicyType")]
        public string PolicyType { get; set; }
        [JsonProperty("PolicySend")]
        public string PolicySend { get; set; }
    }
}
