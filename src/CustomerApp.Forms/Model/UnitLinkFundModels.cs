// Members of the unit-linked fund models that FundAllocationRP and FundAllocationRTU use, and the fund-type and fund-list messages.
using System.Collections.Generic;

namespace CustomerApp.Model
{
    public partial class FundAllocationModel_Res
    {
        public bool errorCode { get; set; }
        public FundAllocationResponseBody responseBody { get; set; }
    }

    public class FundAllocationResponseBody
    {
        public FundAllocationJava fundAllocation { get; set; }
    }

    public class FundAllocationJava
    {
        public string showIntro { get; set; }
        public string explanation1 { get; set; }
        public string pnalAmt { get; set; }
        public FundDataModel[] fundDatas { get; set; }
        public AFRData[] fundAFRDatas { get; set; }
    }

    public partial class AFRData
    {
        public string columnROP0464 { get; set; }
        public string columnROP0722 { get; set; }
        public string columnROP1237 { get; set; }
    }

    public partial class FundDataModel
    {
        public string FUND_SEQ { get; set; }
        public string FUND_NAME { get; set; }
        public string NAV_PRICE { get; set; }
        public string DESCRIPTION { get; set; }
        public string RISK_RATE { get; set; }
        public string PERCENT_REGULAR { get; set; }
        public string PERCENT_ADDITION { get; set; }
        public string MEMBER_FLAG { get; set; }
        public string SW_FLAG { get; set; }
        public string WORK_SITE { get; set; }
        public string INTEREST_RATE { get; set; }
        public string INTEREST_DATE { get; set; }
        public string AVERAGE_RETURN_RATE_INTERVAL1 { get; set; }
        public string AVERAGE_RETURN_RATE_INTERNVAL2 { get; set; }
        public string AVERAGE_RETURN_RATE_INTERVAL3 { get; set; }
        public string AVERAGE_RETURN_RATE_INTERVAL4 { get; set; }
        public string ONE_YEAR_RETURN { get; set; }
        public string ONE_YEAR_VOLATILITY { get; set; }
        public string THREE_YEAR_RETURN { get; set; }
        public string THREE_YEAR_VOLATILITY { get; set; }
        public string FIVE_YEAR_RETURN { get; set; }
        public string FIVE_YEAR_VOLATILITY { get; set; }
        public string FUND_MBR { get; set; }
        public string INTEREST_RATE_FLAG { get; set; }
        public string VALUE_FUND { get; set; }
        public string TOTAL_DAY_FUND { get; set; }
        public string FUND_COST { get; set; }
        public string FUND_DATE { get; set; }
        public string MINIMUM_FUNd { get; set; }
        public string MINIMUM_ADD { get; set; }
        public string MINIMUM_SW { get; set; }
        public string MINIMUM_UNIT { get; set; }
        public string FUND_SHEET { get; set; }
        public string FUND_SHEET_TYPE { get; set; }
        public bool FUND_SHEET_STATUS { get; set; }
        public bool Flag { get; set; }
        public string RP_FLAG { get; set; }

        // FundAllocationRP's Java flow adds FundDataModel rows to its list of UL_Fund_Change.
        public static implicit operator UL_Fund_Change(FundDataModel f) => new UL_Fund_Change
        {
            FUND_CODE = f.FUND_CODE, FUND_TITLE = f.FUND_NAME, FUND_NAME = f.FUND_NAME, PROPORTION = f.PERCENT_ADDITION, PERCENT_ADDITION = f.PERCENT_ADDITION,
            NAV_PRICE = f.NAV_PRICE, FUND_MBR = f.FUND_MBR, FUND_TYPE = f.FUND_TYPE, FUND_SHEET = f.FUND_SHEET, FUND_SHEET_TYPE = f.FUND_SHEET_TYPE,
            FUND_SHEET_STATUS = f.FUND_SHEET_STATUS, Flag = f.Flag, rpFlag = f.RP_FLAG, MINIMUM_FUNd = f.MINIMUM_FUNd, MINIMUM_ADD = f.MINIMUM_ADD, MINIMUM_SW = f.MINIMUM_SW, MINIMUM_UNIT = f.MINIMUM_UNIT
        };
    }

    public partial class UL_Fund_Change
    {
        public UL_Fund_Change Copy() => (UL_Fund_Change)MemberwiseClone();

