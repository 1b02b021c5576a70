/*
 * Describes a reward response: lists of active and passed activities, plus a process result
 * string. Each activity has banner and icon images, a header, a list of rewards with the names of
 * their people, and footer lines.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CustomerApp.Model
{
    public class GetReWawrd_Return_Model
    {
        /// <summary>
        /// These lists are null when the key is absent, so callers must check before iterating.
        /// </summary>
        [JsonProperty("ACTIVE_ACTIVITY_Collection")]
        public List<Activity_Model> ACTIVE_ACTIVITY_Collection { get; set; }

        [JsonProperty("PASSED_ACTIVITY_Collection")]
        public List<Activity_Model> PASSED_ACTIVITY_Collection { get; set; }

        /// <summary>
        /// A plain string; nothing in these classes reads its value.
        /// </summary>
        [JsonProperty("ProcessResult")]
        public string ProcessResult { get; set; }
    }

    public class Activity_Model
    {
        [JsonProperty("IMAGE_BANNER_URL")]
        public string IMAGE_BANNER_URL { get; set; }

        [JsonProperty("HEAD_TITLE")]
        public string HEAD_TITLE { get; set; }

        [JsonProperty("IMAGE_ICON_URL")]
        public string IMAGE_ICON_URL { get; set; }

        [JsonProperty("REWARD_Collection")]
        public List<Reward_Collection_Model> REWARD_Collection { get; set; }

        [JsonProperty("FOOTER_Collection")]
        public List<Footer_Collection_Model> FOOTER_Collection { get; set; }
    }

    public class Reward_Collection_Model
    {
        [JsonProperty("TITLE_REWARD")]
        public string TITLE_REWARD { get; set; }

        /// <summary>
        /// Each person entry holds only a name.
        /// </summary>
        [JsonProperty("PERSON_Collection")]
        public List<Person_Collection_Model> PERSON_Collection { get; set; }
    }

    public class Person_Collection_Model
    {
        [JsonProperty("NAME")]
        public string NAME { get; set; }
    }

    public class Footer_Collection_Model
    {
        [JsonProperty("TITLE")]
        public string TITLE { get; set; }
    }
}
