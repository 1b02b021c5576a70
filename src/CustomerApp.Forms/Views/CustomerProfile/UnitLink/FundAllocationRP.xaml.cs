/*
 * Loads a policy's fund allocation from a remote service, lists the funds with links to their fact
 * sheets, and lets the user add funds picked in a popup. GetData posts the policy number, copies
 * each returned fund into RP_Fund, and saves a matching UL_Fund_Change list as JSON under
 * SettingKey.FundFactSheetList. It then binds the list view and sets the labels. When a post-point
 * product returns no funds, it awaits UpdatePostFundFactSheet_LOG and builds rows from the logged
 * fact sheets instead. Tapping a row's fact-sheet area either fetches a PDF or opens a web view,
 * depending on VulnerabilityFlg and the row's FUND_SHEET_STATUS. AddFund reads the popup's choice
 * back through SettingKey.FundTemp and appends it to both RP_Fund and the stored list, so GetData
 * must have written that list first.
 */
using Acr.UserDialogs;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Plugin.Fingerprint.Abstractions;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FundAllocationRP : ContentPage
    {
        /// <summary>
        /// Handles a tap on a fund row's fact-sheet area; the tap parameter is the row's index in
        /// RP_Fund as a string. When VulnerabilityFlg is set, the first tap on a row marks it read
        /// and opens the web view, and later taps fetch the PDF. With the flag off, every tap
        /// fetches the PDF. Example: parameter "2", flag on, status false: SLfundSheetFLG3 is
        /// shown, the status becomes true and WebViewLanding is pushed. A second tap on the same
        /// row posts to FundFactSheetFile.
        /// </summary>
        private async void SLfundSheetFLGFinal_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The loading popup opens before any work, so every branch below, including the
                // catch, has to hide it again.
                await PopupExtension.ShowLoading();
                // Both casts throw InvalidCastException if the event is not a TappedEventArgs or
                // the parameter is not a string, and the catch turns that into an alert.
                var args = (TappedEventArgs)e;
                var param = (string)args.Parameter;
                string pos = "";
                // Shows the marker for the tapped row. Parameters "0" to "9" map to
                // SLfundSheetFLG1 to SLfundSheetFLG10, and any other index shows no marker.
                // GetData hides all ten markers first through PorttingFlagVisiable.
                if (VulnerabilityFlg)
                {
                    pos = param;
                    switch (pos)
                    {
                        case "0":
                            SLfundSheetFLG1.IsVisible = true;
                            break;
                        case "1":
                            SLfundSheetFLG2.IsVisible = true;
                            break;
                        case "2":
                            SLfundSheetFLG3.IsVisible = true;
                            break;
                        case "3":
                            SLfundSheetFLG4.IsVisible = true;
                            break;
                        case "4":
                            SLfundSheetFLG5.IsVisible = true;
                            break;
                        case "5":
                            SLfundSheetFLG6.IsVisible = true;
                            break;
                        case "6":
                            SLfundSheetFLG7.IsVisible = true;
                            break;
                        case "7":
                            SLfundSheetFLG8.IsVisible = true;
                            break;
                        case "8":
                            SLfundSheetFLG9.IsVisible = true;
                            break;
                        case "9":
                            SLfundSheetFLG10.IsVisible = true;
                            break;
                        default:
                            break;
                    }
                    pos = null;
                }
                // int.Parse throws on a non-numeric parameter, and an index past the end of
                // RP_Fund throws ArgumentOutOfRangeException; both reach the catch and show the
                // exception message. An empty FUND_SHEET means no fact sheet, so the not-found
                // alert is shown.
                if (!string.IsNullOrEmpty(RP_Fund[int.Parse(param)].FUND_SHEET))
                {
                    // The file is fetched directly when the vulnerability flow is off or this row
                    // was already opened once in this page's lifetime.
                    if (VulnerabilityFlg == false || RP_Fund[int.Parse(param)].FUND_SHEET_STATUS == true)
                    {
                        // The request body carries the fund code, encrypted with
                        // EncryptQueryString, and the current user id.
                        var items = new
                        {
                            CODE_FUND = publicClassApi.EncryptQueryString(RP_Fund[int.Parse(param)].FUND_CODE),
                            Cid_Person = UserId.MyProperty
                        };

                        var result = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/FundFactSheetFile", items);

                        FundFactSheet_Res fundFactSheetFile_Res = JsonConvert.DeserializeObject<FundFactSheet_Res>(result);
                        // A false status from the service shows the not-found alert instead of a
                        // preview.
                        if (fundFactSheetFile_Res.status)
                        {
                            // The stream wraps the returned bytes and is disposed only after the
                            // awaited preview returns. The status is set before the preview, so it
                            // stays true even if the preview throws.
                            using (var stream = new MemoryStream(fundFactSheetFile_Res.output.fileByte))
                            {
                                RP_Fund[int.Parse(param)].FUND_SHEET_STATUS = true;
                                await Utility.PDFPreview(fundFactSheetFile_Res.output.fileName, fundFactSheetFile_Res.output.contentType, stream, Plugin.XamarinFormsSaveOpenPDFPackage.PDFOpenContext.InApp);
                                await PopupExtension.HideLoading();
                            }
                        }
                        else
                        {
                            await PopupExtension.HideLoading();
                            await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล Fund Fact Sheet", "OK");
                        }
                    }
                    else
                    {
                        // Setting the status before navigating sends the next tap on this row down
                        // the direct-download branch above.
                        RP_Fund[int.Parse(param)].FUND_SHEET_STATUS = true;
                        await PopupExtension.HideLoading();
                        // The web view receives the fact-sheet URL, the user id, the encrypted
                        // fund code, an encrypted fixed tag and the session GUID, and it is pushed
                        // without animation.
                        await Navigation.PushAsync(new WebViewLanding(publicClassApi.URLFundFactSheet, UserId.MyProperty, publicClassApi.EncryptQueryString(RP_Fund[int.Parse(param)].FUND_CODE), publicClassApi.EncryptQueryString("BP"), UlFlg.GUID), false);
                    }
                }
                else
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล Fund Fact Sheet", "OK");
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a parse, cast, network or JSON error, closes the loading
                // popup and shows the exception text.
                await PopupExtension.HideLoading();
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Fetches and displays the fund allocation for one policy. It is async void, so callers
        /// cannot await it; every exception is caught here and shown as an alert after the loading
        /// popup is closed. It appends to RP_Fund rather than replacing it, so calling it twice
        /// without clearing the list duplicates the rows.
        /// </summary>
        private async void GetData(int policyID)
        {
            try
            {
                // Request fields: a fixed command and application name, today's local date as
                // year/month/day with slashes, and the channel and policy number, each passed
                // through EncryptQueryString.
                var items1 = new Dictionary<string, string>
            {
                { "Command","REQ"},
                { "Application","LORNEVIA"},
                { "TransactionDate",string.Format("{0:yyyy/MM/dd}",DateTime.Now) },
                { "Channel",publicClassApi.EncryptQueryString("SUP_JAVA")},
                { "PolicyNo",publicClassApi.EncryptQueryString(policyID.ToString())}};

                var result1 = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiJava, "fund/fundAllocation", items1);

                FundAllocationModel_Res fund_Res = JsonConvert.DeserializeObject<FundAllocationModel_Res>(result1);
                // errorCode true is treated as the success path here; false falls to the else
                // branch that hides the fund list.
                if (fund_Res.errorCode == true)
                {
                    {
                        // A null fundDatas array throws inside the loop setup and ends in the
                        // catch alert. Null entries inside the array are skipped.
                        FundDataModel[] Fund = fund_Res.responseBody.fundAllocation.fundDatas;
                        for (int i = 0; i < Fund.Length; i++)
                        {
                            if (Fund[i] != null)
                            {
                                FundDataModel FundDATA = Fund[i];
                                // Either branch copies the returned fund field by field into a new
                                // model. MINIMUM_FUNd is forced to "0" and FUND_SHEET_STATUS
                                // starts false, so with VulnerabilityFlg on, the first fact-sheet
                                // tap on each row goes to the web view.
                                if (UlFlg.productsPostpointdesc == "")
                                {
                                    RP_Fund.Add(new FundDataModel
                                    {
                                        FUND_SEQ = FundDATA.FUND_SEQ,
                                        FUND_CODE = FundDATA.FUND_CODE,
                                        FUND_NAME = FundDATA.FUND_NAME,
                                        NAV_PRICE = FundDATA.NAV_PRICE,
                                        FUND_TYPE = FundDATA.FUND_TYPE,
                                        DESCRIPTION = FundDATA.DESCRIPTION,
                                        RISK_RATE = FundDATA.RISK_RATE,
                                        PERCENT_REGULAR = FundDATA.PERCENT_REGULAR,
                                        PERCENT_ADDITION = FundDATA.PERCENT_ADDITION,
                                        MEMBER_FLAG = FundDATA.MEMBER_FLAG,
                                        SW_FLAG = FundDATA.SW_FLAG,
                                        WORK_SITE = FundDATA.WORK_SITE,
                                        INTEREST_RATE = FundDATA.INTEREST_RATE,
                                        INTEREST_DATE = FundDATA.INTEREST_DATE,
                                        AVERAGE_RETURN_RATE_INTERVAL1 = FundDATA.AVERAGE_RETURN_RATE_INTERVAL1,
                                        AVERAGE_RETURN_RATE_INTERNVAL2 = FundDATA.AVERAGE_RETURN_RATE_INTERNVAL2,
                                        AVERAGE_RETURN_RATE_INTERVAL3 = FundDATA.AVERAGE_RETURN_RATE_INTERVAL3,
                                        AVERAGE_RETURN_RATE_INTERVAL4 = FundDATA.AVERAGE_RETURN_RATE_INTERVAL4,
                                        ONE_YEAR_RETURN = FundDATA.ONE_YEAR_RETURN,
                                        ONE_YEAR_VOLATILITY = FundDATA.ONE_YEAR_VOLATILITY,
                                        THREE_YEAR_RETURN = FundDATA.THREE_YEAR_RETURN,
                                        THREE_YEAR_VOLATILITY = FundDATA.THREE_YEAR_VOLATILITY,
                                        FIVE_YEAR_RETURN = FundDATA.FIVE_YEAR_RETURN,
                                        FIVE_YEAR_VOLATILITY = FundDATA.FIVE_YEAR_VOLATILITY,
                                        FUND_MBR = FundDATA.FUND_MBR,
                                        INTEREST_RATE_FLAG = FundDATA.INTEREST_RATE_FLAG,
                                        VALUE_FUND = FundDATA.VALUE_FUND,
                                        TOTAL_DAY_FUND = FundDATA.TOTAL_DAY_FUND,
                                        FUND_COST = FundDATA.FUND_COST,
                                        FUND_DATE = FundDATA.FUND_DATE,
                                        MINIMUM_FUNd = "0",
                                        MINIMUM_ADD = FundDATA.MINIMUM_ADD,
                                        MINIMUM_SW = FundDATA.MINIMUM_SW,
                                        MINIMUM_UNIT = FundDATA.MINIMUM_UNIT,
                                        FUND_SHEET = FundDATA.FUND_SHEET,
                                        FUND_SHEET_TYPE = FundDATA.FUND_SHEET_TYPE,
                                        FUND_SHEET_STATUS = false
                                    });
                                }
                                else
                                {
                                    RP_Fund.Add(new FundDataModel
                                    {
                                        FUND_SEQ = FundDATA.FUND_SEQ,
                                        FUND_CODE = FundDATA.FUND_CODE,
                                        FUND_NAME = FundDATA.FUND_NAME,
                                        NAV_PRICE = FundDATA.NAV_PRICE,
                                        FUND_TYPE = FundDATA.FUND_TYPE,
                                        DESCRIPTION = FundDATA.DESCRIPTION,
                                        RISK_RATE = FundDATA.RISK_RATE,
                                        PERCENT_REGULAR = FundDATA.PERCENT_REGULAR,
                                        PERCENT_ADDITION = FundDATA.PERCENT_ADDITION,
                                        MEMBER_FLAG = FundDATA.MEMBER_FLAG,
                                        SW_FLAG = FundDATA.SW_FLAG,
                                        WORK_SITE = FundDATA.WORK_SITE,
                                        INTEREST_RATE = FundDATA.INTEREST_RATE,
                                        INTEREST_DATE = FundDATA.INTEREST_DATE,
                                        AVERAGE_RETURN_RATE_INTERVAL1 = FundDATA.AVERAGE_RETURN_RATE_INTERVAL1,
                                        AVERAGE_RETURN_RATE_INTERNVAL2 = FundDATA.AVERAGE_RETURN_RATE_INTERNVAL2,
                                        AVERAGE_RETURN_RATE_INTERVAL3 = FundDATA.AVERAGE_RETURN_RATE_INTERVAL3,
                                        AVERAGE_RETURN_RATE_INTERVAL4 = FundDATA.AVERAGE_RETURN_RATE_INTERVAL4,
                                        ONE_YEAR_RETURN = FundDATA.ONE_YEAR_RETURN,
                                        ONE_YEAR_VOLATILITY = FundDATA.ONE_YEAR_VOLATILITY,
                                        THREE_YEAR_RETURN = FundDATA.THREE_YEAR_RETURN,
                                        THREE_YEAR_VOLATILITY = FundDATA.THREE_YEAR_VOLATILITY,
                                        FIVE_YEAR_RETURN = FundDATA.FIVE_YEAR_RETURN,
                                        FIVE_YEAR_VOLATILITY = FundDATA.FIVE_YEAR_VOLATILITY,
                                        FUND_MBR = FundDATA.FUND_MBR,
                                        INTEREST_RATE_FLAG = FundDATA.INTEREST_RATE_FLAG,
                                        VALUE_FUND = FundDATA.VALUE_FUND,
                                        TOTAL_DAY_FUND = FundDATA.TOTAL_DAY_FUND,
                                        FUND_COST = FundDATA.FUND_COST,
                                        FUND_DATE = FundDATA.FUND_DATE,
                                        MINIMUM_FUNd = "0",
                                        MINIMUM_ADD = FundDATA.MINIMUM_ADD,
                                        MINIMUM_SW = FundDATA.MINIMUM_SW,
                                        MINIMUM_UNIT = FundDATA.MINIMUM_UNIT,
                                        FUND_SHEET = FundDATA.FUND_SHEET,
                                        FUND_SHEET_TYPE = FundDATA.FUND_SHEET_TYPE,
                                        FUND_SHEET_STATUS = false
                                    });
                                }
                            }
                        }
                    }

                    // Fallback for a post-point product when the service returned no usable funds.
                    // UpdatePostFundFactSheet_LOG fills FundFundFactSheetLog_RES only when
                    // VulnerabilityFlg is set; otherwise the loop reads whatever that field
                    // already holds.
                    if (UlFlg.productsPostpointdesc != "" && RP_Fund.Count == 0)
                    {
                        await UpdatePostFundFactSheet_LOG(UlFlg.GUID);

                        for (int i = 0; i < FundFundFactSheetLog_RES.output.fundFactSheets.Count(); i++)
                        {
                            // Builds a display-only row from the log entry. Only the code and name
                            // are carried over, FUND_SHEET holds the text form of isComplete, and
                            // FUND_SHEET_TYPE is "POST". Because FUND_SHEET is non-empty, the tap
                            // handler treats the row as having a fact sheet.
                            RP_Fund.Add(new FundDataModel
                            {
                                FUND_SEQ = null,
                                FUND_CODE = FundFundFactSheetLog_RES.output.fundFactSheets[i].mutualFundCode,
                                FUND_NAME = FundFundFactSheetLog_RES.output.fundFactSheets[i].mutualFundName,
                                NAV_PRICE = null,
                                FUND_TYPE = null,
                                DESCRIPTION = null,
                                RISK_RATE = null,
                                PERCENT_REGULAR = null,
                                PERCENT_ADDITION = null,
                                MEMBER_FLAG = null,
                                SW_FLAG = null,
                                WORK_SITE = null,
                                INTEREST_RATE = null,
                                INTEREST_DATE = null,
                                AVERAGE_RETURN_RATE_INTERVAL1 = null,
                                AVERAGE_RETURN_RATE_INTERNVAL2 = null,
                                AVERAGE_RETURN_RATE_INTERVAL3 = null,
                                AVERAGE_RETURN_RATE_INTERVAL4 = null,
                                ONE_YEAR_RETURN = null,
                                ONE_YEAR_VOLATILITY = null,
                                THREE_YEAR_RETURN = null,
                                THREE_YEAR_VOLATILITY = null,
                                FIVE_YEAR_RETURN = null,
                                FIVE_YEAR_VOLATILITY = null,
                                FUND_MBR = null,
                                INTEREST_RATE_FLAG = null,
                                VALUE_FUND = null,
                                TOTAL_DAY_FUND = null,
                                FUND_COST = null,
                                FUND_DATE = null,
                                MINIMUM_FUNd = null,
                                MINIMUM_ADD = null,
                                MINIMUM_SW = null,
                                MINIMUM_UNIT = null,
                                FUND_SHEET = FundFundFactSheetLog_RES.output.fundFactSheets[i].isComplete.ToString(),
                                FUND_SHEET_TYPE = "POST",
                                FUND_SHEET_STATUS = false
                            });
                        }
                    }

                    // Mirrors every row, returned or fallback, into the change list that AddFund
                    // later reads back and extends. Percent comes from PERCENT_ADDITION,
                    // Unit_Remain from FUND_MBR, IL_Type_Id from FUND_TYPE, and the two
                    // IL_Type_Text fields from FUND_SHEET and FUND_SHEET_TYPE.
                    List<UL_Fund_Change> T_UL_Fund_Change = new List<UL_Fund_Change>();
                    foreach (var shareitem in RP_Fund)
                    {
                        T_UL_Fund_Change.Add(new UL_Fund_Change
                        {
                            Policy_Id = UlFlg.policyId,
                            Fund_Code = shareitem.FUND_CODE,
                            Fund_Name = shareitem.FUND_NAME,
                            Fund_Flag = "",
                            Percent = shareitem.PERCENT_ADDITION,
                            Unit_Amount = "",
                            Nav_Price = shareitem.NAV_PRICE,
                            Unit_Remain = shareitem.FUND_MBR,
                            Guid = UlFlg.GUID,
                            IL_Type_Id = shareitem.FUND_TYPE,
                            IL_Type_Text = shareitem.FUND_SHEET,
                            IL_Type_Text_TH = shareitem.FUND_SHEET_TYPE
                        });
                    }

                    // Any earlier list is removed and replaced, so the stored list always starts
                    // from this load's rows rather than accumulating across loads.
                    var hasFundFactSheets = CrossSettings.Current.GetValueOrDefault(SettingKey.FundFactSheetList, default(string));
                    if (hasFundFactSheets != null)
                    {
                        CrossSettings.Current.Remove(SettingKey.FundFactSheetList);
                    }
                    CrossSettings.Current.AddOrUpdateValue(SettingKey.FundFactSheetList, JsonConvert.SerializeObject(T_UL_Fund_Change));

                    // The investment-amount caption is shown only when a deposit amount is set.
                    if (string.IsNullOrEmpty(UlFlg.depositAmount))
                    {
                        Lbfundbly.IsVisible = false;
                    }
                    else
                    {
                        Lbfundbly.IsVisible = true;
                        Lbfundbly.Text = "ยอดที่ต้องการลงทุน";
                    }
                    //Porting VulnerabilityFlag
                    if (VulnerabilityFlg)
                    {
                        // All ten read markers start hidden; the tap handler reveals them one row
                        // at a time.
                        PorttingFlagVisiable();
                    }

                    // The list view is bound to the same RP_Fund instance that AddFund and the tap
                    // handler change later.
                    ListView.ItemsSource = RP_Fund;
                    ListView.HasUnevenRows = true;
                    BoxView.Color = Color.FromHex("#FF8ABE26");
                    BoxView_no.Color = Color.FromHex("#FF8ABE26");

                    // The intro label is shown only when showIntro equals "INT"; otherwise it
                    // keeps its current state.
                    if (fund_Res.responseBody.fundAllocation.showIntro == "INT")
                    {
                        LbIntro.IsVisible = true;
                        LbIntro.Text = fund_Res.responseBody.fundAllocation.explanation1;
                    }

                    // Three cases. A penalty amount of "0" without a post-point description hides
                    // the military label and loads both AFR sections. A post-point description
                    // hides the three fund captions and sets the military label from
                    // checkRouteSalePoint13. Anything else simply shows the military label.
                    if (fund_Res.responseBody.fundAllocation.pnalAmt == "0" && string.IsNullOrEmpty(UlFlg.postpointdesc))
                    {
                        lbPnlMilitary.IsVisible = false;
                        LoadListAFRData(fund_Res.responseBody.fundAllocation.fundAFRDatas, true, true);
                    }
                    else if (!string.IsNullOrEmpty(UlFlg.postpointdesc))
                    {
                        Lbfundbly.IsVisible = false;
                        Lbfund.IsVisible = false;
                        Lbfundbold.IsVisible = false;
                        // An empty route value or "16" hides the label. "12" and "15" each pick
                        // their own message, and any other value gets the third message.
                        if (!string.IsNullOrEmpty(UlFlg.checkRouteSalePoint13))
                        {
                            if (UlFlg.checkRouteSalePoint13 == "16")
                            {
                                lbPnlMilitary.IsVisible = false;
                            }
                            else
                            {
                                lbPnlMilitary.IsVisible = true;
                                if (UlFlg.checkRouteSalePoint13 == "12")
                                {
                                    lbPnlMilitary.Text = "* ต่ำกว่า 50 กอง ราคาต่อกอง 0.01 บาท เพิ่มเติม ราคาต่อกอง 10 บาท";
                                }
                                else if (UlFlg.checkRouteSalePoint13 == "15")
                                {
                                    lbPnlMilitary.Text = "* ต่ำกว่า 10 กอง ราคาต่อกอง 0.01 บาท เพิ่มเติม ราคาต่อกอง 10 บาท";
                                }
                                else
                                {
                                    lbPnlMilitary.Text = "* ราคาต่อกอง ๐.๐๐๑ บาท";
                                }
                            }
                        }
                        else
                        {
                            lbPnlMilitary.IsVisible = false;
                        }
                        // Passing null makes LoadListAFRData return without touching any label, so
                        // this call leaves the AFR totals as they are.
                        LoadListAFRData(null, true, false);
                    }
                    else
                    {
                        lbPnlMilitary.IsVisible = true;
                    }
                }
                else
                {

                    // Failure path: the post-point label logic matches the success branch, then
                    // the fund list, intro and every total and fee label are hidden. lbPnlMilitary
                    // keeps whatever visibility and text the block above gave it.
                    if (!string.IsNullOrEmpty(UlFlg.postpointdesc))
                    {
                        Lbfundbly.IsVisible = false;
                        Lbfund.IsVisible = false;
                        Lbfundbold.IsVisible = false;
                        if (!string.IsNullOrEmpty(UlFlg.checkRouteSalePoint13))
                        {
                            if (UlFlg.checkRouteSalePoint13 == "16")
                            {
                                lbPnlMilitary.IsVisible = false;
                            }
                            else
                            {
                                lbPnlMilitary.IsVisible = true;
                                if (UlFlg.checkRouteSalePoint13 == "12")
                                {
                                    lbPnlMilitary.Text = "* ต่ำกว่า 50 กอง ราคาต่อกอง 0.01 บาท เพิ่มเติม ราคาต่อกอง 10 บาท";
                                }
                                else if (UlFlg.checkRouteSalePoint13 == "15")
                                {
                                    lbPnlMilitary.Text = "* ต่ำกว่า 10 กอง ราคาต่อกอง 0.01 บาท เพิ่มเติม ราคาต่อกอง 10 บาท";
                                }
                                else
                                {
                                    lbPnlMilitary.Text = "* ราคาต่อกอง ๐.๐๐๑ บาท";
                                }
                            }
                        }
                        else
                        {
                            lbPnlMilitary.IsVisible = false;
                        }
                        LoadListAFRData(null, true, false);
                    }
                    BoxView.Color = Color.FromHex("#FF8ABE26");
                    BoxView_no.Color = Color.FromHex("#FF8ABE26");
                    LbIntro.IsVisible = false;
                    LbIntro.Text = "";
                    ListView.IsVisible = false;
                    Lbfundbly.IsVisible = false;
                    Lbfund.IsVisible = false;
                    Lbfundbold.IsVisible = false;
                    LbPnlTotal.IsVisible = false;
                    LbPnlTotalBold.IsVisible = false;
                    lbFeeMilitary.IsVisible = false;
                    LbFeeTotal.IsVisible = false;
                    LbFeeTotalBold.IsVisible = false;
                }
                // The loading popup is closed only after the labels are set, on both the success
                // and failure paths.
                await PopupExtension.HideLoading();
            }
            catch (Exception ex)
            {
                await PopupExtension.HideLoading();
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }

        }

        /// <summary>
        /// Posts a fact-sheet log entry of type "New" keyed by the POS job id; it does nothing
        /// unless VulnerabilityFlg is set. It is async void with no handler of its own, and the
        /// parsed reply is stored in FundFactSheet_LOG.
        /// </summary>
        async void UpdateFundFactSheet_LOG(string GUID)
        {
            if (VulnerabilityFlg)
            {
                {
                    var items = new Dictionary<string, string> {
                    {"name", UserId.MyProperty},
                    {"telNo", UserPhone.MyProperty},
                    {"docNo", UlFlg.POSJOBID },
                    {"typeDoc", "New"},
                    {"GUID", GUID},
                    {"SAThailandId", UlFlg.AppointfaID.Trim() },
                    {"SAFinancialplanningLicenseId", UlFlg.perSaFinancialLicense.Trim() },
                    {"Idcard", UserId.MyProperty}
                };

                    var post = await publicClassApi.PostDataApiAsyncNoAuth2(publicClassApi.UrlApiHappyServiceNoauth, "lornevia/FundFactSheet_Log", items);
                    FundFactSheet_LOG = JsonConvert.DeserializeObject<FundFactSheet_LOG>(post);
                }
            }
        }

        /// <summary>
        /// Logs a fact-sheet entry of type "Old" keyed by the post-point description. It returns a
        /// Task so GetData can await it before reading the result. The same reply is parsed twice:
        /// once into FundFactSheet_LOG and once into FundFundFactSheetLog_RES, whose fundFactSheets
        /// list GetData turns into rows.
        /// </summary>
        async Task UpdatePostFundFactSheet_LOG(string GUID)
        {
            if (VulnerabilityFlg)
            {
                {
                    var items = new Dictionary<string, string> {
                    {"name", UserId.MyProperty},
                    {"telNo", UserPhone.MyProperty},
                    {"docNo", UlFlg.postpointdesc },
                    {"typeDoc", "Old"},
                    {"GUID", GUID},
                    {"SAThailandId", UlFlg.AppointfaID.Trim() },
                    {"SAFinancialplanningLicenseId", UlFlg.perSaFinancialLicense.Trim() },
                    {"Idcard", UserId.MyProperty}
                };

                    var post = await publicClassApi.PostDataApiAsyncNoAuth2(publicClassApi.UrlApiHappyServiceNoauth, "lornevia/FundFactSheet_Log", items);
                    FundFactSheet_LOG = JsonConvert.DeserializeObject<FundFactSheet_LOG>(post);
                    FundFundFactSheetLog_RES = JsonConvert.DeserializeObject<FundFactSheetLog_RES>(post);
                }
            }
        }

        /// <summary>
        /// Fills the percentage total labels from the AFR rows. A null array changes nothing. In
        /// each enabled section, the last non-null entry whose checked columns are all non-empty is
        /// the one used. Example: entries [A complete, null, B complete] select B. checkFX is
        /// shared by both sections, so once the first section finds a row, the second section's
        /// "nothing found" hiding no longer runs.
        /// </summary>
        void LoadListAFRData(AFRData[] aFRDatas, bool pnl, bool fee)
        {
            int checkFX = 0;
            if (aFRDatas != null)
            {
                if (pnl == true)
                {
                    // The chosen row is reset before the scan so an earlier call's row is not
                    // reused when this array has no complete entry.
                    new_aFRData_PNL = null;
                    foreach (var AFRData1 in aFRDatas)
                    {
                        if (AFRData1 != null)
                        {
                            if (!string.IsNullOrEmpty(AFRData1.columnROP0464)
                                && !string.IsNullOrEmpty(AFRData1.columnROP0722)
                                && !string.IsNullOrEmpty(AFRData1.columnROP1237)
                                && !string.IsNullOrEmpty(AFRData1.columnROP0464))
                            {
                                new_aFRData_PNL = AFRData1;
                                checkFX = 1;
                            }
                        }
                    }


                    // When no complete entry exists, the penalty caption and its totals are
                    // hidden.
                    if (checkFX == 0)
                    {
                        lbPnlMilitary.IsVisible = false;
                        LbPnlTotal.IsVisible = false;
                        LbPnlTotalBold.IsVisible = false;
                    }



                    if (new_aFRData_PNL != null)
                    {
                        if (!string.IsNullOrEmpty(new_aFRData_PNL.columnROP0464))
                        {
                            AFRData1_1f += new_aFRData_PNL.columnROP0464;
                        }

                        if (!string.IsNullOrEmpty(new_aFRData_PNL.columnROP0722))
                        {
                            AFRData1_2f += new_aFRData_PNL.columnROP0722;
                        }

                        if (!string.IsNullOrEmpty(new_aFRData_PNL.columnROP1237))
                        {
                            AFRData1_3f += new_aFRData_PNL.columnROP1237;
                        }

                        if (!string.IsNullOrEmpty(new_aFRData_PNL.columnROP0464))
                        {
                            AFRData1_4f += new_aFRData_PNL.columnROP0464;
                        }

                        // The four penalty labels show the values held in AFRData1_1f to
                        // AFRData1_4f with a percent sign appended. They are written before the
                        // fee section reuses those same fields.
                        LbPlntotal1.Text = AFRData1_1f + "%";
                        LbPlntotal2.Text = AFRData1_2f + "%";
                        LbPlntotal3.Text = AFRData1_3f + "%";
                        LbPlntotal4.Text = AFRData1_4f + "%";
                    }
                }

                // The fee section scans the same array again. Here a null entry also hides the fee
                // totals, even if a later entry is selected.
                if (fee == true)
                {
                    new_aFRData_FEE = null;
                    foreach (var AFRData1 in aFRDatas)
                    {
                        if (AFRData1 != null)
                        {
                            if (!string.IsNullOrEmpty(AFRData1.columnROP0464)
                                && !string.IsNullOrEmpty(AFRData1.columnROP0722)
                                && !string.IsNullOrEmpty(AFRData1.columnROP1237)
                                && !string.IsNullOrEmpty(AFRData1.columnROP0464))
                            {
                                new_aFRData_FEE = AFRData1;
                                checkFX = 1;
                            }
                        }
                        else
                        {
                            LbFeeTotal.IsVisible = false;
                            LbFeeTotalBold.IsVisible = false;
                        }
                    }

                    if (checkFX == 0)
                    {
                        lbFeeMilitary.IsVisible = false;
                        LbFeeTotal.IsVisible = false;
                        LbFeeTotalBold.IsVisible = false;
                    }



                    // The fee section assigns the shared AFRData1_*f fields outright, then shows
                    // them with a percent sign in the fee labels.
                    if (new_aFRData_FEE != null)
                    {
                        if (!string.IsNullOrEmpty(new_aFRData_FEE.columnROP0464))
                        {
                            AFRData1_1f = new_aFRData_FEE.columnROP0464;
                        }

                        if (!string.IsNullOrEmpty(new_aFRData_FEE.columnROP0722))
                        {
                            AFRData1_2f = new_aFRData_FEE.columnROP0722;
                        }

                        if (!string.IsNullOrEmpty(new_aFRData_FEE.columnROP1237))
                        {
                            AFRData1_3f = new_aFRData_FEE.columnROP1237;
                        }

                        if (!string.IsNullOrEmpty(new_aFRData_FEE.columnROP0464))
                        {
                            AFRData1_4f = new_aFRData_FEE.columnROP0464;
                        }

                        LbFeetotal1.Text = AFRData1_1f + "%";
                        LbFeetotal2.Text = AFRData1_2f + "%";
                        LbFeetotal3.Text = AFRData1_3f + "%";
                        LbFeetotal4.Text = AFRData1_4f + "%";
                    }
                }
            }
        }

        /// <summary>
        /// Adds a fund chosen by the user. On the first call while CheckAnyRecord is true, the
        /// stored fund list is replaced by one fixed entry, and the flag is cleared so that happens
        /// only once. The method then checks the fund entry field, rejects a repeat selection, and
        /// opens PopupFundList. The popup's Disappearing handler writes the chosen fund back into
        /// RP_Fund and the stored list.
        /// </summary>
        private async void AddFund()
        {

            if (CheckAnyRecord == true)
            {
                // The fixed entry carries a preset fund code, name, NAV price, type "ST", a
                // fact-sheet address and type "POST"; it replaces whatever list GetData stored.
                UL_Fund_Change[] UL_Fund_Change = new UL_Fund_Change[1];
                UL_Fund_Change u1 = new UL_Fund_Change();
                u1.Policy_Id = UlFlg.policyId;
                u1.Fund_Code = "B-CLSF";
                u1.Fund_Name = "กองทุนเปิดบัวหลวงตราสารหนี้ระยะสั้น (เพื่อการบำเหน็จ/บำนาญ กบข.) (กอง กบข.)";
                u1.Fund_Flag = "";
                u1.Percent = null;
                u1.Unit_Amount = null;
                u1.Nav_Price = "10.0000";
                u1.Unit_Remain = null;
                u1.Guid = UlFlg.GUID;
                u1.IL_Type_Id = "ST";
                u1.IL_Type_Text = "http://203.0.113.10/documentdms/FundRP/files/649a9d37-8da2-45b6-adc8-fd9449748f80.pdf";
                u1.IL_Type_Text_TH = "POST";
                u1.MINIMUM_UNIT = null;
                u1.MINIMUM_FUNd = null;
                u1.MINIMUM_ADD = null;
                u1.MINIMUM_SW = null;

                UL_Fund_Change[0] = u1;

                var hasFundFactSheets = CrossSettings.Current.GetValueOrDefault(SettingKey.FundFactSheetList, default(string));
                if (hasFundFactSheets != null)
                {
                    CrossSettings.Current.Remove(SettingKey.FundFactSheetList);
                }
                CrossSettings.Current.AddOrUpdateValue(SettingKey.FundFactSheetList, JsonConvert.SerializeObject(UL_Fund_Change));
                CheckAnyRecord = false;
            }

            // A null or whitespace-only entry field shows the "choose a fund type" alert instead
            // of opening the popup.
            if (EntrySaleFund.Text != null)
            {

                if (!string.IsNullOrEmpty(EntrySaleFund.Text.Trim()))
                {
                    // The field is treated as a ", "-separated list and compared exactly with
                    // copySaleFund. Example: text "A, B" with copySaleFund "B" gives j = 1, so the
                    // field is cleared and the already-chosen alert is shown.
                    string[] CheckDuppilcate = EntrySaleFund.Text.Split(new[] { ", " }, StringSplitOptions.None);
                    int j = 0;
                    foreach (string words in CheckDuppilcate)
                    {
                        if (words == copySaleFund)
                        {
                            j++;
                        }
                    }

                    if (j == 1)
                    {
                        EntrySaleFund.Text = null;
                        copySaleFund = null;
                        await UserDialogs.Instance.AlertAsync("ท่านเลือกลงทุนกองทุนดังกล่าวรายการนี้ไปแล้ว", publicClassApi.TITLE_TXT, "ปิด");
                    }
                    else
                    {
                        // The popup receives the trimmed field text, the policy id, the fund list
                        // IL_FundUL, the post-point product description and expStr.
                        var ii = new PopupFundList(EntrySaleFund.Text.Trim(), UlFlg.policyId, true, IL_FundUL, UlFlg.productsPostpointdesc, UlFlg.expStr, true);
                        await PopupNavigation.Instance.PushAsync(ii);
                        FundUlSele.Text = "";
                        // The handler runs when the popup closes. The popup is expected to leave a
                        // ';'-separated record in SettingKey.FundTemp with at least twelve fields,
                        // read by position as id, name, percent, product code, minimum unit,
                        // minimum switch, minimum add, minimum fund, product type, sheet URL,
                        // sheet source and RP flag.
                        ii.Disappearing += (sender3, e3) =>
                        {
                            string[] FundData = CrossSettings.Current.GetValueOrDefault(SettingKey.FundTemp, default(string)).Split(';');
                            string varid = FundData[0];
                            string varName = FundData[1];
                            string varFundPercent = FundData[2];
                            string varprodCode = FundData[3];
                            string varMinUnit = FundData[4];
                            string varMinSW = FundData[5];
                            string varMinAdd = FundData[6];
                            string varMinFund = FundData[7];
                            string varprodType = FundData[8];
                            string varsheetUrl = FundData[9];
                            string varshareFrom = FundData[10];
                            string varrpFlag = FundData[11];

                            // FundTemp is removed right after reading, so a later close cannot
                            // pick up this same selection again.
                            CrossSettings.Current.Remove(SettingKey.FundTemp);
                            // An empty id means nothing was chosen: no row is added, but the entry
                            // field and copySaleFund are still cleared below.
                            if (!string.IsNullOrEmpty(varid))
                            {
                                // The new row starts with Flag true and carries the popup's
                                // percent, minimums, sheet URL, sheet source and RP flag. The
                                // other display fields are empty strings, not null.
                                RP_Fund.Add(new FundDataModel()
                                {
                                    FUND_SEQ = "1",
                                    FUND_CODE = varid,
                                    FUND_NAME = varName,
                                    NAV_PRICE = "",
                                    FUND_TYPE = varprodType,
                                    DESCRIPTION = "",
                                    RISK_RATE = "",
                                    PERCENT_REGULAR = "",
                                    PERCENT_ADDITION = varFundPercent,
                                    MEMBER_FLAG = "",
                                    SW_FLAG = "",
                                    WORK_SITE = "",
                                    INTEREST_RATE = "",
                                    INTEREST_DATE = "",
                                    AVERAGE_RETURN_RATE_INTERVAL1 = "",
                                    AVERAGE_RETURN_RATE_INTERNVAL2 = "",
                                    AVERAGE_RETURN_RATE_INTERVAL3 = "",
                                    AVERAGE_RETURN_RATE_INTERVAL4 = "",
                                    ONE_YEAR_RETURN = "",
                                    ONE_YEAR_VOLATILITY = "",
                                    THREE_YEAR_RETURN = "",
                                    THREE_YEAR_VOLATILITY = "",
                                    FIVE_YEAR_RETURN = "",
                                    FIVE_YEAR_VOLATILITY = "",
                                    FUND_MBR = "",
                                    INTEREST_RATE_FLAG = "",
                                    VALUE_FUND = "",
                                    TOTAL_DAY_FUND = "",
                                    FUND_COST = "",
                                    FUND_DATE = "",
                                    MINIMUM_FUNd = varMinFund,
                                    MINIMUM_ADD = varMinAdd,
                                    MINIMUM_SW = varMinSW,
                                    MINIMUM_UNIT = varMinUnit,
                                    FUND_SHEET = varsheetUrl,
                                    FUND_SHEET_TYPE = varshareFrom,
                                    Flag = true,
                                    RP_FLAG = varrpFlag

                                });

                                // Read-modify-write of the stored list: the existing JSON, if any,
                                // is loaded, the new fund is appended and the list is saved again.
                                // Earlier entries, including the fixed entry or GetData's rows,
                                // are kept.
                                List<UL_Fund_Change> T_UL_Fund_Change = new List<UL_Fund_Change>();
                                string check_old = CrossSettings.Current.GetValueOrDefault(SettingKey.FundFactSheetList, default(string));
                                if (check_old != null)
                                {
                                    T_UL_Fund_Change = JsonConvert.DeserializeObject<List<UL_Fund_Change>>(check_old);
                                }

                                CrossSettings.Current.Remove(SettingKey.FundFactSheetList);

                                // The stored entry uses a fixed NAV price of "10.0000". IL_Type_Id
                                // takes the product code, while the row above takes the product
                                // type as FUND_TYPE.
                                T_UL_Fund_Change.Add(new UL_Fund_Change
                                {
                                    Policy_Id = UlFlg.policyId,
                                    Fund_Code = varid,
                                    Fund_Name = varName,
                                    Fund_Flag = "",
                                    Percent = varFundPercent,
                                    Unit_Amount = "",
                                    Nav_Price = "10.0000",
                                    Unit_Remain = "",
                                    Guid = UlFlg.GUID,
                                    IL_Type_Id = varprodCode,
                                    IL_Type_Text = varsheetUrl,
                                    IL_Type_Text_TH = varshareFrom,
                                    MINIMUM_UNIT = varMinUnit,
                                    MINIMUM_FUNd = varMinFund,
                                    MINIMUM_ADD = varMinAdd,
                                    MINIMUM_SW = varMinSW,
                                    rpFlag = varrpFlag
                                });


                                FundUlSele.Text = "";

                                CrossSettings.Current.AddOrUpdateValue(SettingKey.FundFactSheetList, JsonConvert.SerializeObject(T_UL_Fund_Change));
                                // For a post-point product with expStr "C", every row's Flag is
                                // recomputed. A row is flagged only if its code appears in
                                // UlFlg.FUND or is the new id. Example: FUND "F1;F2" and new id
                                // "F3" give the list F1, F2, F3; rows with those codes get true
                                // and all others false.
                                if (UlFlg.productsPostpointdesc != "" && UlFlg.expStr == "C")
                                {
                                    for (int c = 0; c <= RP_Fund.Count - 1; c++)
                                    {
                                        if ((UlFlg.FUND + ";" + varid).Split(';').Contains(RP_Fund[c].FUND_CODE))
                                        {
                                            RP_Fund[c].Flag = true;
                                        }
                                        else
                                        {
                                            RP_Fund[c].Flag = false;
                                        }
                                    }
                                }

                                // The same list instance is bound again and the list view is
                                // shown, since the failure path of GetData may have hidden it.
                                ListView.ItemsSource = RP_Fund;
                                ListView.HasUnevenRows = true;
                                ListView.IsVisible = true;
                            }
                            EntrySaleFund.Text = null;
                            copySaleFund = null;
                        };

                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("กรุณาเลือกประเภทกองทุน", publicClassApi.TITLE_TXT, "ปิด");
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("กรุณาเลือกประเภทกองทุน", publicClassApi.TITLE_TXT, "ปิด");
            }

            // The close button is hidden on every path. On the popup path this runs as soon as the
            // popup has been pushed, before the user has picked anything.
            btclose.IsVisible = false;

        }

        /// <summary>
        /// Hides all ten read markers. GetData calls it when VulnerabilityFlg is set, so the tap
        /// handler can then reveal them one by one.
        /// </summary>
        void PorttingFlagVisiable()
        {
            SLfundSheetFLG1.IsVisible = false;
            SLfundSheetFLG2.IsVisible = false;
            SLfundSheetFLG3.IsVisible = false;
            SLfundSheetFLG4.IsVisible = false;
            SLfundSheetFLG5.IsVisible = false;
            SLfundSheetFLG6.IsVisible = false;
            SLfundSheetFLG7.IsVisible = false;
            SLfundSheetFLG8.IsVisible = false;
            SLfundSheetFLG9.IsVisible = false;
            SLfundSheetFLG10.IsVisible = false;
        }
    }
}
