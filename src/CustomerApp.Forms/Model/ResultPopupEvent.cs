/*
 * Popup event with a code and a banner URL, mapped from camel-case JSON keys.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model
{
    public class ResultPopupEvent
    {
        [JsonProperty("eventCode")]
        public string EventCode { get; set; }
        [JsonProperty("bannerUrl")]
        public string BannerUrl { get; set; }

    }
}
