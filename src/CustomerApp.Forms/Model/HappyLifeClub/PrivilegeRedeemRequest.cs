/*
 * Request body with a NameId and a privilege id that is null when unset.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.HappyLifeClub
{
    public class PrivilegeRedeemRequest
    {
        [JsonProperty("NameId")]
        public string NameId { get; set; }
        [JsonProperty("PrivilegeId")]
        public int? PrivilegeId { get; set; }
    }
}
