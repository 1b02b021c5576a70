/*
 * Repeats the NameId and PrivilegeId of a redeem request and adds the result, code, description,
 * alert text and image.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.HappyLifeClub
{
    public class PrivilegeRedeemResponse
    {
        [JsonProperty("NameId")]
        public string NameId { get; set; }
        [JsonProperty("PrivilegeId")]
        public int? PrivilegeId { get; set; }
        /// <summary>
        /// False when the key is absent; RedeemByCode is a nullable int, separate from the
        /// RedeemCode string.
        /// </summary>
        [JsonProperty("IsRedeem")]
        public bool IsRedeem { get; set; }
        [JsonProperty("RedeemByCode")]
        public int? RedeemByCode { get; set; }
        [JsonProperty("RedeemCode")]
        public string RedeemCode { get; set; }
        [JsonProperty("PrivilegeMobileDes")]
        public string PrivilegeMobileDes { get; set; }
        [JsonProperty("RedeemAlert")]
        public string RedeemAlert { get; set; }
        [JsonProperty("PrivilegeImage")]
        public string PrivilegeImage { get; set; }
    }
}
