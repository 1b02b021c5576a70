/*
 * Describes one row of the history statement, and separately a detail wrapper that pairs a
 * TransactionType string with an untyped detail value.
 */
using System;

using Newtonsoft.Json;

namespace CustomerApp.Model.PersonalHistoryStatement
{
    public class PersonalHistoryStatement
    {
        /// <summary>
        /// Nullable date kept beside a text form; a missing date stays null.
        /// </summary>
        [JsonProperty("TransactionDate")]
        public DateTime? TransactionDate { get; set; }
        [JsonProperty("TransactionDateText")]
        public string TransactionDateText { get; set; }
        [JsonProperty("TransactionTitle")]
        public string TransactionTitle { get; set; }
        [JsonProperty("TransactionNoTitle")]
        public string TransactionNoTitle { get; set; }
        [JsonProperty("TransactionNo")]
        public string TransactionNo { get; set; }
        [JsonProperty("PolicyNo")]
        public string PolicyNo { get; set; }
        [JsonProperty("TransactionToken")]
        public string TransactionToken { get; set; }
        [JsonProperty("PolicyToken")]
        public string PolicyToken { get; set; }
        [JsonProperty("TransactionTypeToken")]
        public string TransactionTypeToken { get; set; }
    }

    public class PersonalHistoryStatementDetail
    {
        [JsonProperty("TransactionType")]
        public string TransactionType { get; set; }
        /// <summary>
        /// Declared as object, so Newtonsoft fills it with a JObject when the JSON holds an object,
        /// and callers must convert it before typed use.
        /// </summary>
        [JsonProperty("TransactionDetail")]
        public object TransactionDetail { get; set; }
    }
}
