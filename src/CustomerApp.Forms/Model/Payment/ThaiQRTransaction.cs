/*
 * Payment status with a boolean Success and a separate string SUCCESS_FLG.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.Payment
{
    public class ThaiQRTransaction
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }
        [JsonProperty("SUCCESS_FLG")]
        public string SUCCESS_FLG { get; set; }
    }
}
