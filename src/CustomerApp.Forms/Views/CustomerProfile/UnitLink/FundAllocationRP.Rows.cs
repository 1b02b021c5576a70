/*
 * Validates a ten-row fund allocation and sets up each row's controls. The Next handler adds up
 * the ten Entry boxes and requires a total of exactly 100. It then checks the funds in RP_Fund:
 * when VulnerabilityFlg is set, any fund with a false FUND_SHEET_STATUS blocks, and any fund below
 * 5 percent blocks. When VulnerabilityFlg is set, it posts the encrypted fund codes to a
 * validation endpoint and either moves on or clears the status and marker of the funds the server
 * names; otherwise it moves on directly. The ten FundData_N_IsVisible methods fill or blank row N,
 * and a blanked row leaves "0" in its Entry so the sum can still parse it.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationRP : ContentPage
    {
        /// <summary>
        /// Handles the Next press. FlagClick guards against re-entry: it is cleared before the
        /// first await and set back at the end or in the catch, so a second press while this one is
        /// still awaiting does nothing. The try/catch keeps errors from leaving this async void
        /// method and shows them as an alert instead.
        /// </summary>
        private async void NextButton_Clicked()
    {
                try
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // The loading popup is shown only when the press is accepted, but the
                        // finally block hides it on every call.
                        await PopupExtension.ShowLoading();
                        // Each Entry text goes through double.Parse, so a blank or non-numeric box
                        // throws and ends in the catch alert. Hidden rows hold "0" from their
                        // FundData method, so they add nothing. Example: 50, 30 and 20 with seven
                        // zeros give 100 and pass; 50, 30 and 15 give 95 and stop at the next
                        // check.
                        var sum = double.Parse(Entry1.Text) + double.Parse(Entry2.Text) + double.Parse(Entry3.Text) + double.Parse(Entry4.Text) + double.Parse(Entry5.Text)
                                    + double.Parse(Entry6.Text) + double.Parse(Entry7.Text) + double.Parse(Entry8.Text) + double.Parse(Entry9.Text) + double.Parse(Entry10.Text);

                        // This is an exact double comparison with 100. Any other total shows the
                        // alert and skips every later check, so the page stays where it is.
                        if (sum != 100)
                        {
                            await DisplayAlert("แจ้งเตือน", "การจัดสรรสัดส่วนการลงทุนของแต่ละกองทุน รวมแล้วจะต้องเท่ากับร้อยละ 100", "OK");
                        }
                        else
                        {
                            //เช็คว่าเป็นกองทุนเสี่ยงหรือไม่
                            int checkVulnerabilityFlg = 0;
                            // When VulnerabilityFlg is false the count stays 0, so the fact sheet
                            // check below cannot block.
                            if (VulnerabilityFlg == true)
                                checkVulnerabilityFlg = RP_Fund.Where(w => w.FUND_SHEET_STATUS == false).Count();

                            // This reads the PROPORTION string stored on each RP_Fund item, not
                            // the Entry boxes summed above, and it counts every item. A fund in
                            // RP_Fund holding 0 or 4.5 therefore blocks progress, and a
                            // non-numeric PROPORTION throws into the catch.
                            int checkProportion = RP_Fund.Where(w => Double.Parse(w.PROPORTION) < 5).Count();
                            // The checks run in a fixed order: missing fact sheet status first,
                            // then the 5 percent minimum. Only one alert is shown per press.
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
                                // Only this branch contacts the server; without VulnerabilityFlg,
                                // the else branch below navigates directly.
                                if (VulnerabilityFlg == true)
                                {
                                    List<string> fundCodeList = new List<string>();
                                    foreach (var items in RP_Fund)
                                    {
                                        // Codes are encrypted one by one, in RP_Fund order, before
                                        // they are sent. The reply's FundCodeBP entries are later
                                        // compared with the plain FUND_CODE values, so only plain
                                        // codes in the reply can find a row.
                                        fundCodeList.Add(publicClassApi.EncryptQueryString(items.FUND_CODE));
                                    }


                                    // UlFlg receives its copy of the fund array before the
                                    // request, so it is already set even if the server refuses or
                                    // the call throws.
                                    UlFlg.RP_Fund = RP_Fund.ToArray();

                                    // The request carries the user id from UserId.MyProperty,
                                    // UlFlg.GUID and the encrypted code list.
                                    FundFactSheet_LOG fundFactSheet_LOG = new FundFactSheet_LOG()
                                    {
                                        NameId = UserId.MyProperty,
                                        Guid = UlFlg.GUID,
                                        FundCodeBP = fundCodeList.ToArray(),
                                    };
                                    // The reply body comes back as a string and is deserialised
                                    // into FundFactSheetLog_RES. A reply that is not valid JSON
                                    // makes DeserializeObject throw, and the catch shows the
                                    // message.
                                    var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/Validate/FundFactSheetFile", fundFactSheet_LOG);

                                    var result = JsonConvert.DeserializeObject<FundFactSheetLog_RES>(jsonDocs);
                                    // A false status shows the server's textError and stays on the
                                    // page. A true status goes on to BPReadFlg.
                                    if (result.status == true)
                                    {
                                        // Only the exact string "Y" lets the user move on. Any
                                        // other value, including null, takes the marking branch.
                                        if (result.output.BPReadFlg == "Y")
                                        {
                                            // RTU_FLG is checked before ATU_FLG, so when both are
                                            // true the RTU page is pushed; when neither is true,
                                            // the summary page is pushed. The push is not
                                            // animated, and this page stays on the navigation
                                            // stack beneath the new one.
                                            if (UlFlg.RTU_FLG == true)
                                            {
                                                await Navigation.PushAsync(new FundAllocationRTU(dataS, bankDataS, _policy_id, UlFlg), false);
                                            }
                                            else if (UlFlg.ATU_FLG == true)
                                            {
                                                await Navigation.PushAsync(new FundAllocationATU(dataS, bankDataS, _policy_id, UlFlg), false);
                                            }
                                            else
                                            {
                                                await Navigation.PushAsync(new FundAllocationSummary(dataS, bankDataS, _policy_id, UlFlg), false);
                                            }
                                        }
                                        else
                                        {
                                            // When the server names funds, each one is looked up
                                            // in RP_Fund, its status is cleared and its marker is
                                            // hidden. The fact sheet alert is shown once after the
                                            // loop in either case.
                                            if (result.output.FundCodeBP != null && result.output.FundCodeBP.Any())
                                            {
                                                foreach (var item in result.output.FundCodeBP)
                                                {
                                                    // This pairs each fund with its position and takes
                                                    // the position of the first fund with this code.
                                                    // FirstOrDefault returns 0 when nothing matches,
                                                    // which looks the same as a match on the first fund.
                                                    var indexOfValue = RP_Fund.Select((value, index) => new { value, index })
                                                                    .Where(x => x.value.FUND_CODE == item)
                                                                    .Select(x => x.index).FirstOrDefault();
                                                    // The Contains test tells those two cases apart.
                                                    // Example: with codes A, B and C, code B gives 1.
                                                    // Code A gives 0 and Contains is true, so 0 stays.
                                                    // Code Z also gives 0, but Contains is false, so the
                                                    // index becomes -1.
                                                    if (indexOfValue == 0 && RP_Fund.Select(s => s.FUND_CODE).Contains(item) == false)
                                                    {
                                                        indexOfValue = -1;
                                                    }
                                                    // An unknown code shows an error alert for that code
                                                    // and is skipped. The remaining codes are still
                                                    // processed.
                                                    if (indexOfValue == -1)
                                                    {
                                                        await DisplayAlert("แจ้งเตือน", "พบข้อผิดพลาด กรุณาลองใหม่อีกครั้งภายหลัง", "OK");
                                                        continue;
                                                    }

                                                    // Clearing FUND_SHEET_STATUS makes the next press
                                                    // stop at the fact sheet count check until the
                                                    // status is true again.
                                                    RP_Fund[indexOfValue].FUND_SHEET_STATUS = false;
                                                    // The switch expects RP_Fund position i to be shown
                                                    // on row i + 1, so position 0 hides SLfundSheetFLG1.
                                                    // Positions above 9 only clear the status and hide
                                                    // nothing.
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
                                                        default:
                                                            break;
                                                    }


                                                }
                                                // This comes after all named codes have been
                                                // handled. No navigation happens, so the user stays
                                                // on this page.
                                                await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ให้ครบทุกรายการ ก่อนดำเนินการต่อไป", "OK");
                                            }
                                            else
                                            {
                                                // An empty or missing FundCodeBP list with a read
                                                // flag other than "Y" ends the same way, with
                                                // nothing marked.
                                                await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ให้ครบทุกรายการ ก่อนดำเนินการต่อไป", "OK");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert("แจ้งเตือน", result.textError, "OK");
                                    }
                                }
                            else
                            {
                                // Without the server check, UlFlg receives the fund array and the
                                // same order (RTU, then ATU, then summary) picks the next page.
                                UlFlg.RP_Fund = RP_Fund.ToArray();
                                if (UlFlg.RTU_FLG == true)
                                {
                                    await Navigation.PushAsync(new FundAllocationRTU(dataS, bankDataS, _policy_id, UlFlg), false);
                                }
                                else if (UlFlg.ATU_FLG == true)
                                {
                                    await Navigation.PushAsync(new FundAllocationATU(dataS, bankDataS, _policy_id, UlFlg), false);
                                }
                                else
                                {
                                    await Navigation.PushAsync(new FundAllocationSummary(dataS, bankDataS, _policy_id, UlFlg), false);
                                }
                            }
                        }
                        }
                        // Every path that does not throw reaches this line, so the guard is
                        // released after a validation alert as well as after navigation.
                        FlagClick = true;
                    }
                }
                catch (Exception ex)
                {
                    // Releasing the guard here lets the user press Next again after an exception.
                    FlagClick = true;
                    await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                }
                finally
                {
                    // This runs on every call, including a press ignored because FlagClick was
                    // false.
                    await PopupExtension.HideLoading();
                }
    }
        /// <summary>
        /// Shows or hides row 1 for a fund. With status true, the row takes uL_Fund's title and
        /// PROPORTION text and becomes visible. With status false, the title becomes "-", every
        /// part of the row is hidden and Entry1 is set to "0", so the Next handler can parse it and
        /// count nothing for this row.
        /// </summary>
        private async void FundData_1_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {
                    fundName1.Text = uL_Fund.FUND_TITLE;
                    Entry1.Text = uL_Fund.PROPORTION;
                    fundName1.IsVisible = true;
                    SLfundName1.IsVisible = true;
                    SLfundSheet1.IsVisible = true;
                    Gfund1.IsVisible = true;
                    Bfund1.IsVisible = true;
                    // The fact sheet marker is shown only when both the fund's FUND_SHEET_STATUS
                    // and the page's VulnerabilityFlg are true. Every other combination hides it,
                    // so a reused row does not keep an earlier marker.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // uL_Fund is never read on this branch, so a null fund is accepted when
                    // hiding.
                    fundName1.Text = "-";
                    fundName1.IsVisible = false;
                    SLfundName1.IsVisible = false;
                    SLfundSheet1.IsVisible = false;
                    Gfund1.IsVisible = false;
                    Bfund1.IsVisible = false;
                    SLfundSheetFLG1.IsVisible = false;
                    Entry1.Text = "0";
                }
            }
            catch (Exception ex)
            {
                // With status true, a null uL_Fund throws when FUND_TITLE is read, before any
                // control changes, and the message is shown here.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Row 2 works the same way as row 1, using fundName2, Entry2 and the row 2 layout
        /// controls. A false status leaves "-" and "0".
        /// </summary>
        private async void FundData_2_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {
                    fundName2.Text = uL_Fund.FUND_TITLE;
                    Entry2.Text = uL_Fund.PROPORTION;
                    fundName2.IsVisible = true;
                    SLfundName2.IsVisible = true;
                    SLfundSheet2.IsVisible = true;
                    Gfund2.IsVisible = true;
                    Bfund2.IsVisible = true;

                    // The marker needs both the fund's status and VulnerabilityFlg to be true;
                    // otherwise it is hidden.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // "0" keeps double.Parse(Entry2.Text) valid in the Next handler's sum.
                    Entry2.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Row 3 works the same way as row 1: it fills fundName3 and Entry3 from the fund or blanks
        /// them to "-" and "0".
        /// </summary>
        private async void FundData_3_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {

                    fundName3.Text = uL_Fund.FUND_TITLE;
                    Entry3.Text = uL_Fund.PROPORTION;
                    fundName3.IsVisible = true;
                    SLfundName3.IsVisible = true;
                    SLfundSheet3.IsVisible = true;
                    Gfund3.IsVisible = true;
                    Bfund3.IsVisible = true;
                    // The marker is set in both branches, so its visibility always follows the
                    // current fund and flag.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // The zero keeps this hidden row out of the 100 percent total.
                    Entry3.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Row 4 works the same way as row 1, using fundName4, Entry4 and the row 4 layout
        /// controls.
        /// </summary>
        private async void FundData_4_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {
                    fundName4.Text = uL_Fund.FUND_TITLE;
                    Entry4.Text = uL_Fund.PROPORTION;
                    fundName4.IsVisible = true;
                    SLfundName4.IsVisible = true;
                    SLfundSheet4.IsVisible = true;
                    Gfund4.IsVisible = true;
                    Bfund4.IsVisible = true;
                    // The marker appears only when the fund's status and VulnerabilityFlg are both
                    // true.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // "0" lets the Next handler parse Entry4 while the row is hidden.
                    Entry4.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Row 5 works the same way as row 1: it fills the row from the fund when status is true
        /// and blanks it otherwise.
        /// </summary>
        private async void FundData_5_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {
                    fundName5.Text = uL_Fund.FUND_TITLE;
                    Entry5.Text = uL_Fund.PROPORTION;
                    fundName5.IsVisible = true;
                    SLfundName5.IsVisible = true;
                    SLfundSheet5.IsVisible = true;
                    Gfund5.IsVisible = true;
                    Bfund5.IsVisible = true;
                    // Both conditions must hold for the marker; any other combination hides it.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // The zero lets the Next handler's sum still parse Entry5.
                    Entry5.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Row 6 works the same way as row 1, using fundName6, Entry6 and the row 6 layout
        /// controls.
        /// </summary>
        private async void FundData_6_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {
                    fundName6.Text = uL_Fund.FUND_TITLE;
                    Entry6.Text = uL_Fund.PROPORTION;
                    fundName6.IsVisible = true;
                    SLfundName6.IsVisible = true;
                    SLfundSheet6.IsVisible = true;
                    Gfund6.IsVisible = true;
                    Bfund6.IsVisible = true;
                    // The marker appears only when both the fund's status and VulnerabilityFlg are
                    // true.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // "0" keeps this hidden row out of the total without a parse error.
                    Entry6.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Row 7 works the same way as row 1: it either fills the row from the fund or blanks it to
        /// "-" and "0".
        /// </summary>
        private async void FundData_7_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {
                    fundName7.Text = uL_Fund.FUND_TITLE;
                    Entry7.Text = uL_Fund.PROPORTION;
                    fundName7.IsVisible = true;
                    SLfundName7.IsVisible = true;
                    SLfundSheet7.IsVisible = true;
                    Gfund7.IsVisible = true;
                    Bfund7.IsVisible = true;
                    // The marker needs both flags to be true.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // The zero keeps double.Parse(Entry7.Text) valid in the Next handler.
                    Entry7.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Row 8 works the same way as row 1, using fundName8, Entry8 and the row 8 layout
        /// controls.
        /// </summary>
        private async void FundData_8_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {
                    fundName8.Text = uL_Fund.FUND_TITLE;
                    Entry8.Text = uL_Fund.PROPORTION;
                    fundName8.IsVisible = true;
                    SLfundName8.IsVisible = true;
                    SLfundSheet8.IsVisible = true;
                    Gfund8.IsVisible = true;
                    Bfund8.IsVisible = true;
                    // The marker needs both the fund's status and VulnerabilityFlg to be true;
                    // otherwise it is hidden.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // "0" lets the sum parse Entry8 while the row is hidden.
                    Entry8.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Row 9 works the same way as row 1: it fills the row from the fund or blanks it.
        /// </summary>
        private async void FundData_9_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {
                    fundName9.Text = uL_Fund.FUND_TITLE;
                    Entry9.Text = uL_Fund.PROPORTION;
                    fundName9.IsVisible = true;
                    SLfundName9.IsVisible = true;
                    SLfundSheet9.IsVisible = true;
                    Gfund9.IsVisible = true;
                    Bfund9.IsVisible = true;
                    // The marker needs both flags to be true.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // The zero keeps this row out of the 100 percent total.
                    Entry9.Text = "0";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Row 10 is the last row and works the same way as row 1. Its marker, SLfundSheetFLG10, is
        /// the one the Next handler hides for RP_Fund position 9.
        /// </summary>
        private async void FundData_10_IsVisible(bool status, UL_Fund_Change uL_Fund)
        {
            try
            {
                if (status == true)
                {
                    fundName10.Text = uL_Fund.FUND_TITLE;
                    Entry10.Text = uL_Fund.PROPORTION;
                    fundName10.IsVisible = true;
                    SLfundName10.IsVisible = true;
                    SLfundSheet10.IsVisible = true;
                    Gfund10.IsVisible = true;
                    Bfund10.IsVisible = true;
                    // The marker needs both the fund's status and VulnerabilityFlg to be true;
                    // every other case hides it.
                    if (uL_Fund.FUND_SHEET_STATUS == true && VulnerabilityFlg == true)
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
                    // "0" keeps double.Parse(Entry10.Text), the last term of the Next handler's
                    // sum, valid while the row is hidden.
                    Entry10.Text = "0";
                }
            }
            catch (Exception ex)
            {
                // Any exception while filling row 10, such as a null fund with status true, is
                // shown as an alert.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
    }
}
