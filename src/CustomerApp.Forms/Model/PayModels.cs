// Payment models the premium, bank and credit-card screens read (fields from the screens and the server stand-in's answers).
using System.Collections.Generic;

namespace CustomerApp.Model
{
    public class BankPaymentModel
    {
        public string Policy { get; set; }
        public string PolicyId { get; set; }
        public string PAY_OPTION { get; set; }
        public string amount { get; set; }
        public string orderRef { get; set; }
        public string refNo1 { get; set; }
        public string refNo2 { get; set; }
        public string token { get; set; }
        public string qrcode { get; set; }
    }

    public class BankModel
    {
        public string PAY_OPTION { get; set; }
        public string DESCRIPTION { get; set; }
        public string OPTION_TYPE { get; set; }
        public string Pay1 { get; set; }
        public string Pay2 { get; set; }
        public UL_Premium_FLG UL_Premium { get; set; }
    }

    public class V_PAYMENT_PARAM
    {
        public string POLICY { get; set; }
        public string POLICY_ID { get; set; }
        public string AMOUNT { get; set; }
        public string AMOUNT_TYPE { get; set; }
        public string SUM_AMOUNT { get; set; }
        public string COPS_ID { get; set; }
        public V_PAYMENT_PARAM ObjCoppy() => (V_PAYMENT_PARAM)MemberwiseClone();
    }

}

namespace CustomerApp.Model
{
    public enum Page_Event_Log { payment }
    public class CustomerPolicyModel_Res
    {
        public bool status { get; set; }
        public string textError { get; set; }
        public List<CustomerPolicyPayment> output { get; set; }
    }

    public class CustomerPolicyPayment
    {
        public V_CUSTOMER_POLICY_DATA CUSTOMER_POLICY_DATA { get; set; }
        public V_PAYMENT_LIST V_PAYMENT_LIST_Collection { get; set; }
    }

    public partial class V_CUSTOMER_POLICY_DATA
    {
        public string STATUS_CODE { get; set; }
        public string SUBSTATUS_CODE { get; set; }
    }

    public partial class V_PAYMENT_LIST
    {
        public string DESCRIPTION { get; set; }
        public string ISU_DT { get; set; }
        public string P_MODE_DESC { get; set; }
        public string PREMIUM_NOTIC_TOKEN { get; set; }
        public int? POL_YR { get; set; }
        public int? POL_LT { get; set; }
        public decimal? ADH { get; set; }
        public V_CREDIT_RESULT V_CREDIT_PREMIUM_RESULT { get; set; }
        public V_CREDIT_RESULT V_CREDIT_LOAN_RESULT { get; set; }
    }

    public class V_CREDIT_RESULT
    {
        public string processStatus { get; set; }
        public string reason { get; set; }
    }

    public class CustomerPolicyItemModel_Res
    {
        public bool status { get; set; }
        public string textError { get; set; }
        public CustomerPolicyItem output { get; set; }
    }

    public class CustomerPolicyItem
    {
        public bool PolicyPayment { get; set; }
        public bool UNLPolicyPayment { get; set; }
        public int SumPolicy { get; set; }
    }

    public class CustomerPolicyProductType_Res
    {
        public bool status { get; set; }
        public CustomerPolicyProductType output { get; set; }
    }

    public class CustomerPolicyProductType
    {
        public string PRODUCT_TYPE { get; set; }
    }
}

namespace CustomerApp.Model
{
    public class V_CSTB_CONTRACT_COMPANY_MODEL
    {
        public string ENG_NAME { get; set; }
        public string CREDITCARD_FINANCE_CODE { get; set; }
    }

    public class CREDIT_CARD_MODELS
    {
        public string POLICY_ID { get; set; }
        public string AMOUNT { get; set; }
        public string orderRef { get; set; }
        public string CARD_NO { get; set; }
        public string CARD_NAME { get; set; }
        public string CARD_TYPE { get; set; }
        public string NAME_CUS { get; set; }
        public string NAME_ENG { get; set; }
        public string RELATION { get; set; }
        public string CUSTOMER_RELATION { get; set; }
        public string EXPIRE_MM { get; set; }
        public string EXPIRE_Y4 { get; set; }
        public string FIN_CODE { get; set; }
        public string DIRECT_CREDIT_TYPE { get; set; }
        public CREDIT_CARD_MODELS CopyObject() => (CREDIT_CARD_MODELS)MemberwiseClone();
    }

    public class SEND_DATA_CREDIT
    {
        public string nameId { get; set; }
        public string policyId { get; set; }
        public CREDIT_CARD_MODELS CREDIT_CARD_DATA { get; set; }
    }
}

namespace CustomerApp.PublicClass
{
    using CustomerApp.Model;

    public class V_payment
    {
        public string nameId { get; set; }
        public string PAY_OPTION { get; set; }
        public List<V_PAYMENT_PARAM> V_ONLINE_PAYMENT_Collection { get; set; }
        public string MOBILE_PLATFORM { get; set; }
        public string ADH_FLG { get; set; }
        public string FIF_FLG { get; set; }
        public string RISK_FLG { get; set; }
        public string AFR_FLG { get; set; }
        public string UNL_PH_MONTH_FLG { get; set; }
        public string GUID { get; set; }
        public UL_Premium_FLG UL_Premium_Flg { get; set; }
        public UL_Premium[] UL_Premium_Collection { get; set; }
        public V_payment ObjCoppy() => (V_payment)MemberwiseClone();
    }
}
