/*
 * Code-behind for a page where the user splits an investment across up to ten fund rows, each with
 * a name label, a percentage entry and a fact-sheet marker. Refresh binds the fund catalogue to
 * ten fundData controls and loads the policy's current funds, showing one row per returned fund.
 * It then lays any proportions already held in UlFlg over the entries. NextButton_Clicked checks
 * that the entries total 100 and that ATU_Fund meets the minimum and fact-sheet rules, then either
 * asks the service to confirm the fact sheets or opens FundAllocationSummary with the same UlFlg
 * object. SumAllFundDataAsync writes the running total of the ten entries to LbSumAll.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{

    public partial class FundAllocationATU : ContentPage
    {
        /// <summary>
        /// Handles the Next action. FlagClick is a re-entry guard: it is cleared before the first
        /// await, so a second tap while the loading popup, alerts or network call are pending does
        /// nothing. It is set back to true at the end of the block or in the catch.
        /// </summary>
        async void NextButton_Clicked()
        {
            try
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    // The loading popup stays up through every alert and the network call below,
                    // and is hidden in the finally block.
                    await PopupExtension.ShowLoading();
                    // All ten entries are parsed, including hidden rows, which the
                    // FundData_N_IsVisible methods set to "0". An empty or non-numeric entry makes
                    // double.Parse throw; the catch below then shows the exception message.
                    // Example: 40, 30, 30 and seven zeros give exactly 100.
                    double sum = double.Parse(Entry1.Text) + double.Parse(Entry2.Text) + double.Parse(Entry3.Text) + double.Parse(Entry4.Text) + double.Parse(Entry5.Text) +
                        double.Parse(Entry6.Text) + double.Parse(Entry7.Text) + double.Parse(Entry8.Text) + double.Parse(Entry9.Text) + double.Parse(Entry10.Text);

                    // Exact comparison with 100. When it fails, only the alert is shown and
                    // FlagClick is restored at the end of the block.
                    if (sum != 100)
                    {
                        await DisplayAlert("แจ้งเตือน", "การจัดสรรสัดส่วนการลงทุนของแต่ละกองทุน รวมแล้วจะต้องเท่ากับร้อยละ 100", "OK");
                    }
                    else
                    {
                        // Counts the funds whose FUND_SHEET_STATUS is false, but only when
                        // VulnerabilityFlg is set. Otherwise the count stays 0 and this check
                        // cannot block.
                        int checkVulnerabilityFlg = 0;
                        if(VulnerabilityFlg)
                            checkVulnerabilityFlg = ATU_Fund.Where(w => !w.FUND_SHEET_STATUS).Count();


                        // Uses the PROPORTION strings held in ATU_Fund, not the entry texts, so
                        // the minimum-5 rule applies to whatever values that list holds now. A
                        // PROPORTION that cannot be parsed throws into the catch. Example:
                        // proportions 96 and 4 sum to 100, but 4 is below 5, so checkProportion is
                        // 1.
                        int checkProportion = ATU_Fund.Where(w => double.Parse(w.PROPORTION) < 5).Count();

                        // The fact-sheet check is tested before the minimum-percentage check, so
                        // each tap shows at most one of the two alerts.
                        if (checkVulnerabilityFlg > 0)
                        {
                            await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ให้ครบทุกรายการ ก่อนดำเนินการต่อไป", "OK");

                        }
                        else if (checkProportion > 0)
                        {
                            await DisplayAlert("แจ้งเตือน", "จำนวนร้อยละที่ต้องการลงทุนต้องไม่ต่ำกว่าร้อยละ 5", "OK");
                        }
                        else
                        {
                            // With VulnerabilityFlg set, the server's reply decides whether
                            // navigation happens. Without it, the else branch navigates directly.
                            if (VulnerabilityFlg) {
                                var fundCodeList = new List<string>();
                                // Each FUND_CODE goes through EncryptQueryString before it is
                                // sent, in ATU_Fund order.
                                foreach (var items in ATU_Fund)
                                {
                                    fundCodeList.Add(publicClassApi.EncryptQueryString(items.FUND_CODE));
                                }

                                // UlFlg.ATU_Fund is written before the request, so the array is
                                // kept even when the server does not allow navigation. Refresh
                                // later reads it to refill the entries.
                                UlFlg.ATU_Fund = ATU_Fund.ToArray();

                                // The request body carries the user id from UserId.MyProperty, the
                                // GUID held in UlFlg and the encoded fund codes.
                                var factSheet_LOG = new FundFactSheet_LOG();
                                factSheet_LOG.NameId = UserId.MyProperty;
                                factSheet_LOG.Guid = UlFlg.GUID;
                                factSheet_LOG.FundCodeAT = fundCodeList.ToArray();

                                // The raw response string from the FundFactSheetFile endpoint of
                                // UrlApiHappyService is deserialized into FundFactSheetLog_RES on
                                // the next line.
                                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/Validate/FundFactSheetFile", factSheet_LOG);

                                var factSheetLog_RES = JsonConvert.DeserializeObject<FundFactSheetLog_RES>(jsonDocs);

                                // When status is false, the server's textError is shown as is and
                                // nothing else changes.
                                if (factSheetLog_RES.status)
                                {
                                    // Only the exact string "Y" in ATReadFlg allows navigation.
                                    // Any other value, including null, goes to the branch that
                                    // clears the status of the returned funds.
                                    if (factSheetLog_RES.output.ATReadFlg == "Y")
                                    {
                                        // Passes dataS, bankDataS, _policy_id and the shared UlFlg
                                        // to the summary page. The false argument turns off the
                                        // push animation.
                                        await Navigation.PushAsync(new FundAllocationSummary(dataS, bankDataS, _policy_id, UlFlg), false);
                                    }
                                    else
                                    {
                                        // The codes in FundCodeAT are matched against the plain
                                        // FUND_CODE values in ATU_Fund, and each matching row has
                                        // its fact-sheet status cleared. A null or empty list
                                        // skips the loop and only the alert is shown.
                                        if (factSheetLog_RES.output.FundCodeAT != null && factSheetLog_RES.output.FundCodeAT.Any())
                                        {
                                            foreach (var item in factSheetLog_RES.output.FundCodeAT) {

                                                // Finds the position of the first ATU_Fund entry
                                                // whose FUND_CODE equals the returned code.
                                                // FirstOrDefault yields 0 both for a match at
                                                // position 0 and for no match, so the next line
                                                // separates the two. Example: with codes [A, B, C],
                                                // "B" gives 1, "A" gives 0 and keeps it, and "Z"
                                                // gives 0 and is turned into -1.
                                                var indexOfValue = ATU_Fund.Select((value, index) => new { value, index }).Where(x => x.value.FUND_CODE == item).Select(x => x.index).FirstOrDefault();
                                                if (indexOfValue == 0 && !ATU_Fund.Select(s => s.FUND_CODE).Contains(item))
                                                    indexOfValue = -1;
                                                // An unmatched code shows a generic error alert for
                                                // that code, and the loop goes on with the remaining
                                                // codes.
                                                if (indexOfValue == -1) {
                                                    await DisplayAlert("แจ้งเตือน", "พบข้อผิดพลาด กรุณาลองใหม่อีกครั้งภายหลัง", "OK");
                                                } else {
                                                    // Clearing FUND_SHEET_STATUS makes the
                                                    // VulnerabilityFlg count non-zero on the next tap,
                                                    // so the fact-sheet alert blocks navigation until
                                                    // this status is true again.
                                                    ATU_Fund[indexOfValue].FUND_SHEET_STATUS = false;
                                                    // List positions 0 to 9 map to rows 1 to 10, and the
                                                    // matching row's fact-sheet marker is hidden to
                                                    // agree with the cleared status. A position of 10 or
                                                    // more matches no case, so only the status changes.
                                                    switch (indexOfValue)
                                                    {
                                                        case 0:
                                                            SLfundSheetFLG1.IsVisible = false;
                                                            break;
                                                        case 1:
                                                            SLfundSheetFLG2.IsVisible = false;
                                                            break;
                                                        case 2:
                                                            SLfundSheetFLG3.IsVisible = false;
                                                            break;
                                                        case 3:
                                                            SLfundSheetFLG4.IsVisible = false;
                                                            break;
                                                        case 4:
                                                            SLfundSheetFLG5.IsVisible = false;
                                                            break;
                                                        case 5:
                                                            SLfundSheetFLG6.IsVisible = false;
                                                            break;
                                                        case 6:
                                                            SLfundSheetFLG7.IsVisible = false;
                                                            break;
                                                        case 7:
                                                            SLfundSheetFLG8.IsVisible = false;
                                                            break;
                                                        case 8:
                                                            SLfundSheetFLG9.IsVisible = false;
                                                            break;
                                                        case 9:
                                                            SLfundSheetFLG10.IsVisible = false;
                                                            break;
                                                    }
                                                }
                                               
                                            }
                                            // After all returned codes are processed, one
                                            // fact-sheet alert is shown and the user stays on this
                                            // page.
                                            await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ให้ครบทุกรายการ ก่อนดำเนินการต่อไป", "OK");
                                        }
                                        else
                                        {
                                            // The same alert is shown when the server returns no
                                            // codes; no row status changes in this case.
                                            await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ให้ครบทุกรายการ ก่อนดำเนินการต่อไป", "OK");
                                        }
                                    }
                                }
                                else
                                {
                                    // textError is displayed unchanged, and FlagClick is restored
                                    // after this branch.
                                    await DisplayAlert("แจ้งเตือน", factSheetLog_RES.textError, "OK");
                                }

                            }
                            else {
                                // Without VulnerabilityFlg, the list is copied into UlFlg and
                                // navigation follows with no server round trip.
                                UlFlg.ATU_Fund = ATU_Fund.ToArray();
                                await Navigation.PushAsync(new FundAllocationSummary(dataS, bankDataS, _policy_id, UlFlg), false);
                            }

                          
                        }
                    }

                    // Reached on every path that did not throw, including those that only showed
                    // an alert, so the button responds again.
                    FlagClick = true;
                }

            }
            catch (Exception ex)
            {
                // Restores the guard on failure so the user can retry after reading the exception
                // message.
                FlagClick = true;
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs on every exit of the method, including taps that were ignored because
                // FlagClick was already false.
                await PopupExtension.HideLoading();

            }
        }

        /// <summary>
        /// Loads the page for the given policy in three ordered steps. First the catalogue is
        /// bound, then rows are filled from the policy's fund list, and last the proportions held
        /// in UlFlg.ATU_Fund replace the entry texts. Values kept from an earlier pass therefore
        /// win over those from the server. Because the method is async void, its errors are caught
        /// here and shown as an alert.
        /// </summary>
        async void Refresh(int policyID)
        {
            try
            {
                // The same catalogue collection is bound as ItemsSource to all ten fundData
                // controls, so they all share one source.
                GetFund_UL = await publicClassApi.UL_GetFund_API();
                fundData_1.ItemsSource = GetFund_UL;
                fundData_2.ItemsSource = GetFund_UL;
                fundData_3.ItemsSource = GetFund_UL;
                fundData_4.ItemsSource = GetFund_UL;
                fundData_5.ItemsSource = GetFund_UL;
                fundData_6.ItemsSource = GetFund_UL;
                fundData_7.ItemsSource = GetFund_UL;
                fundData_8.ItemsSource = GetFund_UL;
                fundData_9.ItemsSource = GetFund_UL;
                fundData_10.ItemsSource = GetFund_UL;


                // Fetches the funds currently attached to policyID for the current user id.
                ATU_GetList = await publicClassApi.UL_GetFundATU(new UL_ReqATUFund { policy_id = policyID, NameID = UserId.MyProperty });
                // Each of the ten blocks shows row N+1 when the list has more than N entries.
                // Otherwise it hides the row and resets its entry to "0". Example: a list of 3
                // funds shows rows 1 to 3 and hides rows 4 to 10, and a null list hides all ten
                // rows.
                if (ATU_GetList != null && ATU_GetList.Count > 0)
                {
                    FundData_1_IsVisible(true, ATU_GetList[0]);
                }
                else
                {
                    // A new empty UL_Fund_Change is passed here, but the hidden path never reads
                    // it.
                    FundData_1_IsVisible(false, new UL_Fund_Change());
                }

                if (ATU_GetList != null && ATU_GetList.Count > 1)
                {
                    FundData_2_IsVisible(true, ATU_GetList[1]);
                }
                else
                {
                    FundData_2_IsVisible(false, new UL_Fund_Change());
                }

                if (ATU_GetList != null && ATU_GetList.Count > 2)
                {
                    FundData_3_IsVisible(true, ATU_GetList[2]);
                }
                else
                {
                    FundData_3_IsVisible(false, new UL_Fund_Change());
                }

                if (ATU_GetList != null && ATU_GetList.Count > 3)
                {
                    FundData_4_IsVisible(true, ATU_GetList[3]);
                }
                else
                {
                    FundData_4_IsVisible(false, new UL_Fund_Change());
                }

                if (ATU_GetList != null && ATU_GetList.Count > 4)
                {
                    FundData_5_IsVisible(true, ATU_GetList[4]);
                }
                else
                {
                    FundData_5_IsVisible(false, new UL_Fund_Change());
                }

                if (ATU_GetList != null && ATU_GetList.Count > 5)
                {
                    FundData_6_IsVisible(true, ATU_GetList[5]);
                }
                else
                {
                    FundData_6_IsVisible(false, new UL_Fund_Change());

                }

                if (ATU_GetList != null && ATU_GetList.Count > 6)
                {
                    FundData_7_IsVisible(true, ATU_GetList[6]);
                }
                else
                {
                    FundData_7_IsVisible(false, new UL_Fund_Change());
                }

                if (ATU_GetList != null && ATU_GetList.Count > 7)
                {
                    FundData_8_IsVisible(true, ATU_GetList[7]);
                }
                else
                {
                    FundData_8_IsVisible(false, new UL_Fund_Change());
                }

                if (ATU_GetList != null && ATU_GetList.Count > 8)
                {
                    FundData_9_IsVisible(true, ATU_GetList[8]);
                }
                else
                {
                    FundData_9_IsVisible(false, new UL_Fund_Change());
                }

                if (ATU_GetList != null && ATU_GetList.Count > 9)
                {
                    FundData_10_IsVisible(true, ATU_GetList[9]);
                }
                else
                {
                    FundData_10_IsVisible(false, new UL_Fund_Change());
                }
                // Entries are overwritten only at the positions UlFlg.ATU_Fund covers, while row
                // visibility and names still come from ATU_GetList. Example: with 2 stored funds,
                // Entry1 and Entry2 take the stored proportions, and Entry3 onward keep the server
                // values or "0".
                if (UlFlg.ATU_Fund != null)
                {

                    if (UlFlg.ATU_Fund.Length > 0)
                    {
                        Entry1.Text = UlFlg.ATU_Fund[0].PROPORTION;
                    }

                    if (UlFlg.ATU_Fund.Length > 1)
                    {
                        Entry2.Text = UlFlg.ATU_Fund[1].PROPORTION;
                    }

                    if (UlFlg.ATU_Fund.Length > 2)
                    {
                        Entry3.Text = UlFlg.ATU_Fund[2].PROPORTION;
                    }

                    if (UlFlg.ATU_Fund.Length > 3)
                    {
                        Entry4.Text = UlFlg.ATU_Fund[3].PROPORTION;
                    }

                    if (UlFlg.ATU_Fund.Length > 4)
                    {
                        Entry5.Text = UlFlg.ATU_Fund[4].PROPORTION;
                    }

                    if (UlFlg.ATU_Fund.Length > 5)
                    {
                        Entry6.Text = UlFlg.ATU_Fund[5].PROPORTION;
                    }

                    if (UlFlg.ATU_Fund.Length > 6)
                    {
                        Entry7.Text = UlFlg.ATU_Fund[6].PROPORTION;
                    }

                    if (UlFlg.ATU_Fund.Length > 7)
                    {
                        Entry8.Text = UlFlg.ATU_Fund[7].PROPORTION;
                    }

                    if (UlFlg.ATU_Fund.Length > 8)
                    {
                        Entry9.Text = UlFlg.ATU_Fund[8].PROPORTION;
                    }

                    if (UlFlg.ATU_Fund.Length > 9)
                    {
                        Entry10.Text = UlFlg.ATU_Fund[9].PROPORTION;
                    }
                }
            }
            catch (Exception ex)
            {

                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }


        /// <summary>
        /// Fills or clears row 1. With status true it copies FUND_TITLE and PROPORTION from uL_Fund
        /// and shows the row's controls, so uL_Fund must then be non-null, or the resulting
        /// exception is caught and shown. The fact-sheet marker appears only when the fund's
        /// FUND_SHEET_STATUS and VulnerabilityFlg are both true. With status false the row is
        /// hidden, its name becomes "-" and its entry becomes "0".
        /// </summary>
        private async void FundData_1_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName1.Text = uL_Fund.FUND_TITLE;
                    Entry1.Text = uL_Fund.PROPORTION;

                    fundName1.IsVisible = true;
                    SLfundName1.IsVisible = true;
                    SLfundSheet1.IsVisible = true;
                    Gfund1.IsVisible = true;
                    Bfund1.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG1.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG1.IsVisible = false;
                    }
                }
                else
                {
                    fundName1.Text = "-";
                    fundName1.IsVisible = false;
                    SLfundName1.IsVisible = false;
                    SLfundSheet1.IsVisible = false;
                    Gfund1.IsVisible = false;
                    Bfund1.IsVisible = false;
                    SLfundSheetFLG1.IsVisible = false;
                    // "0" rather than an empty string lets double.Parse in NextButton_Clicked read
                    // hidden rows as zero instead of throwing.
                    Entry1.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Fills or clears row 2 (fundName2, Entry2, SLfundSheetFLG2 and the other row-2 controls)
        /// by the same rules as row 1.
        /// </summary>
        private async void FundData_2_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName2.Text = uL_Fund.FUND_TITLE;
                    Entry2.Text = uL_Fund.PROPORTION;
                    fundName2.IsVisible = true;
                    SLfundName2.IsVisible = true;
                    SLfundSheet2.IsVisible = true;
                    Gfund2.IsVisible = true;
                    Bfund2.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG2.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG2.IsVisible = false;
                    }
                }
                else
                {
                    fundName2.Text = "-";
                    fundName2.IsVisible = false;
                    SLfundName2.IsVisible = false;
                    SLfundSheet2.IsVisible = false;
                    Gfund2.IsVisible = false;
                    Bfund2.IsVisible = false;
                    SLfundSheetFLG2.IsVisible = false;
                    Entry2.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Fills or clears row 3 by the same rules as row 1. Status false resets Entry3 to "0".
        /// </summary>
        private async void FundData_3_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName3.Text = uL_Fund.FUND_TITLE;
                    Entry3.Text = uL_Fund.PROPORTION;
                    fundName3.IsVisible = true;
                    SLfundName3.IsVisible = true;
                    SLfundSheet3.IsVisible = true;
                    Gfund3.IsVisible = true;
                    Bfund3.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG3.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG3.IsVisible = false;
                    }
                }
                else
                {
                    fundName3.Text = "-";
                    fundName3.IsVisible = false;
                    SLfundName3.IsVisible = false;
                    SLfundSheet3.IsVisible = false;
                    Gfund3.IsVisible = false;
                    Bfund3.IsVisible = false;
                    SLfundSheetFLG3.IsVisible = false;
                    Entry3.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }

        }

        /// <summary>
        /// Fills or clears row 4 by the same rules as row 1. Refresh passes ATU_GetList[3] only
        /// when the list has more than 3 entries.
        /// </summary>
        private async void FundData_4_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName4.Text = uL_Fund.FUND_TITLE;
                    Entry4.Text = uL_Fund.PROPORTION;
                    fundName4.IsVisible = true;
                    SLfundName4.IsVisible = true;
                    SLfundSheet4.IsVisible = true;
                    Gfund4.IsVisible = true;
                    Bfund4.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG4.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG4.IsVisible = false;
                    }
                }
                else
                {
                    fundName4.Text = "-";
                    fundName4.IsVisible = false;
                    SLfundName4.IsVisible = false;
                    SLfundSheet4.IsVisible = false;
                    Gfund4.IsVisible = false;
                    Bfund4.IsVisible = false;
                    SLfundSheetFLG4.IsVisible = false;
                    Entry4.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Fills or clears row 5 by the same rules as row 1. Its marker SLfundSheetFLG5 is also
        /// hidden by NextButton_Clicked for list position 4.
        /// </summary>
        private async void FundData_5_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName5.Text = uL_Fund.FUND_TITLE;
                    Entry5.Text = uL_Fund.PROPORTION;
                    fundName5.IsVisible = true;
                    SLfundName5.IsVisible = true;
                    SLfundSheet5.IsVisible = true;
                    Gfund5.IsVisible = true;
                    Bfund5.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG5.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG5.IsVisible = false;
                    }
                }
                else
                {
                    fundName5.Text = "-";
                    fundName5.IsVisible = false;
                    SLfundName5.IsVisible = false;
                    SLfundSheet5.IsVisible = false;
                    Gfund5.IsVisible = false;
                    Bfund5.IsVisible = false;
                    SLfundSheetFLG5.IsVisible = false;
                    Entry5.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Fills or clears row 6 by the same rules as row 1. Status false resets Entry6 to "0".
        /// </summary>
        private async void FundData_6_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName6.Text = uL_Fund.FUND_TITLE;
                    Entry6.Text = uL_Fund.PROPORTION;
                    fundName6.IsVisible = true;
                    SLfundName6.IsVisible = true;
                    SLfundSheet6.IsVisible = true;
                    Gfund6.IsVisible = true;
                    Bfund6.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG6.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG6.IsVisible = false;
                    }
                }
                else
                {
                    fundName6.Text = "-";
                    fundName6.IsVisible = false;
                    SLfundName6.IsVisible = false;
                    SLfundSheet6.IsVisible = false;
                    Gfund6.IsVisible = false;
                    Bfund6.IsVisible = false;
                    SLfundSheetFLG6.IsVisible = false;
                    Entry6.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }

        }

        /// <summary>
        /// Fills or clears row 7 by the same rules as row 1. Refresh passes ATU_GetList[6] only
        /// when the list has more than 6 entries.
        /// </summary>
        private async void FundData_7_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName7.Text = uL_Fund.FUND_TITLE;
                    Entry7.Text = uL_Fund.PROPORTION;
                    fundName7.IsVisible = true;
                    SLfundName7.IsVisible = true;
                    SLfundSheet7.IsVisible = true;
                    Gfund7.IsVisible = true;
                    Bfund7.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG7.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG7.IsVisible = false;
                    }
                }
                else
                {
                    fundName7.Text = "-";
                    fundName7.IsVisible = false;
                    SLfundName7.IsVisible = false;
                    SLfundSheet7.IsVisible = false;
                    Gfund7.IsVisible = false;
                    Bfund7.IsVisible = false;
                    SLfundSheetFLG7.IsVisible = false;
                    Entry7.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Fills or clears row 8 by the same rules as row 1. Its marker SLfundSheetFLG8 is also
        /// hidden by NextButton_Clicked for list position 7.
        /// </summary>
        private async void FundData_8_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName8.Text = uL_Fund.FUND_TITLE;
                    Entry8.Text = uL_Fund.PROPORTION;
                    fundName8.IsVisible = true;
                    SLfundName8.IsVisible = true;
                    SLfundSheet8.IsVisible = true;
                    Gfund8.IsVisible = true;
                    Bfund8.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG8.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG8.IsVisible = false;
                    }
                }
                else
                {
                    fundName8.Text = "-";
                    fundName8.IsVisible = false;
                    SLfundName8.IsVisible = false;
                    SLfundSheet8.IsVisible = false;
                    Gfund8.IsVisible = false;
                    Bfund8.IsVisible = false;
                    SLfundSheetFLG8.IsVisible = false;
                    Entry8.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Fills or clears row 9 by the same rules as row 1. Status false resets Entry9 to "0".
        /// </summary>
        private async void FundData_9_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName9.Text = uL_Fund.FUND_TITLE;
                    Entry9.Text = uL_Fund.PROPORTION;
                    fundName9.IsVisible = true;
                    SLfundName9.IsVisible = true;
                    SLfundSheet9.IsVisible = true;
                    Gfund9.IsVisible = true;
                    Bfund9.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG9.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG9.IsVisible = false;
                    }
                }
                else
                {
                    fundName9.Text = "-";
                    fundName9.IsVisible = false;
                    SLfundName9.IsVisible = false;
                    SLfundSheet9.IsVisible = false;
                    Gfund9.IsVisible = false;
                    Bfund9.IsVisible = false;
                    SLfundSheetFLG9.IsVisible = false;
                    Entry9.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }

        }

        /// <summary>
        /// Fills or clears row 10, the last row, by the same rules as row 1. No eleventh fund in
        /// ATU_GetList is shown.
        /// </summary>
        private async void FundData_10_IsVisible(bool status, UL_Fund_Change uL_Fund = null)
        {
            try
            {
                if (status)
                {
                    fundName10.Text = uL_Fund.FUND_TITLE;
                    Entry10.Text = uL_Fund.PROPORTION;
                    fundName10.IsVisible = true;
                    SLfundName10.IsVisible = true;
                    SLfundSheet10.IsVisible = true;
                    Gfund10.IsVisible = true;
                    Bfund10.IsVisible = true;
                    if (uL_Fund.FUND_SHEET_STATUS && VulnerabilityFlg)
                    {
                        SLfundSheetFLG10.IsVisible = true;
                    }
                    else
                    {
                        SLfundSheetFLG10.IsVisible = false;
                    }
                }
                else
                {
                    fundName10.Text = "-";
                    fundName10.IsVisible = false;
                    SLfundName10.IsVisible = false;
                    SLfundSheet10.IsVisible = false;
                    Gfund10.IsVisible = false;
                    Bfund10.IsVisible = false;
                    SLfundSheetFLG10.IsVisible = false;
                    Entry10.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Recomputes the total shown in LbSumAll. Unlike NextButton_Clicked, it counts empty
        /// entries as 0, but non-numeric text still throws and is reported in an alert.
        /// </summary>
        private async Task SumAllFundDataAsync()
        {
            try
            {
                var Val1 = !string.IsNullOrEmpty(Entry1.Text) ? Entry1.Text : "0";
                var Val2 = !string.IsNullOrEmpty(Entry2.Text) ? Entry2.Text : "0";
                var Val3 = !string.IsNullOrEmpty(Entry3.Text) ? Entry3.Text : "0";
                var Val4 = !string.IsNullOrEmpty(Entry4.Text) ? Entry4.Text : "0";
                var Val5 = !string.IsNullOrEmpty(Entry5.Text) ? Entry5.Text : "0";
                var Val6 = !string.IsNullOrEmpty(Entry6.Text) ? Entry6.Text : "0";
                var Val7 = !string.IsNullOrEmpty(Entry7.Text) ? Entry7.Text : "0";
                var Val8 = !string.IsNullOrEmpty(Entry8.Text) ? Entry8.Text : "0";
                var Val9 = !string.IsNullOrEmpty(Entry9.Text) ? Entry9.Text : "0";
                var Val10 = !string.IsNullOrEmpty(Entry10.Text) ? Entry10.Text : "0";
                // Example: entries "50", "", "25.5" and seven "0" give 75.5.
                var sum = double.Parse(Val1) + double.Parse(Val2) + double.Parse(Val3) + double.Parse(Val4) + double.Parse(Val5) + double.Parse(Val6) + double.Parse(Val7) + double.Parse(Val8) + double.Parse(Val9) + double.Parse(Val10);

                // The format "#,##0.##" groups thousands and shows at most two decimals without
                // trailing zeros. For example, 100 shows as "100", 33.333 as "33.33" and 1234.5 as
                // "1,234.5".
                LbSumAll.Text = sum.ToString("#,##0.##");
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }

        }


    }
}
