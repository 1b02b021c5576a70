/*
 * Request body naming a customer token, a policy token and a coverage group, all as strings.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model
{
    public class RiderDocumentRequest
    {
        [JsonProperty("CustomerToken")]
        public string CustomerToken { get; set; }

        [JsonProperty("PolicyToken")]
        public string PolicyToken { get; set; }

        [JsonProperty("CoverageGroup")]
        public string CoverageGroup { get; set; }
    }
}
