/*
 * Describes one electronic document as it arrives in JSON: its date, title, number and tokens,
 * plus a nested summary of its policy. Policy data appears both as flat fields on the document and
 * inside PolicyDetail.
 */
using System;

using Newtonsoft.Json;

namespace CustomerApp.Model.ElectronicDocument
{
    public class ElectronicDocument
    {
        /// <summary>
        /// Nullable, so a missing or null date stays null; DocumentDateText holds a separate text
        /// form.
        /// </summary>
        [JsonProperty("DocumentDate")]
        public DateTime? DocumentDate { get; set; }
        [JsonProperty("DocumentDateText")]
        public string DocumentDateText { get; set; }
        [JsonProperty("DocumentTitle")]
        public string DocumentTitle { get; set; }
        [JsonProperty("DocumentNo")]
        public string DocumentNo { get; set; }
        [JsonProperty("DocumentToken")]
        public string DocumentToken { get; set; }
        [JsonProperty("Policy")]
        public string Policy { get; set; }
        [JsonProperty("PolicyToken")]
        public string PolicyToken { get; set; }
        [JsonProperty("FileToken")]
        public string FileToken { get; set; }
        /// <summary>
        /// Null when the JSON omits the object; all of its fields, dates included, are plain
        /// strings.
        /// </summary>
        [JsonProperty("PolicyDetail")]
        public ElectronicDocument_PolicyDetail PolicyDetail { get; set; }
    }

    public class ElectronicDocument_PolicyDetail
    {
        [JsonProperty("PolicyNo")]
        public string PolicyNo { get; set; }
        [JsonProperty("PlanTitle")]
        public string PlanTitle { get; set; }
        [JsonProperty("Summary")]
        public string Summary { get; set; }
        [JsonProperty("YearLot")]
        public string YearLot { get; set; }
        [JsonProperty("IssueDate")]
        public string IssueDate { get; set; }
        [JsonProperty("Status")]
        public string Status { get; set; }
    }
}
