/*
 * Data shapes for fund allocation. A response envelope (status, output, textError) wraps a
 * FundAllocationModel, which holds fund lists grouped into AFRData arrays, and a second envelope
 * wraps fund validation results. SaveFundAllocationModel carries one fund name and its proportion
 * as strings, while AFRData keeps the proportion as a nullable double. No serializer attributes
 * are used, so keys match the property names as written.
 */
namespace CustomerApp.Model
{
    public partial class FundAllocationModel
    {
        public string policyUNLType { get; set; }
        public string policyText { get; set; }

        public FundDataModel[] fundData { get; set; }
        /// <summary>
        /// The property shares its name with its element type. C# reads AFRData in the declaration
        /// as the type and in member access as the property.
        /// </summary>
        public AFRData[] AFRData { get; set; }
        public AFRData[] BASIC { get; set; }
        public AFRData[] REGULAR { get; set; }
        public AFRData[] ADHOC { get; set; }
        public bool VulnerablePerson { get; set; }
    }

    public class SaveFundAllocationModel
    {
        public string FundName { get; set; }
        public string Proportion { get; set; }
    }

    public partial class FundAllocationModel_Res
    {
        public bool status { get; set; }
        public FundAllocationModel output { get; set; }
        public string textError { get; set; }
    }

    public partial class AFRData
    {
        public string FUND_CODE { get; set; }

        public string FUND_DISPLAY_V1 { get; set; }

        public string FUND_TITLE { get; set; }

        public string AMC_CODE { get; set; }

        public string AMC_TITLE { get; set; }

        public string FUND_TYPE { get; set; }

        public string FUND_TYPE_TITLE { get; set; }

        /// <summary>
        /// Nullable, so a missing risk level stays null rather than becoming 0.
        /// </summary>
        public long? FUND_RISK_LEVEL { get; set; }

        public string FUND_RISK_LEVEL_DESC { get; set; }

        public string FIF_TYPE { get; set; }

        public string FACT_SHEET { get; set; }

        /// <summary>
        /// Nullable double, so null (no proportion) stays distinct from a proportion of 0.
        /// </summary>
        public double? PROPORTION { get; set; }
    }

    public class FundValidation_Res
    {
        public bool status { get; set; }
        public FundValidation output { get; set; }
        public string textError { get; set; }
    }

    public class FundValidation
    {
        public ProcessResult ProcessResult { get; set; }
        public string result_notice_flg { get; set; }
        public string result_notice_msg { get; set; }
    }

    public partial class FundDataModel
    {
        public string FUND_CODE { get; set; }
        public string AMC_CODE { get; set; }
        public string FUND_TITLE { get; set; }
        public string FUND_TITLE_ENG { get; set; }
        public string FUND_TITLE_ABBR { get; set; }
        public string FUND_TITLE_ABBR_ENG { get; set; }
        public string FUND_TYPE { get; set; }
        public string FUND_TYPE_TITLE { get; set; }
        public long? FUND_RISK_LEVEL { get; set; }
        public string FUND_RISK_LEVEL_DESC { get; set; }
        public string FACT_SHEET { get; set; }
        public string FIF_FLG { get; set; }
        public string FRONTEND_DISPLAY_FLAG { get; set; }
        public string FUND_DISPLAY_V1 { get; set; }
        public string FUND_DISPLAY_V2 { get; set; }
        public string FUND_DISPLAY_V4 { get; set; }
    }

    public class FundValidationModel
    {
        public string result_notice_flg { get; set; }
        public string result_notice_msg { get; set; }
    }

    /// <summary>
    /// Same envelope shape as FundValidation_Res, but with PascalCase names and an output type that
    /// has no ProcessResult.
    /// </summary>
    public class FundValidationModel_Res
    {
        public bool Status { get; set; }
        public FundValidationModel Output { get; set; }
        public string TextError { get; set; }
    }
}
