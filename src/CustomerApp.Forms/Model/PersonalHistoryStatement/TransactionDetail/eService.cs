/*
 * Describes a service entry: title, policy number, process date, RequestSystem, status and a list
 * of document names.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.PersonalHistoryStatement.TransactionDetail
{
    public class eService
    {
        [JsonProperty("TransactionTitle")]
        public string TransactionTitle { get; set; }
        [JsonProperty("PolicyNo")]
        public string PolicyNo { get; set; }
        [JsonProperty("ProcessDate")]
        public string ProcessDate { get; set; }
        [JsonProperty("RequestSystem")]
        public string RequestSystem { get; set; }
        [JsonProperty("Status")]
        public string Status { get; set; }
        /// <summary>
        /// Null when absent; each element wraps only a DocumentName.
        /// </summary>
        [JsonProperty("Document")]
        public eServiceDocument[] Document { get; set; }
    }

    public class eServiceDocument
    {
        [JsonProperty("DocumentName")]
        public string DocumentName { get; set; }
    }
}
