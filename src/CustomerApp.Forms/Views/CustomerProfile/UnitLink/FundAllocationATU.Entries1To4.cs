/*
 * Lets the user build a list of up to ten unit-link funds and type an allocation percentage for
 * each one. Picking a fund in the fundDataList picker looks it up in fundData, appends a new
 * UL_Fund_Change to ATU_Fund and reveals the matching numbered slot, so a fund added as the nth
 * item is shown in slot n. Each slot's Entry writes its text back to that item's PROPORTION after
 * a fact-sheet gate and a range check, then asks for the total to be recomputed. FlagRefresh and
 * FlagRefreshSelect are shared with the rest of the class and tell the entry handlers when a text
 * change comes from code rather than from typing. Responsive must run once to wire the entry
 * handlers, and on tablets it enlarges the layout.
 */
using CustomerApp.Model;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationATU : ContentPage
    {
        /// <summary>
        /// Turns a picker choice into a new fund slot. Every exit path, including the early returns
        /// inside try, runs the finally block, which resets the picker, clears FlagRefreshSelect
        /// and hides the loading popup.
        /// </summary>
        private async void fundDataList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Stays true for the whole handler, so any entry text set while a slot is revealed
                // takes the entry handlers' non-user branch, which stores the text as PROPORTION.
                FlagRefreshSelect = true;
                Picker pick = (Picker)sender;
                // If nothing is selected, SelectedItem is null and this throws; the catch shows
                // the message.
                string fundCodeSel = pick.SelectedItem.ToString();

                // The ten-fund cap is checked before the prompt-text check below, so with ten
                // funds any choice shows this alert.
                if (ATU_Fund.Count == 10)
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "สามารถเลือกได้ไม่เกิน 10 กองทุน/ประเภทเบี้ย", "OK");
                    return;
                }
                // The prompt entry returns quietly with no alert.
                if (fundCodeSel == "เลือกกองทุน")
                {
                    return;
                }
                // Matches on the long display text FUND_DISPLAY_V4; if several rows match, the
                // first wins, and if none match First throws into the catch.
                string fundCodeSelText = fundData.Where(w => w.FUND_DISPLAY_V4 == fundCodeSel).Select(s => s.FUND_CODE).First();

                // Duplicates are detected by FUND_CODE, not by display text.
                var checkFund = ATU_Fund.Select(s => s.FUND_CODE).Contains(fundCodeSelText);
                if (checkFund)
                {
                    fundDataList.SelectedIndex = 0;
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "ไม่สามารถเลือกกองทุนเดิมซ้ำได้", "OK");
                    return;
                }

                // One-based slot number for the new item; for example, with 3 funds already listed
                // it becomes slot 4.
                var index = ATU_Fund.Count + 1;
                if(index > 10)
                {
                    fundDataList.SelectedIndex = 0;
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "พบข้อผิดพลาด กรุณาลองใหม่อีกครั้งภายหลัง", "OK");
                    return;
                }
                // The new item starts with PROPORTION "0" and FUND_SHEET_STATUS left at its
                // default, so with VulnerabilityFlg set its entry rejects typing until that status
                // is set elsewhere.
                UL_Fund_Change ATU_Data = new UL_Fund_Change();
                ATU_Data.FUND_CODE = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_CODE).First();
                string fundDisplay = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_DISPLAY_V1).First();
                string fundTitle = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_TITLE).First();
                // Title joins the short display text and the title with one space, for example "A"
                // and "B" give "A B".
                ATU_Data.FUND_TITLE = fundDisplay + " " + fundTitle;
                ATU_Data.PROPORTION = "0";
                ATU_Data.FUND_SHEET = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FACT_SHEET).First();
                ATU_Data.FUND_RISK_LEVEL = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_RISK_LEVEL).First().ToString();
                // Added before the switch so that ATU_Fund[index - 1] is this item when its slot
                // is revealed, which is the index the EntryN handlers rely on.
                ATU_Fund.Add(ATU_Data);
                
                // Reveals only the slot for this index; values outside 1 to 10 match no case.
                switch (index)
                {
                    case 1:
                        FundData_1_IsVisible(true, ATU_Data);
                        break;
                    case 2:
                        FundData_2_IsVisible(true, ATU_Data);
                        break;
                    case 3:
                        FundData_3_IsVisible(true, ATU_Data);
                        break;
                    case 4:
                        FundData_4_IsVisible(true, ATU_Data);
                        break;
                    case 5:
                        FundData_5_IsVisible(true, ATU_Data);
                        break;
                    case 6:
                        FundData_6_IsVisible(true, ATU_Data);
                        break;
                    case 7:
                        FundData_7_IsVisible(true, ATU_Data);
                        break;
                    case 8:
                        FundData_8_IsVisible(true, ATU_Data);
                        break;
                    case 9:
                        FundData_9_IsVisible(true, ATU_Data);
                        break;
                    case 10:
                        FundData_10_IsVisible(true, ATU_Data);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a lookup with no match, is shown raw; the finally block
                // still resets the page.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // The picker goes back to index 0 after every choice. Changing SelectedIndex can
                // raise SelectedIndexChanged again, and that nested call starts while
                // FlagRefreshSelect is still true.
                fundDataList.SelectedIndex = 0;
                FlagRefreshSelect = false;
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Wires the TextChanged handlers for all ten entries and applies tablet sizing. Each call
        /// adds another subscription, so calling it twice would run every handler twice per edit.
        /// </summary>
        private void Responsive()
        {
            this.Entry1.TextChanged += Entry1_TextChanged;
            this.Entry2.TextChanged += Entry2_TextChanged;
            this.Entry3.TextChanged += Entry3_TextChanged;
            this.Entry4.TextChanged += Entry4_TextChanged;
            this.Entry5.TextChanged += Entry5_TextChanged;
            this.Entry6.TextChanged += Entry6_TextChanged;
            this.Entry7.TextChanged += Entry7_TextChanged;
            this.Entry8.TextChanged += Entry8_TextChanged;
            this.Entry9.TextChanged += Entry9_TextChanged;
            this.Entry10.TextChanged += Entry10_TextChanged;
            // Sizes are changed only on tablets; on other idioms these controls keep their
            // existing values.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                this.trashcan1.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan1.HeightRequest = 25;
                this.trashcan1.WidthRequest = 25;
                this.trashcan2.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan2.HeightRequest = 25;
                this.trashcan2.WidthRequest = 25;
                this.trashcan3.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan3.HeightRequest = 25;
                this.trashcan3.WidthRequest = 25;
                this.trashcan4.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan4.HeightRequest = 25;
                this.trashcan4.WidthRequest = 25;
                this.trashcan5.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan5.HeightRequest = 25;
                this.trashcan5.WidthRequest = 25;
                this.trashcan6.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan6.HeightRequest = 25;
                this.trashcan6.WidthRequest = 25;
                this.trashcan7.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan7.HeightRequest = 25;
                this.trashcan7.WidthRequest = 25;
                this.trashcan8.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan8.HeightRequest = 25;
                this.trashcan8.WidthRequest = 25;
                this.trashcan9.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan9.HeightRequest = 25;
                this.trashcan9.WidthRequest = 25;
                this.trashcan10.Margin = new Thickness(0, 0, 10, 5);
                this.trashcan10.HeightRequest = 25;
                this.trashcan10.WidthRequest = 25;

                // Enlarges the header, buttons and picker-row area.
                this.NextButton.FontSize = 35;
                this.BtClick.Height = 75;
                this.RegularButton.FontSize = 25;
                this.RegularTUButton.FontSize = 25;
                this.RegularButton.Margin = new Thickness(40, 5, 5, 10);
                this.RegularTUButton.Margin = new Thickness(40, 5, 5, 10);
                this.LbTitle.Margin = new Thickness(20, 10, 10, 0);
                this.LbTitle2.Margin = new Thickness(20, 10, 10, 0);
                this.LbPolicyID.Margin = new Thickness(10, 0, 0, 0);
                this.LbTxt.Margin = new Thickness(40, 10, 10, 10);
                this.GdR2.Margin = new Thickness(40, 0, 40, 10);

                // The same margins, padding and icon sizes are repeated for each of the ten slots,
                // so a change to one slot's look should be copied to the others.
                this.fundName1.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName1.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet1.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund1.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos1.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos1.HeightRequest = 25;
                this.CheckHos1.WidthRequest = 25;
                this.fundName2.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName2.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet2.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund2.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos2.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos2.HeightRequest = 25;
                this.CheckHos2.WidthRequest = 25;
                this.fundName3.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName3.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet3.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund3.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos3.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos3.HeightRequest = 25;
                this.CheckHos3.WidthRequest = 25;
                this.fundName4.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName4.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet4.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund4.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos4.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos4.HeightRequest = 25;
                this.CheckHos4.WidthRequest = 25;
                this.fundName5.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName5.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet5.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund5.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos5.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos5.HeightRequest = 25;
                this.CheckHos5.WidthRequest = 25;
                this.fundName6.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName6.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet6.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund6.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos6.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos6.HeightRequest = 25;
                this.CheckHos6.WidthRequest = 25;
                this.fundName7.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName7.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet7.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund7.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos7.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos7.HeightRequest = 25;
                this.CheckHos7.WidthRequest = 25;
                this.fundName8.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName8.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet8.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund8.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos8.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos8.HeightRequest = 25;
                this.CheckHos8.WidthRequest = 25;
                this.fundName9.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName9.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet9.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund9.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos9.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos9.HeightRequest = 25;
                this.CheckHos9.WidthRequest = 25;
                this.fundName10.Margin = new Thickness(40, 10, 10, 10);
                this.SLfundName10.Margin = new Thickness(0, 0, 40, 0);
                this.SLfundSheet10.Margin = new Thickness(40, 10, 10, 10);
                this.Gfund10.Padding = new Thickness(0, 0, 40, 10);
                this.CheckHos10.Margin = new Thickness(0, 0, 10, 5);
                this.CheckHos10.HeightRequest = 25;
                this.CheckHos10.WidthRequest = 25;
                // Total row and picker get wider spacing, and the picker gets larger text.
                this.fundTotal.Margin = new Thickness(40, 10, 10, 10);
                this.GfundTotal.Padding = new Thickness(0, 0, 40, 10);
                this.fundDataList.Margin = new Thickness(10, 10, 0, 10);
                this.fundDataList.FontSize = 30;
            }
        }
        /// <summary>
        /// Keeps slot 1's text and ATU_Fund[0].PROPORTION in step, then triggers a recompute of the
        /// total. Entries 2 to 4 below follow the same pattern for indexes 1 to 3.
        /// </summary>
        private async void Entry1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Never set to false, so the recompute at the end runs after every change.
            bool SumAll = true;
            try
            {
                // The checked path runs only for a user edit that changes the stored value.
                // Examples are "0", text equal to what is already stored, or any change while a
                // refresh flag is set; all of these go to the else branch.
                if (e.NewTextValue != "0" && ATU_Fund[0].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    // When VulnerabilityFlg is on, the fund's fact sheet must be marked as read
                    // before its proportion can change.
                    if (VulnerabilityFlg && !ATU_Fund[0].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        // Reverting raises TextChanged again. If the old text equals the stored
                        // PROPORTION, the nested call takes the else branch and leaves the value
                        // unchanged.
                        Entry1.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry1.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            // Empty input clears the proportion, and the "0" set next raises
                            // TextChanged again. The nested call takes the else branch and stores
                            // "0", so slot 1 ends with "0" rather than null.
                            ATU_Fund[0].PROPORTION = null;
                            Entry1.Text = "0";
                        }
                        else
                        {
                            // Parses with the current culture; text such as "abc" throws and lands
                            // in the catch.
                            double check = double.Parse(Entry1.Text);
                            // Only values above 100 are rejected. For example, "100" is stored,
                            // while "100.5" brings back the previous text.
                            if (check > 100)
                            {
                                Entry1.Text = e.OldTextValue;
                            }
                            else { ATU_Fund[0].PROPORTION = Entry1.Text; }
                        }
                    }
                }
                else
                {
                    // During a full refresh nothing is written back. Otherwise the text is stored
                    // as typed, so "0" from the user or from code becomes PROPORTION "0".
                    if (FlagRefresh)
                    {
                    }
                    else
                    {
                        ATU_Fund[0].PROPORTION = Entry1.Text;
                    }
                }
            }
            catch
            {
                // Any failure, including a parse error or a missing ATU_Fund item, resets the text
                // to "0". That raises the handler again unless the text was already "0".
                Entry1.Text = "0";
            }
            // Not awaited, so the total is recomputed after every change, including reverted and
            // rejected ones, while this handler returns.
            if(SumAll)SumAllFundDataAsync();
        }
        /// <summary>
        /// Same flow as Entry1_TextChanged for slot 2 and ATU_Fund[1].
        /// </summary>
        private async void Entry2_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                if (e.NewTextValue != "0" && ATU_Fund[1].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    // Same fact-sheet gate, checked against the second fund's status.
                    if (VulnerabilityFlg && !ATU_Fund[1].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry2.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry2.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            // The order here is the reverse of slot 1. Setting "0" first lets the
                            // nested call store "0", and the next line then overwrites it, so
                            // empty input ends as null.
                            Entry2.Text = "0";
                            ATU_Fund[1].PROPORTION = null;
                        }
                        else
                        {
                            // Non-numeric text throws here and is reset to "0" by the catch.
                            double check = double.Parse(Entry2.Text);
                            if (check > 100)
                            {
                                Entry2.Text = e.OldTextValue;
                            }
                            else { ATU_Fund[1].PROPORTION = Entry2.Text; }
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
                        // Also runs while FlagRefreshSelect is set, so text set by code during
                        // fund selection is stored.
                        ATU_Fund[1].PROPORTION = Entry2.Text;
                    }
                }
            }
            catch
            {
                Entry2.Text = "0";
            }
            // Recompute runs after every change to slot 2, without being awaited.
            if (SumAll) SumAllFundDataAsync();
        }
        /// <summary>
        /// Same flow as Entry1_TextChanged for slot 3 and ATU_Fund[2].
        /// </summary>
        private async void Entry3_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                if (e.NewTextValue != "0" && ATU_Fund[2].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !ATU_Fund[2].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry3.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry3.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            // As in slot 2, the text is reset before the value is cleared, so
                            // empty input leaves PROPORTION null.
                            Entry3.Text = "0";
                            ATU_Fund[2].PROPORTION = null;
                        }
                        else
                        {
                            // Values above 100 bring back the previous text; parse failures go to
                            // the catch.
                            double check = double.Parse(Entry3.Text);
                            if (check > 100)
                            {
                                Entry3.Text = e.OldTextValue;
                            }
                            else { ATU_Fund[2].PROPORTION = Entry3.Text; }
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
                        // Writes back unless a full refresh (FlagRefresh) is in progress.
                        ATU_Fund[2].PROPORTION = Entry3.Text;
                    }
                }
            }
            catch
            {
                // Resetting to "0" raises TextChanged again, and the nested call stores "0" unless
                // a refresh flag blocks it.
                Entry3.Text = "0";
            }
            if (SumAll) SumAllFundDataAsync();
        }
        /// <summary>
        /// Same flow as Entry1_TextChanged for slot 4 and ATU_Fund[3].
        /// </summary>
        private async void Entry4_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                if (e.NewTextValue != "0" && ATU_Fund[3].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !ATU_Fund[3].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry4.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry4.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            // As in slots 2 and 3, empty input ends with PROPORTION null, because
                            // the null is written after the nested "0" update.
                            Entry4.Text = "0";
                            ATU_Fund[3].PROPORTION = null;
                        }
                        else
                        {
                            double check = double.Parse(Entry4.Text);
                            if (check > 100)
                            {
                                // Reverting to the old text raises TextChanged again with that
                                // text.
                                Entry4.Text = e.OldTextValue;
                            }
                            else { ATU_Fund[3].PROPORTION = Entry4.Text; }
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
                        ATU_Fund[3].PROPORTION = Entry4.Text;
                    }
                }
            }
            catch
            {
                Entry4.Text = "0";
            }
            // Recompute runs after every change to slot 4, without being awaited.
            if (SumAll) SumAllFundDataAsync();
        }
    }
}
