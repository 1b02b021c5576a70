/*
 * Response holding a customer token and an OTP reference string.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.Passcode
{
    public class ResultVerifyAndSendOTPPasscode
    {
        [JsonProperty("CustomerToken")]
        public string CustomerToken { get; set; }
        [JsonProperty("OTPRef")]
        public string OTPRef { get; set; }
    }
}
