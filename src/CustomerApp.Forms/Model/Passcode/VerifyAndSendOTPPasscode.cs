/*
 * Has the same three fields as VerifyPasscode; the attributes use the full Newtonsoft.Json name
 * because this file has no using directive.
 */
namespace CustomerApp.Model.Passcode
{
    public class VerifyAndSendOTPPasscode
    {
        [Newtonsoft.Json.JsonProperty("CustomerToken")]
        public string CustomerToken { get; set; }
        [Newtonsoft.Json.JsonProperty("Passcode")]
        public string Passcode { get; set; }
        [Newtonsoft.Json.JsonProperty("DeviceInfo")]
        public DeviceInformation DeviceInfo { get; set; }
    }
}
