/*
 * Result of a passcode check: a customer token, an error text, and a ForceLogout flag that reads
 * false when absent.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.Passcode
{
    public class ResultVerifyPasscode
    {
        [JsonProperty("CustomerToken")]
        public string CustomerToken { get; set; }
        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }
        [JsonProperty("ForceLogout")]
        public bool ForceLogout { get; set; }
    }
}
