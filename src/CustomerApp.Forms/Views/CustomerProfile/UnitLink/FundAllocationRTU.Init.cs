/*
 * Loads a unit-linked policy's fund allocation into the FundAllocationRTU page. It posts the
 * encrypted policy number and customer id to a service, fills the fund picker from fundData, and
 * shows up to ten fund slots. The slots come from the RTU_Fund list the page already holds or,
 * when that list is empty, from the REGULAR allocation in the reply. For customers flagged
 * vulnerable, it then posts the RTU_Fund codes to a fact-sheet endpoint and hides the fact-sheet
 * marker of each fund the reply names. FlagRefresh and the loading popup bracket the whole load,
 * and SumAllFundDataAsync runs at the end of any load that throws no exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;

using FFImageLoading.Forms;

using Newtonsoft.Json;

using Plugin.Media;
using Plugin.Media.Abstractions;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationRTU : ContentPage
    {
        /// <summary>
        /// Declared async void, so callers cannot await it or observe its exceptions; every
        /// exception is caught below and shown as an alert instead.
        /// </summary>
        private async void Init_FundAllocationRTU(int policyID)
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Reset before the request so that a failed or empty reply leaves the page treated
                // as not vulnerable; it is set from the reply only when status is true and output
                // is present.
                VulnerabilityFlg = false;
                // FlagRefresh stays true for the whole load, including while the picker is filled
                // and its SelectedIndex set, and is cleared only in the finally block.
                FlagRefresh = true;
                // Greys out the first option's label and frame when RP_FLG is off; nothing here
                // sets them to another colour when the flag is on.
                if (!UlFlg.RP_FLG)
                {
                    Lb1.TextColor = Color.LightGray;
                    LbF1.BorderColor = Color.LightGray;
                }

                // Same treatment for the third option, driven by ATU_FLG.
                if (!UlFlg.ATU_FLG)
                {
                    Lb3.TextColor = Color.LightGray;
                    LbF3.BorderColor = Color.LightGray;
                }                

                // The policy number is sent encrypted through EncryptQueryString, while the
                // customer id is sent as held in UserId.MyProperty.
                var data1 = new { policyNumber = publicClassApi.EncryptQueryString(policyID.ToString()), customerGuId = UserId.MyProperty };
                var getResp = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/v2/GetCustomerFundAllocation", data1);
                // A reply that does not deserialize to an object throws here or at the status
                // check, and ends in the catch alert.
                FundAllocationModel_Res jssObj = JsonConvert.DeserializeObject<FundAllocationModel_Res>(getResp);

                // When status is false or output is null, no slots are shown, but
                // SumAllFundDataAsync still runs.
                if (jssObj.status)
                {
                    if (jssObj.output != null)
                    {                        
                        VulnerabilityFlg = jssObj.output.VulnerablePerson;
                        LbTitle.Text = jssObj.output.policyUNLType;
                        LbTitle2.Text = jssObj.output.policyText;

                        // Both slot-filling paths sit inside this check, so an empty fundData
                        // shows no fund slots even if RTU_Fund or REGULAR has entries.
                        if (jssObj.output.fundData != null && jssObj.output.fundData.Any())
                        {
                            fundData = jssObj.output.fundData;

                            foreach (var item in jssObj.output.fundData)
                            {
                                // Picker items follow fundData order, so the index 0 selected next
                                // is the first fund returned.
                                fundDataList.Items.Add(item.FUND_DISPLAY_V4);
                            }
                            fundDataList.SelectedIndex = 0;

                            // One-based slot counter shared by both paths below; slot n is shown
                            // by FundData_n_IsVisible.
                            int FundDataCount = 1;
                            // Funds already in RTU_Fund take priority; REGULAR from the reply is
                            // used only when RTU_Fund is null or empty.
                            if ((this.RTU_Fund != null) && (this.RTU_Fund.Any()))
                            {
                                foreach (var temp in RTU_Fund)
                                {                         

                                    var ULFund = temp;
                                    // Only ten slots exist: for an eleventh fund the counter
                                    // reaches 11, no case matches and that fund is not shown,
                                    // though it stays in RTU_Fund.
                                    switch (FundDataCount)
                                    {

                                        case 1:
                                            this.FundData_1_IsVisible(true, ULFund);
                                            break;
                                        case 2:
                                            this.FundData_2_IsVisible(true, ULFund);
                                            break;
                                        case 3:
                                            this.FundData_3_IsVisible(true, ULFund);
                                            break;
                                        case 4:
                                            this.FundData_4_IsVisible(true, ULFund);
                                            break;
                                        case 5:
                                            this.FundData_5_IsVisible(true, ULFund);
                                            break;
                                        case 6:
                                            this.FundData_6_IsVisible(true, ULFund);
                                            break;
                                        case 7:
                                            this.FundData_7_IsVisible(true, ULFund);
                                            break;
                                        case 8:
                                            this.FundData_8_IsVisible(true, ULFund);
                                            break;
                                        case 9:
                                            this.FundData_9_IsVisible(true, ULFund);
                                            break;
                                        case 10:
                                            this.FundData_10_IsVisible(true, ULFund);
                                            break;
                                    }

                                    FundDataCount++;
                                }                                

                                // The fact-sheet check runs only for vulnerable customers and only
                                // on the RTU_Fund path.
                                if (VulnerabilityFlg)
                                {
                                    List<string> fundCodeRTlist = new List<string>();
                                    foreach (var item in RTU_Fund)
                                    {
                                        // Each fund code is encrypted the same way as the policy
                                        // number before being sent.
                                        fundCodeRTlist.Add(publicClassApi.EncryptQueryString(item.FUND_CODE));
                                    }

                                    FundFactSheet_LOG log = new FundFactSheet_LOG()
                                    {

                                        NameId = UserId.MyProperty,
                                        Guid = UlFlg.GUID,
                                        FundCodeRT = fundCodeRTlist.ToArray()
                                    };

                                    var respFundsheet = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/Validate/FundFactSheetFile", log);
                                    FundFactSheetLog_RES jssObj2 = JsonConvert.DeserializeObject<FundFactSheetLog_RES>(respFundsheet);
                                    // If status is false, every fund keeps its current
                                    // FUND_SHEET_STATUS and marker.
                                    if (jssObj2.status)
                                    {
                                        if (jssObj2.output.FundCodeRT != null && jssObj2.output.FundCodeRT.Any())
                                        {
                                            foreach (var item in jssObj2.output.FundCodeRT)
                                            {
                                                // Position of the first RTU_Fund entry whose
                                                // FUND_CODE equals the returned code; FirstOrDefault
                                                // yields 0 both for a match at position 0 and for no
                                                // match at all.
                                                var index = this.RTU_Fund.Select((value, idx) => new { value, index = idx }).Where(x => x.value.FUND_CODE == item).Select(x => x.index).FirstOrDefault();
                                                // Separates those two cases: a code absent from
                                                // RTU_Fund with index 0 becomes -1, and the
                                                // assignment also sets index. With codes [A,B],
                                                // reply X gives -1, reply A gives 0 and reply B
                                                // gives 1.
                                                var NonSheetIndex = (!this.RTU_Fund.Select(s => s.FUND_CODE).Contains(item) && index == 0) ? index = -1 : index;
                                                if (NonSheetIndex != -1)
                                                {
                                                    RTU_Fund[index].FUND_SHEET_STATUS = false;

                                                    // The zero-based index maps to the one-based marker,
                                                    // so index 0 hides SLfundSheetFLG1; positions past 9
                                                    // clear the status but hide no marker.
                                                    switch (index)
                                                    {
                                                        case 0:
                                                            this.SLfundSheetFLG1.IsVisible = false;
                                                            break;
                                                        case 1:
                                                            this.SLfundSheetFLG2.IsVisible = false;
                                                            break;
                                                        case 2:
                                                            this.SLfundSheetFLG3.IsVisible = false;
                                                            break;
                                                        case 3:
                                                            this.SLfundSheetFLG4.IsVisible = false;
                                                            break;
                                                        case 4:
                                                            this.SLfundSheetFLG5.IsVisible = false;
                                                            break;
                                                        case 5:
                                                            this.SLfundSheetFLG6.IsVisible = false;
                                                            break;
                                                        case 6:
                                                            this.SLfundSheetFLG7.IsVisible = false;
                                                            break;
                                                        case 7:
                                                            this.SLfundSheetFLG8.IsVisible = false;
                                                            break;
                                                        case 8:
                                                            this.SLfundSheetFLG9.IsVisible = false;
                                                            break;
                                                        case 9:
                                                            this.SLfundSheetFLG10.IsVisible = false;
                                                            break;
                                                    }


                                                }
                                            }                                            
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The lookup below reads RTU_Fund, so it must be an existing empty
                                // list here; a null list throws into the catch alert.
                                if (jssObj.output.REGULAR != null && jssObj.output.REGULAR.Any())
                                {
                                    foreach (var item in jssObj.output.REGULAR)
                                    {
                                        // The title joins FUND_DISPLAY_V1 and FUND_TITLE with one
                                        // space, and an empty FACT_SHEET is stored as null.
                                        UL_Fund_Change change = new UL_Fund_Change() {
                                            FUND_CODE = item.FUND_CODE,
                                            FUND_TITLE = item.FUND_DISPLAY_V1 + " " + item.FUND_TITLE,
                                            PROPORTION = item.PROPORTION.ToString(),
                                            FUND_SHEET = !string.IsNullOrEmpty(item.FACT_SHEET) ? item.FACT_SHEET : null,
                                            FUND_RISK_LEVEL = item.FUND_RISK_LEVEL.ToString()
                                        };

                                        if (VulnerabilityFlg)
                                        {
                                            change.FUND_SHEET_STATUS = false;
                                        }

                                        // Replaces whatever status was set above. A code already
                                        // in RTU_Fund, meaning a repeat within REGULAR, copies the
                                        // status of the first entry with that code. A new code
                                        // gets false and is appended, so RTU_Fund keeps REGULAR
                                        // order.
                                        var checkMatch = RTU_Fund.Where(s => s.FUND_CODE == item.FUND_CODE).ToArray();
                                        if (checkMatch != null && checkMatch.Any())
                                        {
                                            change.FUND_SHEET_STATUS = checkMatch[0].FUND_SHEET_STATUS;
                                        }
                                        else
                                        {
                                            change.FUND_SHEET_STATUS = false;
                                            RTU_Fund.Add(change);
                                        }


                                        var ULFund = change;
                                        // Same ten-slot mapping as the RTU_Fund path; entries past
                                        // the tenth are added to RTU_Fund but not shown.
                                        switch (FundDataCount)
                                        {

                                            case 1:
                                                this.FundData_1_IsVisible(true, ULFund);
                                                break;
                                            case 2:
                                                this.FundData_2_IsVisible(true, ULFund);
                                                break;
                                            case 3:
                                                this.FundData_3_IsVisible(true, ULFund);
                                                break;
                                            case 4:
                                                this.FundData_4_IsVisible(true, ULFund);
                                                break;
                                            case 5:
                                                this.FundData_5_IsVisible(true, ULFund);
                                                break;
                                            case 6:
                                                this.FundData_6_IsVisible(true, ULFund);
                                                break;
                                            case 7:
                                                this.FundData_7_IsVisible(true, ULFund);
                                                break;
                                            case 8:
                                                this.FundData_8_IsVisible(true, ULFund);
                                                break;
                                            case 9:
                                                this.FundData_9_IsVisible(true, ULFund);
                                                break;
                                            case 10:
                                                this.FundData_10_IsVisible(true, ULFund);
                                                break;
                                        }

                                        FundDataCount++;
                                    }
                                }
                            }
                        }
                    }
                }

                // Not awaited; it runs after the slots are filled on every path that throws
                // nothing, including replies with status false.
                SumAllFundDataAsync();
            }
            catch (Exception err)
            {
                // The exception message is shown directly to the user; awaiting the alert keeps
                // the loading popup up until it is closed.
                await DisplayAlert("แจ้งเตือน", err.Message, "OK");
            }
            finally
            {
                // Cleared after the load whether it succeeded or threw.
                FlagRefresh = false;
                // The popup shown at the start is hidden on every exit, including after the error
                // alert is dismissed.
                await PopupExtension.HideLoading();
            }
        }
    }
}
