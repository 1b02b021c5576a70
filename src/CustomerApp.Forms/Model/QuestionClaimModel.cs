/*
 * Internal question and answer pair, mapped to lowercase JSON keys.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model
{
    class QuestionClaimModel
    {
        [JsonProperty("question")]
        public string Question { get; set; }
        [JsonProperty("answer")]
        public string Answer { get; set; }
    }
}
