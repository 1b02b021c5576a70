// Missing own types: the consent service's request and answer (terms, privacy notice, marketing consents).
namespace CustomerApp.Model
{
    public class ConsentServiceRequestModel
    {
        public string AppCode { get; set; }
        public string SiteCode { get; set; }
        public string ConsentCode { get; set; }
        public string NameId { get; set; }
        public string AuthId { get; set; }
        public bool SentFlag { get; set; }
    }

    public class ConsentServiceResponseModel
    {
        public int ConsentId { get; set; }
        public int ConsentTransId { get; set; }
        public string ConsentCode { get; set; }
        public string SubjectThai { get; set; }
        public string ContentThai { get; set; }
        public string ConsentStatus { get; set; }
        public bool? ConsentStatusFlag => ConsentStatus == "Y" ? true : ConsentStatus == "N" ? false : (bool?)null;
        public string StatusUser { get; set; }
        public string ErrorMessage { get; set; }
        public DataFile DataFile { get; set; }
        public bool FLAG { get; set; }
    }
}
