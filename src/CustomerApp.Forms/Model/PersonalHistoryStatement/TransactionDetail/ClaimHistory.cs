/*
 * Describes one claim: its title, dates as text, number, status, hospital, and a list of claim
 * access entries. Each access entry has its own status and result. It pairs three show flags with
 * the data they go with: denied detail text, a list of policies with pay amounts, and a list of
 * requested documents.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.PersonalHistoryStatement.TransactionDetail
{
    public class ClaimHistory
    {
        [JsonProperty("TransactionTitle")]
        public string TransactionTitle { get; set; }
        [JsonProperty("ClaimDate")]
        public string ClaimDate { get; set; }
        [JsonProperty("ClaimNo")]
        public string ClaimNo { get; set; }
        [JsonProperty("ClaimStatus")]
        public string ClaimStatus { get; set; }
        [JsonProperty("AdmitDate")]
        public string AdmitDate { get; set; }
        [JsonProperty("Hospital")]
        public string Hospital { get; set; }
        [JsonProperty("ClaimAccess")]
        public ClaimHistory_Access[] ClaimAccess { get; set; }
    }

    public class ClaimHistory_Access
    {
        [JsonProperty("ClaimAccessNo")]
        public string ClaimAccessNo { get; set; }
        [JsonProperty("ClaimAccessStatus")]
        public string ClaimAccessStatus { get; set; }
        [JsonProperty("ClaimAccessResult")]
        public string ClaimAccessResult { get; set; }
        /// <summary>
        /// The IsShow flags are separate from their data, so a flag can be true while its array or
        /// text is null; check both.
        /// </summary>
        [JsonProperty("IsShowDeniedDetail")]
        public bool IsShowDeniedDetail { get; set; }
        [JsonProperty("DeniedDetail")]
        public string DeniedDetail { get; set; }
        [JsonProperty("IsShowClaimPolicy")]
        public bool IsShowClaimPolicy { get; set; }
        [JsonProperty("ClaimPolicy")]
        public ClaimHistory_Policy[] ClaimPolicy { get; set; }
        [JsonProperty("IsShowDocumentRequest")]
        public bool IsShowDocumentRequest { get; set; }
        [JsonProperty("DocumentRequest")]
        public ClaimHistory_DocumentRequest[] DocumentRequest { get; set; }
    }

    public class ClaimHistory_Policy
    {
        [JsonProperty("PolicyNo")]
        public string PolicyNo { get; set; }
        /// <summary>
        /// PayAmount is text, not a number, so any sum needs parsing first.
        /// </summary>
        [JsonProperty("PayAmount")]
        public string PayAmount { get; set; }
    }

    public class ClaimHistory_DocumentRequest
    {
        [JsonProperty("DocumentName")]
        public string DocumentName { get; set; }
    }
}
