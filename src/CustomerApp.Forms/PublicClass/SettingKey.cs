// Missing own type: the keys under which FundAllocationRP keeps the fund fact-sheet list and the fund picked in PopupFundList.
namespace CustomerApp.PublicClass
{
    public static class SettingKey
    {
        public const string FundFactSheetList = "FundFactSheetList", FundTemp = "FundTemp";
    }
}
