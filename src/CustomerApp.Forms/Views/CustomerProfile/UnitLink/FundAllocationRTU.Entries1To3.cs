/*
 * Code-behind for a page where the user picks up to ten funds and types a percentage proportion
 * for each. Choosing a fund in the picker appends a UL_Fund_Change to RTU_Fund and shows the
 * matching numbered row. Each row's Entry writes its text back to that entry's PROPORTION and then
 * recomputes the total label. The entry handlers read the shared flags FlagRefresh,
 * FlagRefreshSelect and VulnerabilityFlg, and the per-fund FUND_SHEET_STATUS that FundSheetTapped
 * sets. Responsive must run once to attach the handlers for Entry1 to Entry10; on tablets it also
 * resizes the page's controls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Model;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationRTU : ContentPage
    {
        #region Fund Summary
        /// <summary>
        /// Adds the ten entries and shows the sum in LbSumAll. Empty or null entry text counts as
        /// "0".
        /// </summary>
        async Task SumAllFundDataAsync()
        {
            try
            {
                string e1 = !string.IsNullOrEmpty(Entry1.Text) ? Entry1.Text : "0";  
                string e2 = !string.IsNullOrEmpty(Entry2.Text) ? Entry2.Text : "0";
                string e3 = !string.IsNullOrEmpty(Entry3.Text) ? Entry3.Text : "0";
                string e4 = !string.IsNullOrEmpty(Entry4.Text) ? Entry4.Text : "0";
                string e5 = !string.IsNullOrEmpty(Entry5.Text) ? Entry5.Text : "0";
                string e6 = !string.IsNullOrEmpty(Entry6.Text) ? Entry6.Text : "0";
                string e7 = !string.IsNullOrEmpty(Entry7.Text) ? Entry7.Text : "0";
                string e8 = !string.IsNullOrEmpty(Entry8.Text) ? Entry8.Text : "0";
                string e9 = !string.IsNullOrEmpty(Entry9.Text) ? Entry9.Text : "0";
                string e10 = !string.IsNullOrEmpty(Entry10.Text) ? Entry10.Text : "0";

                // double.Parse uses the current culture. Any entry that does not parse, such as
                // "abc", throws before LbSumAll is assigned, so the label keeps its old value and
                // the catch below shows the message.
                double total = double.Parse(e1) + double.Parse(e2) + double.Parse(e3) + double.Parse(e4) + double.Parse(e5) 
                  + double.Parse(e6) + double.Parse(e7) + double.Parse(e8) + double.Parse(e9) + double.Parse(e10);

                // The "#,##0.##" format groups thousands and keeps at most two decimals. For
                // example, 50 + 30.5 shows "80.5" and 1234.567 shows "1,234.57".
                LbSumAll.Text = total.ToString("#,##0.##");
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        #endregion

        #region Fund Sheet
        /// <summary>
        /// The tap gesture's CommandParameter picks the fund row, "1" to "3". Any other parameter
        /// does nothing here.
        /// </summary>
        private async void FundSheetTapped(object sender, EventArgs e)
        {
            if (((TappedEventArgs)e).Parameter.ToString() == "1") //f1
            {
                // new Uri throws on a malformed FACT_SHEET string. The exception then leaves this
                // async void handler before the status flag below is set.
                await Launcher.OpenAsync(new Uri(fundData_1.FACT_SHEET));
            }
            else if (((TappedEventArgs)e).Parameter.ToString() == "2") //f2
            {
                await Launcher.OpenAsync(new Uri(fundData_2.FACT_SHEET));
            }
            else if (((TappedEventArgs)e).Parameter.ToString() == "3") //f3
            {
                await Launcher.OpenAsync(new Uri(fundData_3.FACT_SHEET));
            }
            // Runs after the launcher call returns. It records that the fact sheet for that row
            // was opened, which the entry handlers check when VulnerabilityFlg is set. RTU_Fund
            // must already hold at least that many items.
            switch (((TappedEventArgs)e).Parameter.ToString())
            {
                case "1": RTU_Fund[0].FUND_SHEET_STATUS = true; break;
                case "2": RTU_Fund[1].FUND_SHEET_STATUS = true; break;
                case "3": RTU_Fund[2].FUND_SHEET_STATUS = true; break;
            }
        }
        #endregion

        #region add new fund 
        /// <summary>
        /// Adds the fund chosen in the picker as the next row, up to ten rows in total.
        /// </summary>
        private async void fundDataList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();
                // While this is true, the entry TextChanged handlers skip the fact-sheet and
                // over-100 checks. They only copy the entry text into PROPORTION, so rows filled
                // in here are not blocked or reverted.
                FlagRefreshSelect = true;
                var pick = sender as Picker;
                var fundCodeSel = pick.SelectedItem.ToString();

                // With ten funds already added, the choice is refused with an alert and nothing
                // else changes.
                if(RTU_Fund.Count == 10)
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "สามารถเลือกกองทุนได้ไม่เกิน 10 กองทุน", "OK");
                }
                else if (fundCodeSel != "เลือกกองทุน")
                {
                    // The picker shows FUND_DISPLAY_V4 text, so the code is found by matching that
                    // text. First throws InvalidOperationException when no fund matches, and the
                    // catch below shows that message.
                    var fundCodeSelText = fundData.Where(w => w.FUND_DISPLAY_V4 == fundCodeSel).Select(s => s.FUND_CODE).First().ToString();

                    // A fund code already in RTU_Fund is refused, so each code appears at most
                    // once.
                    var checkFund = RTU_Fund.Select(s => s.FUND_CODE).Contains(fundCodeSelText);
                    if (checkFund) {
                        await PopupExtension.HideLoading();
                        await DisplayAlert("แจ้งเตือน", "ไม่สามารถเลือกกองทุนเดิมซ้ำได้", "OK");
                    }
                    else {
                        // This is the 1-based row number for the new fund. For example, with two
                        // funds already added, index is 3 and row 3 is filled.
                        int index = (RTU_Fund.Count) + 1;
                        if (index > 10) //limit allocate fund 10
                        {
                            await PopupExtension.HideLoading();
                            await DisplayAlert("แจ้งเตือน", "พบข้อผิดพลาด กรุณาลองใหม่อีกครั้งภายหลัง", "OK");
                        }
                        else
                        {
                            UL_Fund_Change f = new UL_Fund_Change();
                            f.FUND_CODE = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_CODE).First();

                            var fundDisplay = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_DISPLAY_V1).First();
                            var fundTitle = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_TITLE).First();
                            // The row title joins FUND_DISPLAY_V1 and FUND_TITLE with a single
                            // space.
                            f.FUND_TITLE = fundDisplay + " " + fundTitle;
                            // A new fund starts at a proportion of "0".
                            f.PROPORTION = "0";
                            f.FUND_SHEET = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FACT_SHEET).First();
                            f.FUND_RISK_LEVEL = fundData.Where(w => w.FUND_CODE == fundCodeSelText).Select(s => s.FUND_RISK_LEVEL).First().ToString();


                            // The fund is added before its row is shown, so RTU_Fund[index - 1]
                            // exists when the row's entry handler next reads it.
                            RTU_Fund.Add(f);
                            switch (index)
                            {
                                case 1: FundData_1_IsVisible(true, f); break;//Grid 1 txt_fundName
                                case 2: FundData_2_IsVisible(true, f); break;
                                case 3: FundData_3_IsVisible(true, f); break;
                                case 4: FundData_4_IsVisible(true, f); break;
                                case 5: FundData_5_IsVisible(true, f); break;
                                case 6: FundData_6_IsVisible(true, f); break;
                                case 7: FundData_7_IsVisible(true, f); break;
                                case 8: FundData_8_IsVisible(true, f); break;
                                case 9: FundData_9_IsVisible(true, f); break;
                                case 10: FundData_10_IsVisible(true, f); break;
                            }
                            // Changing SelectedIndex raises this handler again, now for the first
                            // item. That call returns without adding anything only when the first
                            // item's text equals the literal compared above.
                            fundDataList.SelectedIndex = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs on every path, including the alert branches that already hid the loader.
                // This keeps the entry handlers from being left with their checks off.
                FlagRefreshSelect = false;
                await PopupExtension.HideLoading();
            }
        }
#endregion

        #region responsive ipad

        /// <summary>
        /// Attaches the TextChanged handler of each of the ten entries on every device. Each extra
        /// call would add another subscription, so each handler would then run once per call.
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

            // Everything below runs only on tablets. It enlarges the buttons, picker font and
            // delete icons, and widens the margins and padding of each of the ten fund rows and
            // the total row.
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
                RegularButton.FontSize = 25;
                LbTitle.Margin = new Thickness(20, 10, 10, 0);
                LbTitle2.Margin = new Thickness(20, 10, 10, 0);
                LbPolicyID.Margin = new Thickness(10, 0, 0, 0);
                LbTxt.Margin = new Thickness(40, 10, 10, 10);
                GdR2.Margin = new Thickness(40, 0, 40, 10);

                fundName1.Margin = new Thickness(40, 10, 10, 10);
                SLfundName1.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet1.Margin = new Thickness(40, 10, 10, 10);
                Gfund1.Padding = new Thickness(0, 0, 40, 10);
                CheckHos1.Margin = new Thickness(0, 0, 10, 5);
                CheckHos1.HeightRequest = 25;
                CheckHos1.WidthRequest = 25;

                fundName2.Margin = new Thickness(40, 10, 10, 10);
                SLfundName2.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet2.Margin = new Thickness(40, 10, 10, 10);
                Gfund2.Padding = new Thickness(0, 0, 40, 10);
                CheckHos2.Margin = new Thickness(0, 0, 10, 5);
                CheckHos2.HeightRequest = 25;
                CheckHos2.WidthRequest = 25;

                fundName3.Margin = new Thickness(40, 10, 10, 10);
                SLfundName3.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet3.Margin = new Thickness(40, 10, 10, 10);
                Gfund3.Padding = new Thickness(0, 0, 40, 10);
                CheckHos3.Margin = new Thickness(0, 0, 10, 5);
                CheckHos3.HeightRequest = 25;
                CheckHos3.WidthRequest = 25;

                fundName4.Margin = new Thickness(40, 10, 10, 10);
                SLfundName4.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet4.Margin = new Thickness(40, 10, 10, 10);
                Gfund4.Padding = new Thickness(0, 0, 40, 10);
                CheckHos4.Margin = new Thickness(0, 0, 10, 5);
                CheckHos4.HeightRequest = 25;
                CheckHos4.WidthRequest = 25;

                fundName5.Margin = new Thickness(40, 10, 10, 10);
                SLfundName5.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet5.Margin = new Thickness(40, 10, 10, 10);
                Gfund5.Padding = new Thickness(0, 0, 40, 10);
                CheckHos5.Margin = new Thickness(0, 0, 10, 5);
                CheckHos5.HeightRequest = 25;
                CheckHos5.WidthRequest = 25;

                fundName6.Margin = new Thickness(40, 10, 10, 10);
                SLfundName6.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet6.Margin = new Thickness(40, 10, 10, 10);
                Gfund6.Padding = new Thickness(0, 0, 40, 10);
                CheckHos6.Margin = new Thickness(0, 0, 10, 5);
                CheckHos6.HeightRequest = 25;
                CheckHos6.WidthRequest = 25;

                fundName7.Margin = new Thickness(40, 10, 10, 10);
                SLfundName7.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet7.Margin = new Thickness(40, 10, 10, 10);
                Gfund7.Padding = new Thickness(0, 0, 40, 10);
                CheckHos7.Margin = new Thickness(0, 0, 10, 5);
                CheckHos7.HeightRequest = 25;
                CheckHos7.WidthRequest = 25;

                fundName8.Margin = new Thickness(40, 10, 10, 10);
                SLfundName8.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet8.Margin = new Thickness(40, 10, 10, 10);
                Gfund8.Padding = new Thickness(0, 0, 40, 10);
                CheckHos8.Margin = new Thickness(0, 0, 10, 5);
                CheckHos8.HeightRequest = 25;
                CheckHos8.WidthRequest = 25;

                fundName9.Margin = new Thickness(40, 10, 10, 10);
                SLfundName9.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet9.Margin = new Thickness(40, 10, 10, 10);
                Gfund9.Padding = new Thickness(0, 0, 40, 10);
                CheckHos9.Margin = new Thickness(0, 0, 10, 5);
                CheckHos9.HeightRequest = 25;
                CheckHos9.WidthRequest = 25;

                fundName10.Margin = new Thickness(40, 10, 10, 10);
                SLfundName10.Margin = new Thickness(0, 0, 40, 0);
                SLfundSheet10.Margin = new Thickness(40, 10, 10, 10);
                Gfund10.Padding = new Thickness(0, 0, 40, 10);
                CheckHos10.Margin = new Thickness(0, 0, 10, 5);
                CheckHos10.HeightRequest = 25;
                CheckHos10.WidthRequest = 25;

                fundTotal.Margin = new Thickness(40, 10, 10, 10);
                GfundTotal.Padding = new Thickness(0, 0, 40, 10);

                RegularButton.Margin = new Thickness(40, 5, 0, 20);
                fundDataList.Margin = new Thickness(10, 10, 0, 10);
                fundDataList.FontSize = 30;
            }
        }


        /// <summary>
        /// Checks and stores the text of the first fund row, then recomputes the total.
        /// </summary>
        private async void Entry1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This flag is never cleared, so the total is recomputed after every change, including
            // after reverts and the catch.
            bool SumAll = true;
            try
            {
                // Full checks run only when the user has typed something new. The new text must
                // not be "0", must differ from the stored proportion, and neither refresh flag may
                // be set. Programmatic sets that repeat the stored value, or happen during a
                // refresh, fall to the else branch.
                if (e.NewTextValue != "0" && RTU_Fund[0].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    // When VulnerabilityFlg is set, a proportion can only be entered after this
                    // row's fact sheet has been opened through FundSheetTapped. Otherwise the old
                    // text is restored and an alert is shown.
                    if (VulnerabilityFlg && !RTU_Fund[0].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        Entry1.Text = e.OldTextValue;
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                    }
                    else
                    {
                        string chechStr = Entry1.Text;
                        // Clearing the entry shows "0" again and sets the stored proportion to
                        // null rather than "0".
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            Entry1.Text = "0";
                            RTU_Fund[0].PROPORTION = null;
                        }
                        else
                        {
                            // Text that is not a number throws here, and the catch resets the
                            // entry to "0". A missing RTU_Fund[0] throws earlier and is handled
                            // the same way.
                            var check = double.Parse(Entry1.Text);
                            // Values above 100 are refused by restoring the previous text. For
                            // example, typing "600" after "60" puts back "60". Values of 100 or
                            // less, including negatives, are kept as typed.
                            if (check > 100)
                            {
                                Entry1.Text = e.OldTextValue;
                            }
                            else
                            {
                                RTU_Fund[0].PROPORTION = Entry1.Text;
                            }
                        }
                    }
                }
                else
                {
                    // During a full refresh the stored proportion is left untouched. Otherwise
                    // text such as "0", or a value equal to the stored one, is still copied into
                    // PROPORTION.
                    if (FlagRefresh) { }
                    else
                    {
                        RTU_Fund[0].PROPORTION = Entry1.Text;
                    }
                }

            }
            catch
            {
                Entry1.Text = "0";
            }
            // The total is started without being awaited, so this handler does not wait for any
            // parse-error alert the sum shows.
            if (SumAll) SumAllFundDataAsync();
        }
        /// <summary>
        /// Same checks as the first row, applied to Entry2 and RTU_Fund[1]. This row's fact-sheet
        /// flag is set when FundSheetTapped receives the parameter "2".
        /// </summary>
        private async void Entry2_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                
                if (e.NewTextValue != "0" && RTU_Fund[1].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    // This blocks the entry until row 2's fact sheet has been opened, but only
                    // while VulnerabilityFlg is set.
                    if (VulnerabilityFlg && !RTU_Fund[1].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        Entry2.Text = e.OldTextValue;
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                    }
                    else
                    {
                        string chechStr = Entry2.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            Entry2.Text = "0";
                            RTU_Fund[1].PROPORTION = null;
                        }
                        else
                        {
                            // With a value over 100, Entry2 reverts to its old text. Unparseable
                            // text or a missing RTU_Fund[1] ends in the catch, which sets "0".
                            var check = double.Parse(Entry2.Text);
                            if (check > 100)
                            {
                                Entry2.Text = e.OldTextValue;
                            }
                            else
                            {
                                RTU_Fund[1].PROPORTION = Entry2.Text;
                            }
                        }
                    }
                }
                else
                {
                    // As in row 1, a refresh leaves PROPORTION unchanged. Outside a refresh,
                    // unchecked text is copied.
                    if (FlagRefresh) { }
                    else
                    {
                        RTU_Fund[1].PROPORTION = Entry2.Text;
                    }
                }

            }
            catch
            {
                Entry2.Text = "0";
            }
            if (SumAll) SumAllFundDataAsync();
        }
        /// <summary>
        /// Same checks as the first row, applied to Entry3 and RTU_Fund[2]. This is the last row
        /// whose fact sheet FundSheetTapped can open.
        /// </summary>
        private async void Entry3_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool SumAll = true;
            try
            {
                // Setting Entry3.Text to the value already stored in PROPORTION skips the checks.
                // This is how restored old values pass through without another alert.
                if (e.NewTextValue != "0" && RTU_Fund[2].PROPORTION != e.NewTextValue && !FlagRefresh && !FlagRefreshSelect)
                {
                    if (VulnerabilityFlg && !RTU_Fund[2].FUND_SHEET_STATUS && !FlagRefresh && !FlagRefreshSelect)
                    {
                        Entry3.Text = e.OldTextValue;
                        await DisplayAlert("แจ้งเตือน", "กรุณาศึกษาข้อมูล Fund Fact Sheet ก่อนทำรายการ", "OK");
                    }
                    else
                    {
                        string chechStr = Entry3.Text;
                        if (string.IsNullOrEmpty(chechStr))
                        {
                            Entry3.Text = "0";
                            RTU_Fund[2].PROPORTION = null;
                        }
                        else
                        {
                            // For example, "100" is stored and "100.5" is reverted. "1,000" throws
                            // in double.Parse only if the current culture rejects it, and any
                            // exception resets the entry to "0".
                            var check = double.Parse(Entry3.Text);
                            if (check > 100)
                            {
                                Entry3.Text = e.OldTextValue;
                            }
                            else
                            {
                                RTU_Fund[2].PROPORTION = Entry3.Text;
                            }
                        }
                    }
                }
                else
                {
                    // The empty block is intentional. During a refresh, PROPORTION keeps whatever
                    // the refresh assigned.
                    if (FlagRefresh) { }
                    else
                    {
                        RTU_Fund[2].PROPORTION = Entry3.Text;
                    }
                }

            }
            catch
            {
                Entry3.Text = "0";
            }
            // Every change to Entry3, whether accepted, reverted or reset, updates LbSumAll from
            // all ten entries.
            if (SumAll) SumAllFundDataAsync();
        }

        #endregion

    }
}
