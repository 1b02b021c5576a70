/*
 * Runs a page where the user picks up to ten funds from a picker and types a percentage share for
 * each, with a running total shown in a label. Picking a fund appends a UL_Fund_Change to RP_Fund
 * and reveals the row for that position, so Entry n always edits RP_Fund[n-1]. Each entry's
 * TextChanged handler validates the typed share, writes it to that item's PROPORTION, and then
 * recomputes the total across all ten entries. The FlagRefresh and FlagRefreshSelect flags are
 * shared with these handlers, so text set by code during a refresh or a new selection skips the
 * validation path. Responsive wires the entry handlers and, on tablets, enlarges the layout.
 */
using CustomerApp.Utilitys;
using Plugin.Settings;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Json;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using CustomerApp.Model;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
	public partial class FundAllocationRP : ContentPage
	{
        /// <summary>
        /// Adds the ten entry texts as doubles and shows the result in LbSumAll. Empty entries
        /// count as zero, so with only Entry1 = "60" and Entry2 = "40" the label reads "100". Any
        /// entry that double.Parse rejects stops the whole sum, leaves the label unchanged and
        /// shows the exception message in an alert.
        /// </summary>
        private async Task SumAllFundDataAsync()
        {
            try
            {
                string ValueEntry1 = !string.IsNullOrEmpty(Entry1.Text) ? Entry1.Text : "0";
                string ValueEntry2 = !string.IsNullOrEmpty(Entry2.Text) ? Entry2.Text : "0";
                string ValueEntry3 = !string.IsNullOrEmpty(Entry3.Text) ? Entry3.Text : "0";
                string ValueEntry4 = !string.IsNullOrEmpty(Entry4.Text) ? Entry4.Text : "0";
                string ValueEntry5 = !string.IsNullOrEmpty(Entry5.Text) ? Entry5.Text : "0";
                string ValueEntry6 = !string.IsNullOrEmpty(Entry6.Text) ? Entry6.Text : "0";
                string ValueEntry7 = !string.IsNullOrEmpty(Entry7.Text) ? Entry7.Text : "0";
                string ValueEntry8 = !string.IsNullOrEmpty(Entry8.Text) ? Entry8.Text : "0";
                string ValueEntry9 = !string.IsNullOrEmpty(Entry9.Text) ? Entry9.Text : "0";
                string ValueEntry10 = !string.IsNullOrEmpty(Entry10.Text) ? Entry10.Text : "0";

                // double.Parse uses the current culture, so decimal and group separators are read
                // according to the device settings.
                double SumAll = double.Parse(ValueEntry1) + double.Parse(ValueEntry2) + double.Parse(ValueEntry3) + double.Parse(ValueEntry4) + double.Parse(ValueEntry5) + double.Parse(ValueEntry6) + double.Parse(ValueEntry7) + double.Parse(ValueEntry8) + double.Parse(ValueEntry9) + double.Parse(ValueEntry10);

                // The format keeps group separators and at most two decimals, rounding the rest:
                // 1234.567 becomes "1,234.57" and 50.5 stays "50.5".
                LbSumAll.Text = SumAll.ToString("#,##0.##");
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Handles a pick from fundDataList. It turns the picked display text into a fund code and
        /// rejects the pick when ten funds are already chosen or the code is already in RP_Fund.
        /// Otherwise it appends a new UL_Fund_Change and reveals the row for its position. The
        /// loading popup is hidden on every exit, by the calls before each alert or by the finally
        /// block.
        /// </summary>
        private async void fundDataList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();

                // While this flag is true, the entry TextChanged handlers skip validation and copy
                // the entry text straight into PROPORTION, so text set while a row is revealed is
                // not checked as user input. The finally block clears it even when an exception
                // occurs.
                FlagRefreshSelect = true;

                Picker pick = (Picker)sender;
                var fundCodeSel = pick.SelectedItem;
                // Ten is the most rows the page offers, matching the ten FundData_n_IsVisible
                // methods and the ten entries.
                if (RP_Fund.Count == 10)
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "สามารถเลือกกองทุนได้ไม่เกิน 10 กองทุน", "OK");
                    return;
                }

                // When the selection equals this fixed text, nothing is added; the finally block
                // still hides the loading popup and clears the flag.
                if (fundCodeSel.ToString() == "เลือกกองทุน")
                {
                    return;
                }

                // The picker item is matched against FUND_DISPLAY_V4 to find the fund code. First
                // throws when no fund matches, which lands in the catch and shows the exception
                // message.
                var fundCodeSelText = fundData.Where(w => w.FUND_DISPLAY_V4 == fundCodeSel.ToString()).Select(s => s.FUND_CODE).First();
                // Duplicates are detected by FUND_CODE, not by display text.
                var checkFund = RP_Fund.Select(s => s.FUND_CODE).Contains(fundCodeSelText);

                if (checkFund)
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "ไม่สามารถเลือกกองทุนเดิมซ้ำได้", "OK");
                    return;
                }

                // index is the 1-based slot the new fund will take, computed before the Add below.
                // With three funds already chosen, the new one becomes RP_Fund[3] and is shown in
                // row 4, next to Entry4.
                var index = RP_Fund.Count + 1;
                if (index > 10)
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "พบข้อผิดพลาด กรุณาลองใหม่อีกครั้งภายหลัง", "OK");
                    return;
                }

                // The new item starts with PROPORTION "0", its title joins FUND_DISPLAY_V1 and
                // FUND_TITLE with a space, and FUND_RISK_LEVEL is stored as text.
                UL_Fund_Change UL_Fund_Change = new UL_Fund_Change();
                UL_Fund_Change.FUND_CODE = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_CODE).First();
                var fundDisplay = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_DISPLAY_V1).First();
                var fundTitle = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_TITLE).First();
                UL_Fund_Change.FUND_TITLE = fundDisplay + " " + fundTitle;
                UL_Fund_Change.PROPORTION = "0";
                UL_Fund_Change.FUND_SHEET = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FACT_SHEET).First();
                UL_Fund_Change.FUND_RISK_LEVEL = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_RISK_LEVEL).First().ToString();

                RP_Fund.Add(UL_Fund_Change);

                // Each case reveals the numbered row and passes the new item so that row shows
                // this fund.
                switch (index)
                {
                    case 1:
                        FundData_1_IsVisible(true, UL_Fund_Change);
                        break;
                    case 2:
                        FundData_2_IsVisible(true, UL_Fund_Change);
                        break;
                    case 3:
                        FundData_3_IsVisible(true, UL_Fund_Change);
                        break;
                    case 4:
                        FundData_4_IsVisible(true, UL_Fund_Change);
                        break;
                    case 5:
                        FundData_5_IsVisible(true, UL_Fund_Change);
                        break;
                    case 6:
                        FundData_6_IsVisible(true, UL_Fund_Change);
                        break;
                    case 7:
                        FundData_7_IsVisible(true, UL_Fund_Change);
                        break;
                    case 8:
                        FundData_8_IsVisible(true, UL_Fund_Change);
                        break;
                    case 9:
                        FundData_9_IsVisible(true, UL_Fund_Change);
                        break;
                    case 10:
                        FundData_10_IsVisible(true, UL_Fund_Change);
                        break;
                }
                // Resetting the picker to its first item raises SelectedIndexChanged again, so
                // this same handler runs once more with the item at index 0.
                fundDataList.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // Any exception above is shown as an alert with its message, including a null
                // SelectedItem or a failed lookup.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                FlagRefreshSelect = false;
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Subscribes the ten entry handlers. On tablets only, it also enlarges the trash and check
        /// icons to 25 by 25, raises font sizes, and widens margins and padding for every fund row,
        /// the total row and the picker. Each call adds another subscription, so a second call
        /// would run every entry handler twice per text change.
        /// </summary>
        private void Responsive()
        {
            Entry1.TextChanged += Entry1_TextChanged;
            Entry2.TextChanged += Entry2_TextChanged;
            Entry3.TextChanged += Entry3_TextChanged;
            Entry4.TextChanged += Entry4_TextChanged;
            Entry5.TextChanged += Entry5_TextChanged;
            Entry6.TextChanged += Entry6_TextChanged;
            Entry7.TextChanged += Entry7_TextChanged;
            Entry8.TextChanged += Entry8_TextChanged;
            Entry9.TextChanged += Entry9_TextChanged;
            Entry10.TextChanged += Entry10_TextChanged;

            // On phones nothing below runs, and the sizes set in the layout stay as they are.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                trashcan1.Margin = new Thickness(0, 0, 10, 5);
                trashcan1.HeightRequest = 25;
                trashcan1.WidthRequest = 25;

                trashcan2.Margin = new Thickness(0, 0, 10, 5);
                trashcan2.HeightRequest = 25;
                trashcan2.WidthRequest = 25;

                trashcan3.Margin = new Thickness(0, 0, 10, 5);
                trashcan3.HeightRequest = 25;
                trashcan3.WidthRequest = 25;

                trashcan4.Margin = new Thickness(0, 0, 10, 5);
                trashcan4.HeightRequest = 25;
                trashcan4.WidthRequest = 25;

                trashcan5.Margin = new Thickness(0, 0, 10, 5);
                trashcan5.HeightRequest = 25;
                trashcan5.WidthRequest = 25;

                trashcan6.Margin = new Thickness(0, 0, 10, 5);
                trashcan6.HeightRequest = 25;
                trashcan6.WidthRequest = 25;

                trashcan7.Margin = new Thickness(0, 0, 10, 5);
                trashcan7.HeightRequest = 25;
                trashcan7.WidthRequest = 25;

                trashcan8.Margin = new Thickness(0, 0, 10, 5);
                trashcan8.HeightRequest = 25;
                trashcan8.WidthRequest = 25;

                trashcan9.Margin = new Thickness(0, 0, 10, 5);
                trashcan9.HeightRequest = 25;
                trashcan9.WidthRequest = 25;

                trashcan10.Margin = new Thickness(0, 0, 10, 5);
                trashcan10.HeightRequest = 25;
                trashcan10.WidthRequest = 25;

                NextButton.FontSize = 35;
                BtClick.Height = 75;

                LbTitle.Margin = new Thickness(20, 10, 10, 0);
                LbTitle2.Margin = new Thickness(20, 10, 10, 0);
                LbPolicyID.Margin = new Thickness(10, 0, 0, 0);
                LbTxt.Margin = new Thickness(40, 10, 10, 10);
                GdR2.Margin = new Thickness(40, 0, 40, 10);

                //Fund 1
                fundName1.Margin = new Thickness(40, 10, 10, 10);
                // Rows 1 to 10 repeat the same settings, keeping each fund row on the 40-unit side
                // inset also used by LbTxt and GdR2.
                SLfundName1.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet1.Margin = new Thickness(40, 10, 10, 10);
                Gfund1.Padding = new Thickness(0, 0, 40, 10);

                CheckHos1.Margin = new Thickness(0, 0, 10, 5);
                CheckHos1.HeightRequest = 25;
                CheckHos1.WidthRequest = 25;

                //Fund 2
                fundName2.Margin = new Thickness(40, 10, 10, 10);
                SLfundName2.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet2.Margin = new Thickness(40, 10, 10, 10);
                Gfund2.Padding = new Thickness(0, 0, 40, 10);

                CheckHos2.Margin = new Thickness(0, 0, 10, 5);
                CheckHos2.HeightRequest = 25;
                CheckHos2.WidthRequest = 25;

                //Fund 3
                fundName3.Margin = new Thickness(40, 10, 10, 10);
                SLfundName3.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet3.Margin = new Thickness(40, 10, 10, 10);
                Gfund3.Padding = new Thickness(0, 0, 40, 10);

                CheckHos3.Margin = new Thickness(0, 0, 10, 5);
                CheckHos3.HeightRequest = 25;
                CheckHos3.WidthRequest = 25;

                //Fund 4
                fundName4.Margin = new Thickness(40, 10, 10, 10);
                SLfundName4.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet4.Margin = new Thickness(40, 10, 10, 10);
                Gfund4.Padding = new Thickness(0, 0, 40, 10);

                CheckHos4.Margin = new Thickness(0, 0, 10, 5);
                CheckHos4.HeightRequest = 25;
                CheckHos4.WidthRequest = 25;

                //Fund 5
                fundName5.Margin = new Thickness(40, 10, 10, 10);
                SLfundName5.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet5.Margin = new Thickness(40, 10, 10, 10);
                Gfund5.Padding = new Thickness(0, 0, 40, 10);

                CheckHos5.Margin = new Thickness(0, 0, 10, 5);
                CheckHos5.HeightRequest = 25;
                CheckHos5.WidthRequest = 25;

                //Fund 6
                fundName6.Margin = new Thickness(40, 10, 10, 10);
                SLfundName6.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet6.Margin = new Thickness(40, 10, 10, 10);
                Gfund6.Padding = new Thickness(0, 0, 40, 10);

                CheckHos6.Margin = new Thickness(0, 0, 10, 5);
                CheckHos6.HeightRequest = 25;
                CheckHos6.WidthRequest = 25;

                //Fund 7
                fundName7.Margin = new Thickness(40, 10, 10, 10);
                SLfundName7.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet7.Margin = new Thickness(40, 10, 10, 10);
                Gfund7.Padding = new Thickness(0, 0, 40, 10);

                CheckHos7.Margin = new Thickness(0, 0, 10, 5);
                CheckHos7.HeightRequest = 25;
                CheckHos7.WidthRequest = 25;

                //Fund 8
                fundName8.Margin = new Thickness(40, 10, 10, 10);
                SLfundName8.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet8.Margin = new Thickness(40, 10, 10, 10);
                Gfund8.Padding = new Thickness(0, 0, 40, 10);

                CheckHos8.Margin = new Thickness(0, 0, 10, 5);
                CheckHos8.HeightRequest = 25;
                CheckHos8.WidthRequest = 25;

                //Fund 9
                fundName9.Margin = new Thickness(40, 10, 10, 10);
                SLfundName9.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet9.Margin = new Thickness(40, 10, 10, 10);
                Gfund9.Padding = new Thickness(0, 0, 40, 10);

                CheckHos9.Margin = new Thickness(0, 0, 10, 5);
                CheckHos9.HeightRequest = 25;
                CheckHos9.WidthRequest = 25;

                //Fund 10
                fundName10.Margin = new Thickness(40, 10, 10, 10);
                SLfundName10.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet10.Margin = new Thickness(40, 10, 10, 10);
                Gfund10.Padding = new Thickness(0, 0, 40, 10);

                CheckHos10.Margin = new Thickness(0, 0, 10, 5);
                CheckHos10.HeightRequest = 25;
                CheckHos10.WidthRequest = 25;

                //Fund Total
                fundTotal.Margin = new Thickness(40, 10, 10, 10);
                GfundTotal.Padding = new Thickness(0, 0, 40, 10);

                //Select Fund
                fundDataList.Margin = new Thickness(10, 10, 0, 10);
                fundDataList.FontSize = 30;
            }
        }

        /// <summary>
        /// Validates the share typed into Entry1 and stores it in RP_Fund[0].PROPORTION, so it
        /// needs at least one fund in RP_Fund; with an empty list the index throws and the catch
        /// resets the entry to "0". The checking branch runs only for real edits: a new value other
        /// than "0" that differs from the stored one, with neither refresh flag set.
        /// </summary>
        private async void Entry1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Never set to false here, so the total is recomputed after every call, including
            // edits that were reverted.
            bool SumAll = true;

            try
            {
                if (e.NewTextValue != "0" && RP_Fund[0].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    // When VulnerabilityFlg is set and the fund's FUND_SHEET_STATUS is false, the
                    // edit is refused. The alert is awaited first, and only after it is dismissed
                    // is the old text put back.
                    if (VulnerabilityFlg && !RP_Fund[0].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry1.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry1.Text;
                        if (string.IsNullOrEmpty(chechStr) == true)
                        {
                            // Assigning Text raises TextChanged again. The nested call sees "0",
                            // fails the first test and stores "0" in the else branch; this line
                            // then overwrites PROPORTION with null.
                            Entry1.Text = "0";
                            RP_Fund[0].PROPORTION = null;
                        }
                        else
                        {
                            // Text that is not a number, such as "12a", makes Double.Parse throw,
                            // and the catch sets the entry to "0". Only the upper bound is
                            // checked, so typing "150" after "15" puts "15" back.
                            var check = Double.Parse(Entry1.Text);
                            if (check > 100)
                            {
                                Entry1.Text = e.OldTextValue;
                            }
                            else
                            {
                                RP_Fund[0].PROPORTION = Entry1.Text;
                            }
                        }
                    }
                }
                else
                { 
                    // During FlagRefresh nothing is written back. Otherwise the text is copied as
                    // is, including "0" and text set while a fund is being added.
                    if (FlagRefresh)
                    {
                    }
                    else
                    {
                        RP_Fund[0].PROPORTION = Entry1.Text;
                    }
                }
            }
            catch
            {
                // Any failure resets the entry, such as an unparsable value or a missing RP_Fund
                // item. That assignment re-enters this handler with "0".
                Entry1.Text = "0";
            }
            if (SumAll)
                SumAllFundDataAsync();
        }

        /// <summary>
        /// Same steps as Entry1_TextChanged, bound to Entry2 and RP_Fund[1], which exists only
        /// after a second fund has been picked.
        /// </summary>
        private async void Entry2_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;

            try
            {
                if (e.NewTextValue != "0" && RP_Fund[1].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RP_Fund[1].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry2.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry2.Text;
                        if (string.IsNullOrEmpty(chechStr) == true)
                        {
                            Entry2.Text = "0";
                            RP_Fund[1].PROPORTION = null;
                        }
                        else
                        {
                            // Exactly 100 is accepted, because only values above 100 are reverted.
                            var check = Double.Parse(Entry2.Text);
                            if (check > 100)
                            {
                                Entry2.Text = e.OldTextValue;
                            }
                            else
                            {
                                RP_Fund[1].PROPORTION = Entry2.Text;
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
                        RP_Fund[1].PROPORTION = Entry2.Text;
                    }
                }
            }
            catch
            {
                // Resetting to "0" re-enters this handler, where "0" takes the else branch and is
                // stored as PROPORTION unless FlagRefresh is set.
                Entry2.Text = "0";
            }
            if (SumAll)
                SumAllFundDataAsync();
        }

        /// <summary>
        /// Mirrors Entry1_TextChanged for Entry3 and RP_Fund[2], the fund picked third.
        /// </summary>
        private async void Entry3_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;

            try
            {
                if (e.NewTextValue != "0" && RP_Fund[2].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RP_Fund[2].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                        Entry3.Text = e.OldTextValue;
                    }
                    else
                    {
                        string chechStr = Entry3.Text;
                        if (string.IsNullOrEmpty(chechStr) == true)
                        {
                            Entry3.Text = "0";
                            RP_Fund[2].PROPORTION = null;
                        }
                        else
                        {
                            // PROPORTION keeps the entry text, not the parsed number, so "99.5" is
                            // stored exactly as typed.
                            var check = Double.Parse(Entry3.Text);
                            if (check > 100)
                            {
                                Entry3.Text = e.OldTextValue;
                            }
                            else
                            {
                                RP_Fund[2].PROPORTION = Entry3.Text;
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
                        RP_Fund[2].PROPORTION = Entry3.Text;
                    }
                }
            }
            catch
            {
                Entry3.Text = "0";
            }
            // SumAllFundDataAsync is called without await, so this handler returns before any
            // alert raised by the sum is dismissed.
            if (SumAll)
                SumAllFundDataAsync();
        }
    }
}
