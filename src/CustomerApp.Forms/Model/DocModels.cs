// Missing models of the electronic documents, receipts, purchase letters and account statements screens.
namespace CustomerApp.Model
{
    public class ELECTRONIC_DOCUMENT_MODEL
    {
        public string POLICY_ID { get; set; }
        public string POLICY { get; set; }
        public string TITLE { get; set; }
        public string DESCRIPTION { get; set; }
        public string INFSUMM { get; set; }
        public string T_PREMIUM { get; set; }
        public string POL_YR { get; set; }
        public string POL_LT { get; set; }
        public string ISU_DT { get; set; }
    }

    public class ELECTRONIC_DOCUMENT_LIST_MODEL
    {
        public string POLICY_ID { get; set; }
        public string EDOCUMENT_CODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string FILE_NAME { get; set; }
        public string CREATE_DATE { get; set; }
        public string DOWNLOADCOUNT { get; set; }
        public string EASY_ID { get; set; }
        public string PEF_ID { get; set; }
        public string PEP_ID { get; set; }
        public string Pol_Yr { get; set; }
        public string Pol_Lt { get; set; }
    }
    public class PURCHASELETTER_LIST_MODEL
    {
        public string IMAGE_ID { get; set; }
        public string IMAGE_TYPE { get; set; }
        public string LETTER_DT_STR { get; set; }
        public string LETTER_REF { get; set; }
    }

    public class EDOCUMENT_DOWNLOAD_HIS_MODEL
    {
        public string SENDDATE { get; set; }
    }

    public class EDOCUMENT_RECEIPT_YEAR_MODEL
    {
        public string YEAR { get; set; }
    }

    public class EDOCUMENT_DOWNLOAD_DATA_MODEL
    {
        public byte[] fileBytes { get; set; }
        public string fileNames { get; set; }
    }
    public class PURCHASELETTER_DOWNLOAD_DATA_MODEL
    {
        public byte[] FileData { get; set; }
        public string FileName { get; set; }
    }
}
