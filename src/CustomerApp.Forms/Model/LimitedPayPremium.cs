/*
 * Defines the shapes that Newtonsoft.Json maps to and from JSON for premium schedules with fund
 * splits, premium payment flags with per-payment fund lists, fund fact sheet PDF and read-log
 * results, ad hoc premium limits and fund consent checks. Most response types share one wrapper
 * shape: a status bool, an output payload and a textError string. The classes hold no logic. Each
 * JsonProperty string here equals its property name, so renaming the C# property alone changes
 * nothing on the wire, while editing the attribute string breaks the mapping.
 */
using Newtonsoft.Json;
using System;

namespace CustomerApp.Model
{
    #region Get Model
    /// <summary>
    /// Every value here is a string, including dates, policy years and the premium amount, so any
    /// parsing or arithmetic has to happen wherever these objects are read.
    /// </summary>
    public class UL_Premium
    {
        [JsonProperty("PREMIUM_TYPE")]
        public string PREMIUM_TYPE { get; set; }
        [JsonProperty("PRM_DUE_DT")]
        public string PRM_DUE_DT { get; set; }
        [JsonProperty("PRM_POL_YR")]
        public string PRM_POL_YR { get; set; }
        [JsonProperty("PRM_POL_LT")]
        public string PRM_POL_LT { get; set; }
        [JsonProperty("MONTHLY_DT")]
        public string MONTHLY_DT { get; set; }
        [JsonProperty("MONTHLY_LT")]
        public string MONTHLY_LT { get; set; }
        [JsonProperty("PREMIUM")]
        public string PREMIUM { get; set; }
        /// <summary>
        /// An absent PREMIUM_FUND key leaves this array null rather than empty, so code that loops
        /// over it needs a null check.
        /// </summary>
        [JsonProperty("PREMIUM_FUND")]
        public UL_Premium_Fund[] PREMIUM_FUND { get; set; }
    }

    public class UL_Premium_Fund
    {
        [JsonProperty("FUND_CODE")]
        public string FUND_CODE { get; set; }
        [JsonProperty("SEL_FUND_FLG")]
        public string SEL_FUND_FLG { get; set; }
        [JsonProperty("RQ_PROPORTION")]
        public string RQ_PROPORTION { get; set; }
        [JsonProperty("RQ_INVESTMENT_AMT")]
        public string RQ_INVESTMENT_AMT { get; set; }
    }
    #endregion

    #region Get Model
    public partial class UL_Premium_FLG
    {
        [JsonProperty("GUID")]
        public string GUID { get; set; }
        [JsonProperty("PAY_ATU")]
        public string PAY_ATU { get; set; }
        /// <summary>
        /// RP_FLG, RTU_FLG and ATU_FLG are the only bool flags in this class. By name, each one
        /// pairs with a PAY_ string and a _Fund array of the same prefix. FIF_FLG, RISK_FLG,
        /// AFR_FLG and UNL_PH_MONTH_FLG stay strings, so they are compared as text.
        /// </summary>
        [JsonProperty("RP_FLG")]
        public bool RP_FLG { get; set; }
        [JsonProperty("RTU_FLG")]
        public bool RTU_FLG { get; set; }
        [JsonProperty("ATU_FLG")]
        public bool ATU_FLG { get; set; }
        [JsonProperty("PAY_RP")]
        public string PAY_RP { get; set; }
        [JsonProperty("PAY_RTU")]
        public string PAY_RTU { get; set; }
        [JsonProperty("FIF_FLG")]
        public string FIF_FLG { get; set; }
        [JsonProperty("RISK_FLG")]
        public string RISK_FLG { get; set; }
        [JsonProperty("AFR_FLG")]
        public string AFR_FLG { get; set; }
        [JsonProperty("UNL_PH_MONTH_FLG")]
        public string UNL_PH_MONTH_FLG { get; set; }
        [JsonProperty("PLANNAME")]
        public string PLANNAME { get; set; }
        [JsonProperty("RP_Fund")]
        public UL_Fund_Change[] RP_Fund { get; set; }
        [JsonProperty("RTU_Fund")]
        public UL_Fund_Change[] RTU_Fund { get; set; }
        [JsonProperty("ATU_Fund")]
        public UL_Fund_Change[] ATU_Fund { get; set; }
    }

    /// <summary>
    /// Reads the same keys as UL_Premium_Fund but types the two amounts as long?. With that type, a
    /// JSON null or a missing key yields null instead of a deserialization error, and callers must
    /// handle the null case before doing arithmetic.
    /// </summary>
    public class UL_Premium_Detail
    {
        [JsonProperty("FUND_CODE")]
        public string FUND_CODE { get; set; }
        [JsonProperty("SEL_FUND_FLG")]
        public string SEL_FUND_FLG { get; set; }
        [JsonProperty("RQ_PROPORTION")]
        public long? RQ_PROPORTION { get; set; }
        [JsonProperty("RQ_INVESTMENT_AMT")]
        public long? RQ_INVESTMENT_AMT { get; set; }
    }

    public partial class UL_Fund_Change
    {
        [JsonProperty("FUND_CODE")]
        public string FUND_CODE { get; set; }
        [JsonProperty("FUND_TITLE")]
        public string FUND_TITLE { get; set; }
        [JsonProperty("PROPORTION")]
        public string PROPORTION { get; set; }
        [JsonProperty("FUND_SHEET")]
        public string FUND_SHEET { get; set; }
        [JsonProperty("FUND_SHEET_STATUS")]
        public bool FUND_SHEET_STATUS { get; set; }
        [JsonProperty("FUND_RISK_LEVEL")]
        public string FUND_RISK_LEVEL { get; set; }
    }
    #endregion

