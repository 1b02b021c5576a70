/*
 * Response holding one link string, read from the lowercase link key.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.TouchPointSurvey
{
    public class TouchPointResponse
    {
        [JsonProperty("link")]
        public string Link { get; set; }
    }
}
