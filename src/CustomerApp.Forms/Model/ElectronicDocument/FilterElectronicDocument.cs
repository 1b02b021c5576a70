/*
 * Holds the filter choices for electronic documents: a list of document groups and a list of
 * policies, each entry a token, a display title and a checked flag.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.ElectronicDocument
{
    public class FilterElectronicDocument
    {
        /// <summary>
        /// These are arrays, not lists, so they are null when the key is absent and have a fixed
        /// length.
        /// </summary>
        [JsonProperty("GroupDocuments")]
        public FilterElectronicDocument_GroupDocument[] GroupDocuments { get; set; }
        [JsonProperty("GroupPolicys")]
        public FilterElectronicDocument_GroupPolicy[] GroupPolicys { get; set; }
    }

    public class FilterElectronicDocument_GroupDocument
    {
        [JsonProperty("DocumentToken")]
        public string DocumentToken { get; set; }
        [JsonProperty("DocumentTitle")]
        public string DocumentTitle { get; set; }
        /// <summary>
        /// Defaults to false when the key is missing.
        /// </summary>
        [JsonProperty("IsChecked")]
        public bool IsChecked { get; set; }
    }

    public class FilterElectronicDocument_GroupPolicy
    {
        [JsonProperty("PolicyToken")]
        public string PolicyToken { get; set; }
        [JsonProperty("PolicyTitle")]
        public string PolicyTitle { get; set; }
        [JsonProperty("IsChecked")]
        public bool IsChecked { get; set; }
    }
}