    #region FundFactSheet Generate PDF
    public class Pdffile
    {
        [JsonProperty("fileName")]
        public string fileName { get; set; }
        [JsonProperty("contentType")]
        public string contentType { get; set; }
        [JsonProperty("fileData")]
        public string fileData { get; set; }
        /// <summary>
        /// fileByte has no JsonProperty attribute, yet Newtonsoft still serializes it by default
        /// under its own name and writes the byte array as a Base64 string. Unless something sets
        /// it, it stays null beside the string fileData.
        /// </summary>
        public byte[] fileByte { get; set; }
        [JsonProperty("passWord")]
        public string passWord { get; set; }
    }
    /// <summary>
    /// Wraps a single Pdffile in the status/output/textError shape that the log and ad hoc response
    /// types repeat.
    /// </summary>
    public class FundFactSheet_Res
    {
        [JsonProperty("status")]
        public bool status { get; set; }
        [JsonProperty("output")]
        public Pdffile output { get; set; }
        [JsonProperty("textError")]
        public string textError { get; set; }
    }
    #endregion

    #region FundFactSheet Log
    public partial class FundFactSheet_LOG
    {
        [JsonProperty("NameId")]
        public string NameId { get; set; }
        [JsonProperty("Guid")]
        public string Guid { get; set; }
        [JsonProperty("BPReadFlg")]
        public string BPReadFlg { get; set; }
        /// <summary>
        /// Each ReadFlg string sits beside a fund code array with the same letters (BP, RT, AT), so
        /// one log record carries three separate fund lists and their flags.
        /// </summary>
        [JsonProperty("FundCodeBP")]
        public string[] FundCodeBP { get; set; }
        [JsonProperty("RTReadFlg")]
        public string RTReadFlg { get; set; }
        [JsonProperty("FundCodeRT")]
        public string[] FundCodeRT { get; set; }
        [JsonProperty("ATReadFlg")]
        public string ATReadFlg { get; set; }
        [JsonProperty("FundCodeAT")]
        public string[] FundCodeAT { get; set; }
    }
    public class FundFactSheetLog_RES
    {
        [JsonProperty("status")]
        public bool status { get; set; }
        [JsonProperty("output")]
        public FundFactSheet_LOG output { get; set; }
        [JsonProperty("textError")]
        public string textError { get; set; }
    }
    #endregion

    #region Vaildate Adhoc Premium
    public class ValidateAdhocPremium
    {
        [JsonProperty("status")]
        public bool status { get; set; }
        [JsonProperty("output")]
        public ValidateAdhocPremium_Info output { get; set; }
        [JsonProperty("textError")]
        public string textError { get; set; }
    }

    public class ValidateAdhocPremium_Info
    {
        /// <summary>
        /// The limits and the current amount are strings, and CanPayAdhoc and AdhocFlg are string
        /// flags rather than bools. Comparing an amount against MinAdhoc or MaxAdhoc therefore
        /// needs parsing first, since string order differs from numeric order: "900" sorts after
        /// "1000".
        /// </summary>
        [JsonProperty("MinAdhoc")]
        public string MinAdhoc { get; set; }
        [JsonProperty("MaxAdhoc")]
        public string MaxAdhoc { get; set; }
        [JsonProperty("CurrentAdhoc")]
        public string CurrentAdhoc { get; set; }
        [JsonProperty("CanPayAdhoc")]
        public string CanPayAdhoc { get; set; }
        [JsonProperty("AdhocFlg")]
        public string AdhocFlg { get; set; }
        [JsonProperty("Msg")]
        public string Msg { get; set; }
    }
    #endregion

    #region Vaildate Fundcode Consent
    public class ValidateFundcodeConsentModel
    {
        [JsonProperty("FifFlg")]
        public string FifFlg { get; set; }
        [JsonProperty("FifText")]
        public string FifText { get; set; }
        [JsonProperty("RiskFlg")]
        public string RiskFlg { get; set; }
        [JsonProperty("RiskText")]
        public string RiskText { get; set; }
        [JsonProperty("policyUNLType")]
        public string policyUNLType { get; set; }
        [JsonProperty("policyText")]
        public string policyText { get; set; }
    }
    /// <summary>
    /// These keys start with capitals (Status, Output, TextError), unlike the other wrappers.
    /// Newtonsoft falls back to case-insensitive matching when reading, so lowercase keys still
    /// bind. Serializing this type writes the capitalized keys.
    /// </summary>
    public class ValidateFundcodeConsentModel_Res
    {
        [JsonProperty("Status")]
        public bool Status { get; set; }
        [JsonProperty("Output")]
        public ValidateFundcodeConsentModel Output { get; set; }
        [JsonProperty("TextError")]
        public string TextError { get; set; }
    }
    #endregion

    #region Send notification UL
    /// <summary>
    /// Carries no attributes, so its JSON keys come straight from the lowercase property names.
    /// Unlike the other wrappers, output here is plain text rather than a nested object.
    /// </summary>
    public class WebApiResult
    {
        public bool status { get; set; }
        public string output { get; set; }
        public string textError { get; set; }
    }
    #endregion
}
