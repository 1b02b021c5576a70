/*
 * Pairs a TouchPointKey with a CustomerToken under matching JSON keys.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model
{
    public class TouchPointToken
    {
        [JsonProperty("TouchPointKey")]
        public string TouchPointKey { get; set; }

        [JsonProperty("CustomerToken")]
        public string CustomerToken { get; set; }
    }
}
