/*
 * Holds the maintenance status sent to the app: two flags, a message in two languages, and an
 * error text.
 */
using Newtonsoft.Json;
namespace CustomerApp.Model
{
    public class ResultApplicationMaintenance
    {
        /// <summary>
        /// If a key is missing from the JSON, its flag stays false.
        /// </summary>
        [JsonProperty("systemMaintenance")]
        public bool systemMaintenance { get; set; }
        [JsonProperty("lockSystem")]
        public bool lockSystem { get; set; }
        [JsonProperty("message_th")]
        public string message_th { get; set; }
        [JsonProperty("message_en")]
        public string message_en { get; set; }
        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }
    }
}
