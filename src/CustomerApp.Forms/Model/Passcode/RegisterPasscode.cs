/*
 * Body for registering a passcode, sending the customer token, the passcode and device information
 * together.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.Passcode
{
    public class RegisterPasscode
    {
        [JsonProperty("CustomerToken")]
        public string CustomerToken { get; set; }
        [JsonProperty("Passcode")]
        public string Passcode { get; set; }
        [JsonProperty("DeviceInfo")]
        public DeviceInformation DeviceInfo { get; set; }
    }
}
