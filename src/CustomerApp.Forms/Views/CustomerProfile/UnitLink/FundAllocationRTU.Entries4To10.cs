/*
 * Keeps the proportions typed into allocation rows 4 to 10 in step with RTU_Fund, where
 * RTU_Fund[N-1] backs row N and its entry EntryN. It also rebuilds all ten rows when a fund is
 * deleted or when the Regular allocation is copied in. Each text handler checks the new text,
 * writes it to that fund's PROPORTION string and then calls SumAllFundDataAsync without awaiting
 * it. The page state FlagRefresh and FlagRefreshSelect marks text changes made by the page itself,
 * so those skip the edit checks; trashcanTapped holds FlagRefresh true while it redraws. Rows are
 * redrawn by calling FundData_N_IsVisible with true and a fund for rows 1 to Count, then with
 * false and null for each remaining row up to 10.
 */
using CustomerApp.Model;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationRTU : ContentPage
    {
        /// <summary>
        /// Handles row 4, backed by RTU_Fund[3]. A user edit to a non-zero value is checked in this
        /// order. If VulnerabilityFlg is set and the fund's FUND_SHEET_STATUS is false, an alert is
        /// shown and the old text is put back. Empty text becomes "0" with PROPORTION cleared to
        /// null. A number above 100 is put back to the old text. Anything else is stored as
        /// PROPORTION. Text "0", unchanged text and page-driven changes skip these checks.
        /// </summary>
        private async void Entry4_TextChanged(object sender, TextChangedEventArgs e)
        {
            // SumAll is never set false, so the total is recomputed after every change, including
            // rejected and reverted ones.
            bool SumAll = true;
            try
            {
                // Validation runs only for a real edit. "0" is the value the handler itself writes
                // for empty text. An equal PROPORTION means the text already matches the model.
                // Either flag means the page is filling the entry.
                if (e.NewTextValue != "0" && RTU_Fund[3].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RTU_Fund[3].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        // The alert is awaited, so the old text is restored only after the user
                        // closes it.
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        // Setting Text raises TextChanged again with the old text as NewTextValue;
                        // that nested pass takes the else branch when the old text already equals
                        // PROPORTION.
                        Entry4.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry4.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            // This assignment raises the handler again with "0", which takes the
                            // else branch and stores "0". The line below then runs and leaves
                            // PROPORTION as null.
                            Entry4.Text = "0";
                            RTU_Fund[3].PROPORTION = null;
                        }
                        else
                        {
                            // double.Parse uses the current culture and throws on non-numeric
                            // text, which sends control to the catch. Example: after "15", typing
                            // "150" parses to 150, which is above 100, so the entry goes back to
                            // "15". Typing "15a" throws and the entry becomes "0".
                            double check = double.Parse(Entry4.Text);
                            if (check > 100)
                            {
                                Entry4.Text = e.OldTextValue;
                            }
                            else
                            {
                                RTU_Fund[3].PROPORTION = Entry4.Text;
                            }
                        }
                    }
                }
                else
                {
                    // While FlagRefresh is set nothing is written to RTU_Fund; only the total
                    // below is recomputed.
                    if (FlagRefresh)
                    {

                    }
                    else
                    {
                        // Reached for "0", for text already equal to PROPORTION, and for
                        // FlagRefreshSelect without FlagRefresh. In that last case the text is
                        // stored without the fact-sheet or range check.
                        RTU_Fund[3].PROPORTION = Entry4.Text;
                    }
                }
            }
            catch
            {
                // Also reached when RTU_Fund has fewer than four items, because indexing it
                // throws.
                Entry4.Text = "0";
            }
            // The call is not awaited, so any work it leaves pending finishes after this handler
            // returns.
            if(SumAll)
                SumAllFundDataAsync();
        }

        /// <summary>
        /// Same flow as the row 4 handler, for row 5 and RTU_Fund[4].
        /// </summary>
        private async void Entry5_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                // Example: with PROPORTION "20" and the user typing "25", the text is neither "0"
                // nor equal to "20", so the checks run. A write of "20" that matches PROPORTION
                // skips them.
                if (e.NewTextValue != "0" && RTU_Fund[4].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RTU_Fund[4].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        // Shown only while VulnerabilityFlg is set and this fund's
                        // FUND_SHEET_STATUS is false; the edit is undone after the alert closes.
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry5.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry5.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            // Empty text never stays empty in the entry; the model keeps null
                            // rather than "0" for this case.
                            Entry5.Text = "0";
                            RTU_Fund[4].PROPORTION = null;
                        }
                        else
                        {
                            // Only the upper bound is tested. The stored PROPORTION is the typed
                            // string, so "50" and "50.0" are kept as different text.
                            double check = double.Parse(Entry5.Text);
                            if (check > 100)
                            {
                                Entry5.Text = e.OldTextValue;
                            }
                            else
                            {
                                RTU_Fund[4].PROPORTION = Entry5.Text;
                            }
                        }
                    }
                }
                else
                {
                    if (FlagRefresh)
                    {

                    }
                    else
                    {
                        RTU_Fund[4].PROPORTION = Entry5.Text;
                    }
                }
            }
            catch
            {
                // With fewer than five funds the index throws and the entry is reset to "0" here.
                Entry5.Text = "0";
            }
            if (SumAll)
                SumAllFundDataAsync();
        }

        /// <summary>
        /// Same flow as the row 4 handler, for row 6 and RTU_Fund[5].
        /// </summary>
        private async void Entry6_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                // Both flags are tested here, so a change during a redraw or a selection refresh
                // never reaches the alert or the range check.
                if (e.NewTextValue != "0" && RTU_Fund[5].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RTU_Fund[5].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry6.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry6.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            // Clearing the field shows "0" instead of an empty entry. The nested
                            // pass raised by this assignment does not undo the null set next.
                            Entry6.Text = "0";
                            RTU_Fund[5].PROPORTION = null;
                        }
                        else
                        {
                            double check = double.Parse(Entry6.Text);
                            if (check > 100)
                            {
                                // A value of exactly 100 is accepted; anything above it restores
                                // the text that was there before this keystroke.
                                Entry6.Text = e.OldTextValue;
                            }
                            else
                            {
                                RTU_Fund[5].PROPORTION = Entry6.Text;
                            }
                        }
                    }
                }
                else
                {
                    if (FlagRefresh)
                    {

                    }
                    else
                    {
                        // With FlagRefreshSelect set this stores whatever the page wrote, even a
                        // value above 100.
                        RTU_Fund[5].PROPORTION = Entry6.Text;
                    }
                }
            }
            catch
            {
                Entry6.Text = "0";
            }
            // Runs after the catch as well, so a reset to "0" is also reflected in the total.
            if (SumAll)
                SumAllFundDataAsync();
        }

        /// <summary>
        /// Same flow as the row 4 handler, for row 7 and RTU_Fund[6].
        /// </summary>
        private async void Entry7_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                if (e.NewTextValue != "0" && RTU_Fund[6].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RTU_Fund[6].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        // Because the handler awaits here, other entries can change before the old
                        // text is restored for this row.
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry7.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry7.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            Entry7.Text = "0";
                            // PROPORTION is left null after the row is emptied.
                            RTU_Fund[6].PROPORTION = null;
                        }
                        else
                        {
                            double check = double.Parse(Entry7.Text);
                            if (check > 100)
                            {
                                // Example: PROPORTION "30", typing "300" gives 300 > 100, so the
                                // entry returns to "30". The nested pass then sees "30" equal to
                                // PROPORTION and stores it unchanged.
                                Entry7.Text = e.OldTextValue;
                            }
                            else
                            {
                                RTU_Fund[6].PROPORTION = Entry7.Text;
                            }
                        }
                    }
                }
                else
                {
                    // A redraw that sets this entry leaves RTU_Fund[6] untouched.
                    if (FlagRefresh)
                    {

                    }
                    else
                    {
                        RTU_Fund[6].PROPORTION = Entry7.Text;
                    }
                }
            }
            catch
            {
                // Any failure in the steps above, including an index past the end of RTU_Fund,
                // ends with the entry reset to "0".
                Entry7.Text = "0";
            }
            if (SumAll)
                SumAllFundDataAsync();
        }

        /// <summary>
        /// Same flow as the row 4 handler, for row 8 and RTU_Fund[7].
        /// </summary>
        private async void Entry8_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                // Typing "0" directly is not validated; the else branch stores it as PROPORTION
                // unless FlagRefresh is set.
                if (e.NewTextValue != "0" && RTU_Fund[7].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RTU_Fund[7].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry8.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry8.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            Entry8.Text = "0";
                            RTU_Fund[7].PROPORTION = null;
                        }
                        else
                        {
                            // Non-numeric text throws here and ends in the catch, which writes
                            // "0".
                            double check = double.Parse(Entry8.Text);
                            if (check > 100)
                            {
                                Entry8.Text = e.OldTextValue;
                            }
                            else
                            {
                                RTU_Fund[7].PROPORTION = Entry8.Text;
                            }
                        }
                    }
                }
                else
                {
                    if (FlagRefresh)
                    {

                    }
                    else
                    {
                        // PROPORTION is a string copy of the entry text, not a parsed number.
                        RTU_Fund[7].PROPORTION = Entry8.Text;
                    }
                }
            }
            catch
            {
                Entry8.Text = "0";
            }
            if (SumAll)
                SumAllFundDataAsync();
        }

        /// <summary>
        /// Same flow as the row 4 handler, for row 9 and RTU_Fund[8].
        /// </summary>
        private async void Entry9_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                if (e.NewTextValue != "0" && RTU_Fund[8].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RTU_Fund[8].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        // The old text is restored only after the alert closes, so the rejected
                        // value is visible until then.
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry9.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry9.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            Entry9.Text = "0";
                            RTU_Fund[8].PROPORTION = null;
                        }
                        else
                        {
                            double check = double.Parse(Entry9.Text);
                            if (check > 100)
                            {
                                // The range check only guards against values above 100; the total
                                // for all rows is left to SumAllFundDataAsync.
                                Entry9.Text = e.OldTextValue;
                            }
                            else
                            {
                                RTU_Fund[8].PROPORTION = Entry9.Text;
                            }
                        }
                    }
                }
                else
                {
                    if (FlagRefresh)
                    {

                    }
                    else
                    {
                        RTU_Fund[8].PROPORTION = Entry9.Text;
                    }
                }
            }
            catch
            {
                Entry9.Text = "0";
            }
            if (SumAll)
                SumAllFundDataAsync();
        }

        /// <summary>
        /// Same flow as the row 4 handler, for row 10, the last row, backed by RTU_Fund[9].
        /// </summary>
        private async void Entry10_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                // Index 9 exists only when RTU_Fund holds ten funds; otherwise the catch below
                // runs.
                if (e.NewTextValue != "0" && RTU_Fund[9].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RTU_Fund[9].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry10.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry10.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            Entry10.Text = "0";
                            RTU_Fund[9].PROPORTION = null;
                        }
                        else
                        {
                            double check = double.Parse(Entry10.Text);
                            if (check > 100)
                            {
                                Entry10.Text = e.OldTextValue;
                            }
                            else
                            {
                                // Stored text is what later totals and saves read from RTU_Fund.
                                RTU_Fund[9].PROPORTION = Entry10.Text;
                            }
                        }
                    }
                }
                else
                {
                    if (FlagRefresh)
                    {

                    }
                    else
                    {
                        RTU_Fund[9].PROPORTION = Entry10.Text;
                    }
                }
            }
            catch
            {
                Entry10.Text = "0";
            }
            if (SumAll)
                SumAllFundDataAsync();
        }

        /// <summary>
        /// Deletes one fund after a Yes/No confirmation and redraws all ten rows. The tap's
        /// Parameter is a zero-based index into RTU_Fund given as a string, so "0" removes the fund
        /// in row 1.
        /// </summary>
        private async void trashcanTapped(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Set before the rows are redrawn so that text changes caused by the redraw
                // neither run the edit checks nor write into RTU_Fund. The finally block clears it
                // on every path.
                FlagRefresh = true;
                // The cast and int.Parse throw unless the gesture supplies TappedEventArgs with a
                // numeric string; the catch then shows the exception message.
                TappedEventArgs tapEventArgs = (TappedEventArgs)e;
                string parameter = (string)tapEventArgs.Parameter;
                bool answer = await DisplayAlert("แจ้งเตือน", "ท่านต้องการลบข้อมูลกองทุนนี้หรือไม่", "Yes", "No");
                if (answer)
                {
                    // The index must be at most Count-1, and the list may hold no more than ten
                    // funds. Example: with 4 funds, "3" passes and "4" shows the error alert.
                    if(RTU_Fund.Count-1 >= int.Parse(parameter) && !(RTU_Fund.Count > 10))
                    {
                        RTU_Fund.RemoveAt(int.Parse(parameter));
                        // RTU_FundEdit refers to the same list, so the loops below see it after
                        // the removal.
                        List<UL_Fund_Change> RTU_FundEdit = RTU_Fund;
                        // Example: with 4 funds, deleting "1" leaves 3; the funds that were in
                        // rows 3 and 4 move up to rows 2 and 3.
                        int index = 1;
                        foreach (var item in RTU_FundEdit)
                        {
                            switch (index)
                            {
                                case 1:
                                    FundData_1_IsVisible(true, item);
                                    break;
                                case 2:
                                    FundData_2_IsVisible(true, item);
                                    break;
                                case 3:
                                    FundData_3_IsVisible(true, item);
                                    break;
                                case 4:
                                    FundData_4_IsVisible(true, item);
                                    break;
                                case 5:
                                    FundData_5_IsVisible(true, item);
                                    break;
                                case 6:
                                    FundData_6_IsVisible(true, item);
                                    break;
                                case 7:
                                    FundData_7_IsVisible(true, item);
                                    break;
                                case 8:
                                    FundData_8_IsVisible(true, item);
                                    break;
                                case 9:
                                    FundData_9_IsVisible(true, item);
                                    break;
                                case 10:
                                    FundData_10_IsVisible(true, item);
                                    break;
                                default:
                                    break;
                            }
                            index++;
                        }
                        // c starts one past the last filled row. With 3 funds left, rows 4 to 10
                        // are hidden. With 10 left, the loop does not run.
                        int c = RTU_FundEdit.Count()+1;
                        while (c <= 10)
                        {
                            switch (c)
                            {
                                case 1:
                                    FundData_1_IsVisible(false, null);
                                    break;
                                case 2:
                                    FundData_2_IsVisible(false, null);
                                    break;
                                case 3:
                                    FundData_3_IsVisible(false, null);
                                    break;
                                case 4:
                                    FundData_4_IsVisible(false, null);
                                    break;
                                case 5:
                                    FundData_5_IsVisible(false, null);
                                    break;
                                case 6:
                                    FundData_6_IsVisible(false, null);
                                    break;
                                case 7:
                                    FundData_7_IsVisible(false, null);
                                    break;
                                case 8:
                                    FundData_8_IsVisible(false, null);
                                    break;
                                case 9:
                                    FundData_9_IsVisible(false, null);
                                    break;
                                case 10:
                                    FundData_10_IsVisible(false, null);
                                    break;
                                default:
                                    break;
                            }
                            c++;
                        }
                        // Runs while FlagRefresh is still true.
                        SumAllFundDataAsync();
                        // RTU_Fund becomes a new List holding the same items in the same order;
                        // any other reference to the old list keeps that list object.
                        RTU_Fund = new List<UL_Fund_Change>();
                        foreach (var item in RTU_FundEdit)
                        {
                            RTU_Fund.Add(item);
                        }
                    }
                    else
                    {
                        // The loading popup is hidden before the error alert; the finally block
                        // hides it again.
                        await PopupExtension.HideLoading();
                        await DisplayAlert("แจ้งเตือน", "พบข้อผิดพลาด กรุณาลองใหม่อีกครั้งภายหลัง", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Also runs when the user answers No, so the flag and the loading popup never stay
                // on.
                FlagRefresh = false;
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Replaces RTU_Fund with the Regular allocation in UlFlg.RP_Fund after confirmation, then
        /// redraws the rows.
        /// </summary>
        private async void RegularButton_Clicked()
        {
            try
            {
                // While a previous run is still awaiting, FlagClick is false and this call does
                // nothing but the finally block.
                if (FlagClick)
                {
                    // Cleared before the first await so that a second click during the dialog is
                    // ignored.
                    FlagClick = false;
                    bool answer = await DisplayAlert("แจ้งเตือน", "กรุณากดยืนยัน การคัดลอกสัดส่วน Regular", "ยืนยืน", "ยกเลิก");
                    if (answer)
                    {
                        await PopupExtension.ShowLoading();
                        int index = 1;
                        // Builds a new list from Copy() of each Regular fund instead of reusing
                        // UlFlg.RP_Fund as the list.
                        RTU_Fund = UlFlg.RP_Fund.Select(f => f.Copy()).ToList();
                        foreach (var item in RTU_Fund)
                        {
                            // With VulnerabilityFlg set, this makes the entry handlers reject
                            // edits to every copied row until that fund's FUND_SHEET_STATUS is
                            // true again.
                            item.FUND_SHEET_STATUS = false;
                            // Funds past the tenth stay in RTU_Fund but hit the default case and
                            // get no row.
                            switch (index)
                            {
                                case 1:
                                    FundData_1_IsVisible(true, item);
                                    break;
                                case 2:
                                    FundData_2_IsVisible(true, item);
                                    break;
                                case 3:
                                    FundData_3_IsVisible(true, item);
                                    break;
                                case 4:
                                    FundData_4_IsVisible(true, item);
                                    break;
                                case 5:
                                    FundData_5_IsVisible(true, item);
                                    break;
                                case 6:
                                    FundData_6_IsVisible(true, item);
                                    break;
                                case 7:
                                    FundData_7_IsVisible(true, item);
                                    break;
                                case 8:
                                    FundData_8_IsVisible(true, item);
                                    break;
                                case 9:
                                    FundData_9_IsVisible(true, item);
                                    break;
                                case 10:
                                    FundData_10_IsVisible(true, item);
                                    break;
                                default:
                                    break;
                            }
                            index++;
                        }
                        // Example: 6 Regular funds fill rows 1 to 6, and rows 7 to 10 are hidden.
                        int c = RTU_Fund.Count() + 1;
                        while (c <= 10)
                        {
                            switch (c)
                            {
                                case 1:
                                    FundData_1_IsVisible(false, null);
                                    break;
                                case 2:
                                    FundData_2_IsVisible(false, null);
                                    break;
                                case 3:
                                    FundData_3_IsVisible(false, null);
                                    break;
                                case 4:
                                    FundData_4_IsVisible(false, null);
                                    break;
                                case 5:
                                    FundData_5_IsVisible(false, null);
                                    break;
                                case 6:
                                    FundData_6_IsVisible(false, null);
                                    break;
                                case 7:
                                    FundData_7_IsVisible(false, null);
                                    break;
                                case 8:
                                    FundData_8_IsVisible(false, null);
                                    break;
                                case 9:
                                    FundData_9_IsVisible(false, null);
                                    break;
                                case 10:
                                    FundData_10_IsVisible(false, null);
                                    break;
                                default:
                                    break;
                            }
                            c++;
                        }
                    }
                    // Restored whether the user confirmed or cancelled.
                    FlagClick = true;
                }
            }
            catch (Exception ex)
            {
                // Restored on failure too, so the button keeps working after an error.
                FlagClick = true;
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs on every path, including when no loading popup was shown.
                await PopupExtension.HideLoading();
            }
        }
    }
}
