/*
 * Filter choices for the history statement, shaped like the electronic document filter but grouped
 * by transaction type instead of by document.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.PersonalHistoryStatement
{
    public class FilterPersonalHistoryStatement
    {
        [JsonProperty("GroupTransactionTypes")]
        public FilterPersonalHistoryStatement_GroupTransactionType[] GroupTransactionTypes { get; set; }
        /// <summary>
        /// Null when the key is absent, so check before looping.
        /// </summary>
        [JsonProperty("GroupPolicys")]
        public FilterPersonalHistoryStatement_GroupPolicy[] GroupPolicys { get; set; }
    }

    /// <summary>
    /// Each entry pairs a token with a display title; IsChecked stays false when the JSON leaves it
    /// out.
    /// </summary>
    public class FilterPersonalHistoryStatement_GroupTransactionType
    {
        [JsonProperty("TransactionTypeToken")]
        public string TransactionTypeToken { get; set; }
        [JsonProperty("TransactionTypeTitle")]
        public string TransactionTypeTitle { get; set; }
        [JsonProperty("IsChecked")]
        public bool IsChecked { get; set; }
    }

    public class FilterPersonalHistoryStatement_GroupPolicy
    {
        [JsonProperty("PolicyToken")]
        public string PolicyToken { get; set; }
        [JsonProperty("PolicyTitle")]
        public string PolicyTitle { get; set; }
        [JsonProperty("IsChecked")]
        public bool IsChecked { get; set; }
    }
}
