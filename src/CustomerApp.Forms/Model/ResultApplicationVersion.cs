/*
 * Version check result: whether a newer version exists, whether the update is forced, a URL and an
 * error text.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model
{
    public class ResultApplicationVersion
    {
        [JsonProperty("NewVersion")]
        public bool NewVersion { get; set; }
        [JsonProperty("ForceUpdate")]
        public bool ForceUpdate { get; set; }
        [JsonProperty("Url")]
        public string Url { get; set; }
        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }
    }
}
