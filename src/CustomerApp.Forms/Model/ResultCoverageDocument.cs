/*
 * Response pairing a document token with a file name.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model
{
    public class ResultCoverageDocument
    {
        [JsonProperty("DocumentToken")]
        public string DocumentToken { get; set; }
        [JsonProperty("FileName")]
        public string FileName { get; set; }
    }
}
