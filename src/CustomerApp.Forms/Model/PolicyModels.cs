// Missing own types: the models that publicClassApi's gateway calls return (policies, policy detail, payment, files).
using System.IO;
using Xamarin.Forms;

namespace CustomerApp.Model
{
    public class CustomerPolicyModel
    {
        public V_CUSTOMER_POLICY_DATA CUSTOMER_POLICY_DATA { get; set; }
        public V_PAYMENT_LIST V_PAYMENT_LIST_Collection { get; set; }
        public string E_LOAN_FLG { get; set; }
        public string E_LOAN_VERIFICATION_ID { get; set; }
        public string E_WITHDRAW_FLG { get; set; }
        public string E_WITHDRAW_VERIFICATION_ID { get; set; }
    }

    public partial class V_CUSTOMER_POLICY_DATA
    {
        public long? POLICY_ID { get; set; }
        public string POLICY { get; set; }
        public string TITLE { get; set; }
        public decimal? SUMM { get; set; }
        public decimal? PREMIUM { get; set; }
        public string NXTDUE_DT_STR { get; set; }
        public string PAY_PREMIUM_FLG { get; set; }
    }

    public partial class V_PAYMENT_LIST
    {
        public string POLICY { get; set; }
        public string TITLE { get; set; }
        public string PLAN { get; set; }
        public string P_MODE { get; set; }
        public string PAY_TYPE { get; set; }
        public string CREDIT_CARD_FLG { get; set; }
        public string BC_PREMIUM { get; set; }
        public string REGULAR_PREMIUM { get; set; }
        public decimal? T_PREMIUM { get; set; }
        public decimal? INFSUMM { get; set; }
        public decimal? LNP { get; set; }
        public decimal? LNA { get; set; }
        public decimal? PPM { get; set; }
        public decimal? PMI { get; set; }
    }

    public class V_CS_ONLINE_PAYMENT
    {
        public long? COPS_ID { get; set; }
        public string AMOUNT_TYPE { get; set; }
        public double? AMOUNT { get; set; }
        public int? POL_YR { get; set; }
        public int? POL_LT { get; set; }
        public string STATUS_CODE { get; set; }
        public string SUBSTATUS_CODE { get; set; }
    }

    public class PAYMENT_DISCOUNT
    {
        public long? PREMDISCOUNT { get; set; }
        public long? DISCOUNT { get; set; }
        public decimal? RATEDISCOUNT { get; set; }
    }

    public class PolicyDetailResponse
    {
        public string TITLE { get; set; }
        public string POLICY { get; set; }
        public string SUMM { get; set; }
        public string PREMIUM { get; set; }
        public string P_MODE { get; set; }
        public string ASS_TERM { get; set; }
        public string MAX_PAY_YR { get; set; }
        public string NEW_POL_YR { get; set; }
        public string ISU_DT_STR { get; set; }
        public string MAT_DT_STR { get; set; }
        public string STATUS { get; set; }
        public string NXTDUE_DT_STR { get; set; }
        public string CV { get; set; }
        public string DEBT { get; set; }
        public string LOAN { get; set; }
        public string DEPOSIT { get; set; }
        public string PAY_BENFEIT_OPTION { get; set; }
        public string PAY_PREMIUM_FLG { get; set; }
        public string InsuranceUNLUnPay_FLG { get; set; }
        public string PL_BLOCK { get; set; }
        public string PL_CODE { get; set; }
        public string PL_CODE2 { get; set; }
        public PolicyVerification Docs_Eloan { get; set; }
        public PolicyVerification Docs_Ewithdraw { get; set; }
        public PolicyAgent AGENT_DETAIL { get; set; }
        public V_PAYMENT_LIST V_PAYMENT_LIST_Collection { get; set; }
    }

    public class PolicyVerification
    {
        public bool isvalid { get; set; }
        public string verificationId { get; set; }
    }

    public class PolicyAgent
    {
        public string AGENT_NAME { get; set; }
        public string EMAIL { get; set; }
        public string AG_STATUS { get; set; }
        public string TELEPHONE { get; set; }
        public string MB_PHONE { get; set; }
    }

    public class DataFile
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] FileData { get; set; }
        public ImageSource ImageSrc => FileData == null ? null : ImageSource.FromStream(() => new MemoryStream(FileData));
    }

    public class CustomerRequestCI
    {
    }

    public class ProductRecommendationModel
    {
        public string PlanID { get; set; }
        public string Title { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public string Description4 { get; set; }
        public string Image { get; set; }
        public string URL { get; set; }
        public string Premium { get; set; }
    }

    public partial class V_PRODUCT_MODEL
    {
        public System.Collections.Generic.List<V_PRODUCT_RECOMMEND> V_PRODUCT_RECOMMEND_Collection { get; set; }
    }

    public partial class V_PRODUCT_RECOMMEND
    {
        public string PLAN_ID { get; set; }
        public decimal? PREMIUM { get; set; }
    }

    public class UL_ReqATUFund
    {
        public int policy_id { get; set; }
        public string NameID { get; set; }
    }
}
