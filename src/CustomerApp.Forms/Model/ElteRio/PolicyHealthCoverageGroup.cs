/*
 * Models one policy's health coverage as six named coverage groups, each a
 * PolicyHealthCoverageDetail with links, a benefit total and its own list of policies. The groups
 * are separate properties rather than a collection, so code that walks them must name each one,
 * and a group absent from the JSON is null. GROUP_SEQ and each policy's SEQ are nullable ints, so
 * any sort by them must handle null.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.ElteRio
{
    public class PolicyHealthCoverageGroup
    {
        [JsonProperty("POLICY")]
        public string POLICY { get; set; }
        [JsonProperty("TITLE")]
        public string TITLE { get; set; }
        [JsonProperty("LIFE_GROUP")]
        public PolicyHealthCoverageDetail LIFE_GROUP { get; set; }
        [JsonProperty("PENSION_GROUP")]
        public PolicyHealthCoverageDetail PENSION_GROUP { get; set; }
        [JsonProperty("CI_GROUP")]
        public PolicyHealthCoverageDetail CI_GROUP { get; set; }
        [JsonProperty("TPD_GROUP")]
        public PolicyHealthCoverageDetail TPD_GROUP { get; set; }
        [JsonProperty("IPD_GROUP")]
        public PolicyHealthCoverageDetail IPD_GROUP { get; set; }
        [JsonProperty("DAILY_HOSPITAL_CASH_GROUP")]
        public PolicyHealthCoverageDetail DAILY_HOSPITAL_CASH_GROUP { get; set; }
    }

    public class PolicyHealthCoverageDetail
    {
        [JsonProperty("URL_LINK")]
        public string URL_LINK { get; set; }
        [JsonProperty("APP_LINK")]
        public string APP_LINK { get; set; }
        [JsonProperty("GROUP_NAME")]
        public string GROUP_NAME { get; set; }
        /// <summary>
        /// SUM_BENEFIT_DISPLAY is text and SUM_BENEFIT is a nullable decimal; nothing here keeps
        /// the two in step.
        /// </summary>
        [JsonProperty("SUM_BENEFIT_DISPLAY")]
        public string SUM_BENEFIT_DISPLAY { get; set; }
        [JsonProperty("SUM_BENEFIT")]
        public decimal? SUM_BENEFIT { get; set; }
        [JsonProperty("POLICY_LIST_LEFT_HEADER")]
        public string POLICY_LIST_LEFT_HEADER { get; set; }
        [JsonProperty("POLICY_LIST_LEFT_RIGHT_HEADER")]
        public string POLICY_LIST_LEFT_RIGHT_HEADER { get; set; }
        [JsonProperty("POLICY_DETAIL_METHOD")]
        public string POLICY_DETAIL_METHOD { get; set; }
        [JsonProperty("GROUP_SEQ")]
        public int? GROUP_SEQ { get; set; }
        [JsonProperty("LINK_TYPE")]
        public string LINK_TYPE { get; set; }
        [JsonProperty("COV_GROUP")]
        public string COV_GROUP { get; set; }
        /// <summary>
        /// Null when the key is absent; an empty JSON array gives a zero-length array instead.
        /// </summary>
        [JsonProperty("POLICY_LIST")]
        public PolicyHealthCoverageDetail_Policy[] POLICY_LIST { get; set; }
    }

    public class PolicyHealthCoverageDetail_Policy
    {
        [JsonProperty("TITLE")]
        public string TITLE { get; set; }
        [JsonProperty("POLICY_NO")]
        public string POLICY_NO { get; set; }
        /// <summary>
        /// Nullable long, so a missing id reads as null rather than zero.
        /// </summary>
        [JsonProperty("POLICY_ID")]
        public long? POLICY_ID { get; set; }
        [JsonProperty("BENEFIT_DISPLAY")]
        public string BENEFIT_DISPLAY { get; set; }
        [JsonProperty("PENSION_DETAIL")]
        public string PENSION_DETAIL { get; set; }
        /// <summary>
        /// BENEFIT may be null; BENEFIT_DISPLAY holds the text form, kept apart from the number.
        /// </summary>
        [JsonProperty("BENEFIT")]
        public decimal? BENEFIT { get; set; }
        [JsonProperty("SEQ")]
        public int? SEQ { get; set; }
    }
}