        public string FUND_CATE_CODE { get; set; }
        public string FUND_CATE_DESC { get; set; }
        public string FUND_ORDER { get; set; }
        public string FUND_PERCENT { get; set; }
        public string FUND_PERCENTVALUE { get; set; }
        public string FUND_PRC_STAT { get; set; }
        public string FUND_SHEET_URL { get; set; }
        public string FUND_SHO_DESC { get; set; }
        public string FUND_TYPE { get; set; }
        public string INV_TYPE { get; set; }
        public string NVDR_FUNDTYPE { get; set; }
        public string FUND_NAME { get; set; }
        public string PERCENT_ADDITION { get; set; }
        public string NAV_PRICE { get; set; }
        public string FUND_MBR { get; set; }
        public string FUND_SHEET_TYPE { get; set; }
        public bool Flag { get; set; }
        public string rpFlag { get; set; }
        public string Policy_Id { get; set; }
        public string Fund_Code { get; set; }
        public string Fund_Name { get; set; }
        public string Fund_Flag { get; set; }
        public string Percent { get; set; }
        public string Unit_Amount { get; set; }
        public string Nav_Price { get; set; }
        public string Unit_Remain { get; set; }
        public string Guid { get; set; }
        public string IL_Type_Id { get; set; }
        public string IL_Type_Text { get; set; }
        public string IL_Type_Text_TH { get; set; }
        public string MINIMUM_FUNd { get; set; }
        public string MINIMUM_ADD { get; set; }
        public string MINIMUM_SW { get; set; }
        public string MINIMUM_UNIT { get; set; }
    }

    public partial class UL_Premium_FLG
    {
        public string policyId { get; set; }
        public string depositAmount { get; set; }
        public string postpointdesc { get; set; }
        public string productsPostpointdesc { get; set; }
        public string checkRouteSalePoint13 { get; set; }
        public string POSJOBID { get; set; }
        public string AppointfaID { get; set; }
        public string perSaFinancialLicense { get; set; }
        public string expStr { get; set; }
        public string FUND { get; set; }
        public bool STP_FLG { get; set; }
        public bool SWO_FLG { get; set; }
    }

    public partial class FundFactSheet_LOG
    {
        public FundFactSheetItem[] fundFactSheets { get; set; }
    }

    public class FundFactSheetItem
    {
        public string mutualFundCode { get; set; }
        public string mutualFundName { get; set; }
        public bool isComplete { get; set; }
    }

    public class FundType_LOG
    {
        public int POLICY_ID { get; set; }
        public string CUST_TYPE { get; set; }
    }

    public class FundType_RES
    {
        public bool status { get; set; }
        public FundType_Output output { get; set; }
        public string textError { get; set; }
    }

    public class FundType_Output
    {
        public List<FundType_Item> fundtype_ORDER_BUY_SELL { get; set; }
    }

    public class FundType_Item
    {
        public string FUND_TYPE { get; set; }
        public string VALUE { get; set; }
    }

    public class FundList_LOG
    {
        public int POLICY_ID { get; set; }
        public string USER_ID { get; set; }
        public string TRAN_MODE { get; set; }
        public string POLICY_STATUS { get; set; }
        public string GROUP_CODE { get; set; }
        public string CUST_TYPE { get; set; }
    }

    public class FundList_GetWeb_RES
    {
        public bool status { get; set; }
        public List<FundList_GetWeb> output { get; set; }
        public string ShowMapper { get; set; }
        public string textError { get; set; }
    }

    public class FundList_GetWeb
    {
        public string FUND_CODE { get; set; }
        public string FUND_TITLE { get; set; }
        public string FUND_TITLE_FACT { get; set; }
        public string FUND_SHO_DESC { get; set; }
        public string FUND_TYPE { get; set; }
        public string FUND_CATE_CODE { get; set; }
        public string FUND_CATE_DESC { get; set; }
        public int FUND_ORDER { get; set; }
        public string FUND_PERCENT { get; set; }
        public string FUND_PERCENTVALUE { get; set; }
        public string FUND_PRC_STAT { get; set; }
        public int FUND_SHEET_STATUS { get; set; }
        public string INV_TYPE { get; set; }
        public string NVDR_FUNDTYPE { get; set; }
    }
}
