// Missing models of the benefit screens.
namespace CustomerApp.Model
{
    public class BenefitModel
    {
        public int policY_ID { get; set; }
        public string Title { get; set; }
        public string TitleDetail { get; set; }
    }

    public class BenefitDetailPromiseModel
    {
        public int PRINT_SEQ { get; set; }
        public string TITLE { get; set; }
        public string ASSU_SUMM { get; set; }
        public string MESSAGE_SUMM { get; set; }
    }

    public class BenefitPopupModel
    {
        public string strTitle { get; set; }
        public string[] strDetail { get; set; }
    }

    public class BenefitDetailModel
    {
        public string PolicyID { get; set; }
        public string TitleHeader { get; set; }
        public string Title { get; set; }
        public string ASS_TERM { get; set; }
        public string PAY_TERM { get; set; }
        public string MATURITY_DETAIL { get; set; }
        public string MATURITY_DETAIL_FLAG { get; set; }
        public string DEVIDEND_DETAIL { get; set; }
        public string DEVIDEND_DETAIL_FLAG { get; set; }
        public string PENSION_DETAIL { get; set; }
        public string PENSION_DETAIL_FLAG { get; set; }
        public string DEATH_DETAIL { get; set; }
        public string DEATH_DETAIL_FLAG { get; set; }
        public string SPECIAL_BONUS_DETAIL { get; set; }
        public string BNS_DETAIL { get; set; }
        public string BNS_DETAIL_FLAG { get; set; }
        public string PE_RIDER_FLG { get; set; }
        public string PE_RIDER_DETAIL { get; set; }
        public string PAR_DETAIL_FLG { get; set; }
        public string PAR_DETAIL { get; set; }
        public string SUMM { get; set; }
        public string PREMIUM { get; set; }
        public string P_MODE { get; set; }
        public string ISU_DT { get; set; }
        public string MAT_DT { get; set; }
        public string STATUS { get; set; }
        public string NXTDUE_DT { get; set; }
        public BenefitPopupModel MATURITY_DETAIL_POPUP { get; set; }
        public BenefitPopupModel DEVIDEND_DETAIL_POPUP { get; set; }
        public BenefitPopupModel PENSION_DETAIL_POPUP { get; set; }
        public BenefitPopupModel DEATH_DETAIL_POPUP { get; set; }
        public BenefitPopupModel BNS_DETAIL_POPUP { get; set; }
        public BenefitPopupModel PE_RIDER_POPUP { get; set; }
        public BenefitPopupModel PAR_DETAIL_POPUP { get; set; }
    }

    public class V_RIDERDOCS
    {
        public string DOCUMENT_CODE { get; set; }
        public string FILE_NAME { get; set; }
        public string IMAGE_ID { get; set; }
        public string TAG_ID { get; set; }
    }
}
