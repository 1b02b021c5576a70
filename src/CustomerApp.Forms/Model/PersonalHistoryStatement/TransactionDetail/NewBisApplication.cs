/*
 * Describes an application entry: title, date as text, number, status, and memo lines that go with
 * a show flag.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.PersonalHistoryStatement.TransactionDetail
{
    public class NewBisApplication
    {
        [JsonProperty("TransactionTitle")]
        public string TransactionTitle { get; set; }
        [JsonProperty("TransactionDate")]
        public string TransactionDate { get; set; }
        [JsonProperty("ApplicationNo")]
        public string ApplicationNo { get; set; }
        [JsonProperty("Status")]
        public string Status { get; set; }
        /// <summary>
        /// False when absent; Memo may be null or empty regardless of this flag.
        /// </summary>
        [JsonProperty("IsShowMemo")]
        public bool IsShowMemo { get; set; }
        [JsonProperty("Memo")]
        public NewBisApplication_Memo[] Memo { get; set; }
    }

    public class NewBisApplication_Memo
    {
        [JsonProperty("MemoDescription")]
        public string MemoDescription { get; set; }
    }
}
