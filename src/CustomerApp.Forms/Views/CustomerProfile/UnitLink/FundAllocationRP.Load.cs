/*
 * Loads a unit-linked policy's fund allocation for the FundAllocationRP page and lays it out in up
 * to ten fund slots. GetfundAllocation posts the encrypted policy id and the user id to the
 * fund-allocation endpoint. It copies the titles and the vulnerable-person flag from the reply and
 * fills the fundDataList picker. Slots are drawn from RP_Fund when that list already holds
 * entries; otherwise RP_Fund is built from the reply's BASIC funds. For a vulnerable person with
 * existing entries, a second request lists fund codes whose fact-sheet flag and panel are then
 * switched off. The loading popup and FlagRefresh bracket the whole load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationRP : ContentPage
    {
        /// <summary>
        /// Declared async void, so callers cannot await it; the catch below keeps exceptions inside
        /// the method, and finally undoes the loading state.
        /// </summary>
        public async void GetfundAllocation(int policyID) 
        {
            try
            {
                // The popup is shown first; VulnerabilityFlg is reset so a failed or empty reply
                // leaves it false, and FlagRefresh stays true until finally clears it.
                await PopupExtension.ShowLoading();
                VulnerabilityFlg = false;
                FlagRefresh = true;
                // Without the RTU flag, the second option's label and frame turn gray; the ATU
                // check does the same for the third option, and this method never restores their
                // colors.
                if (!UlFlg.RTU_FLG)
                {
                    Lb2.TextColor = Color.LightGray;
                    LbF2.BorderColor = Color.LightGray;
                }
                if (!UlFlg.ATU_FLG)
                {
                    Lb3.TextColor = Color.LightGray;
                    LbF3.BorderColor = Color.LightGray;
                }

                // The payload carries the policy id as text passed through EncryptQueryString,
                // together with the stored user id.
                var user = new
                {

                    NameId = policyID.ToString().EncryptQueryString(),
                    UserID = CustomerApp.PublicClass.UserId.MyProperty,
                };
                var resAlloc = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,
                    "lornevia/v2/GetCustomerFundAllocation", user);
                var resultAlloc = resAlloc;
                var res = JsonConvert.DeserializeObject<FundAllocationModel_Res>(resultAlloc);

                // Each nested check only skips work: a false status, null output or empty fundData
                // leaves the slots untouched, and control still reaches SumAllFundDataAsync.
                if (res.status)
                {

                    if (res.output != null)
                    {
                        // VulnerablePerson is read before either slot path, since both paths below
                        // branch on it.
                        VulnerabilityFlg = res.output.VulnerablePerson;
                        LbTitle.Text = res.output.policyUNLType;
                        LbTitle2.Text = res.output.policyText;
                        if (res.output.fundData != null && res.output.fundData.Any())
                        {
                            // fundData keeps the full reply list, and the picker gets each fund's
                            // FUND_DISPLAY_V4 in the same order, so picker index i matches
                            // fundData[i].
                            fundData = res.output.fundData;
                            // binding Item Picker
                            foreach (var item in res.output.fundData)
                            {
                                fundDataList.Items.Add(item.FUND_DISPLAY_V4);
                            }

                            // fundData is not empty here, so index 0 exists.
                            fundDataList.SelectedIndex = 0;
                            // Num is the 1-based slot counter used by both paths; only values 1 to
                            // 10 match a case, so an eleventh fund or later gets no slot.
                            var Num = 1;

                            // When RP_Fund already has entries they are shown in list order, and
                            // the reply's BASIC funds are not read at all.
                            if (RP_Fund != null && RP_Fund.Any())
                            {
                                foreach (var vc in RP_Fund)
                                {
                                    var vc2 = vc;
                                    switch (Num)
                                    {
                                        case 1:
                                            FundData_1_IsVisible(true, vc2);
                                            break;
                                        case 2:
                                            FundData_2_IsVisible(true, vc2);
                                            break;
                                        case 3:
                                            FundData_3_IsVisible(true, vc2);
                                            break;
                                        case 4:
                                            FundData_4_IsVisible(true, vc2);
                                            break;
                                        case 5:
                                            FundData_5_IsVisible(true, vc2);
                                            break;
                                        case 6:
                                            FundData_6_IsVisible(true, vc2);
                                            break;
                                        case 7:
                                            FundData_7_IsVisible(true, vc2);
                                            break;
                                        case 8:
                                            FundData_8_IsVisible(true, vc2);
                                            break;
                                        case 9:
                                            FundData_9_IsVisible(true, vc2);
                                            break;
                                        case 10:
                                            FundData_10_IsVisible(true, vc2);
                                            break;
                                    }

                                    Num += 1;
                                }

                                // The fact-sheet check runs only for a vulnerable person and only
                                // on this path; the BASIC path handles that person through
                                // FUND_SHEET_STATUS instead.
                                if (VulnerabilityFlg)
                                {
                                    #region FundSHeet_VPF
                                    // Each code is encrypted before sending, and the array keeps
                                    // RP_Fund's order.
                                    var fundlist = new List<string>();
                                    foreach (var item in RP_Fund)
                                    {
                                        fundlist.Add(item.FUND_CODE.EncryptQueryString());
                                    }
                                    var params_log = new FundFactSheet_LOG();
                                    params_log.NameId = CustomerApp.PublicClass.UserId.MyProperty;
                                     params_log.Guid = UlFlg.GUID;
                                    params_log.FundCodeBP = fundlist.ToArray();
                                    // The request is started here and awaited on the next line;
                                    // the fact-sheet flag is then turned off for each code the
                                    // reply lists in FundCodeBP.
                                    var checkFactSheet_log = publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,
                                        "lornevia/Validate/FundFactSheetFile", params_log);
                                    var resultFundSheet_log = await checkFactSheet_log;
                                    var response2 = JsonConvert.DeserializeObject<FundFactSheetLog_RES>(resultFundSheet_log);
                                    if (response2.status)
                                    {
                                        if (response2.output.FundCodeBP != null && response2.output.FundCodeBP.Any())
                                        {
                                            foreach (string it in response2.output.FundCodeBP)
                                            {
                                                // FirstOrDefault gives 0 both for a match at the
                                                // first entry and for no match, so the next check
                                                // uses Contains to tell them apart. Example: with
                                                // RP_Fund codes A, B, C, reply code B gives 1, A
                                                // gives 0, and Z gives 0 and then becomes -1.
                                                int decs = RP_Fund.Select((value, index) => new { value, index }).Where(x => x.value.FUND_CODE == it).Select(x => x.index).FirstOrDefault();
                                                if (decs != 0 || RP_Fund.Select(s => s.FUND_CODE).Contains(it))
                                                { }
                                                else
                                                    decs = -1;
                                                if (decs != -1)
                                                {
                                                    // The flag is cleared on the RP_Fund entry itself,
                                                    // and the panel numbered position plus one is
                                                    // hidden; a position of 10 or more clears the flag
                                                    // but hides no panel.
                                                    RP_Fund[decs].FUND_SHEET_STATUS = false;
                                                    switch (decs)
                                                    {
                                                        case 0: SLfundSheetFLG1.IsVisible = false; break;
                                                        case 1: SLfundSheetFLG2.IsVisible = false; break;
                                                        case 2: SLfundSheetFLG3.IsVisible = false; break;
                                                        case 3: SLfundSheetFLG4.IsVisible = false; break;
                                                        case 4: SLfundSheetFLG5.IsVisible = false; break;
                                                        case 5: SLfundSheetFLG6.IsVisible = false; break;
                                                        case 6: SLfundSheetFLG7.IsVisible = false; break;
                                                        case 7: SLfundSheetFLG8.IsVisible = false; break;
                                                        case 8: SLfundSheetFLG9.IsVisible = false; break;
                                                        case 9: SLfundSheetFLG10.IsVisible = false; break;


                                                    }

                                                }
                                            }
                                        }

                                    }

                                    #endregion
                                 }
                                 
                            }
                            else
                            {
                                // With RP_Fund holding no entries, the slots come from the reply's
                                // BASIC funds, each turned into a new UL_Fund_Change.
                                if (res.output.BASIC != null && res.output.BASIC.Any())
                                {
                                    foreach (var item in res.output.BASIC)
                                    {

                                        CustomerApp.Model.UL_Fund_Change vc2 = new CustomerApp.Model.UL_Fund_Change();
                                        vc2.FUND_CODE = item.FUND_CODE;
                                        // Display text and fund title are joined with one space,
                                        // e.g. "D1" and "Fund" give "D1 Fund".
                                        vc2.FUND_TITLE = $"{item.FUND_DISPLAY_V1} {item.FUND_TITLE}";
                                        vc2.PROPORTION = item.PROPORTION.ToString();
                                        // An empty FACT_SHEET is stored as null, so later code has
                                        // only one "no sheet" case.
                                        vc2.FUND_SHEET = (!string.IsNullOrEmpty(item.FACT_SHEET)) ? item.FACT_SHEET : null;
                                        vc2.FUND_RISK_LEVEL = item.FUND_RISK_LEVEL.ToString();
                                        // The status starts true, or false for a vulnerable
                                        // person, but the lookup below overwrites it in both of
                                        // its branches.
                                        vc2.FUND_SHEET_STATUS = true;
                                        vc2.FUND_SHEET_STATUS = true;
                                        if (VulnerabilityFlg)
                                        {
                                            vc2.FUND_SHEET_STATUS = false;
                                        }

                                        // An entry already in RP_Fund with the same code passes
                                        // its status on; otherwise the new entry is marked false
                                        // and appended. RP_Fund started empty on this path, so a
                                        // match can only come from a code repeated earlier in
                                        // BASIC, and each first occurrence ends with status false.
                                        var dataFund = (RP_Fund.Where(w => w.FUND_CODE == item.FUND_CODE)).ToArray();
                                        if (dataFund != null && dataFund.Any())
                                        {
                                            vc2.FUND_SHEET_STATUS = dataFund[0].FUND_SHEET_STATUS;
                                        }
                                        else
                                        {
                                            vc2.FUND_SHEET_STATUS = false;
                                            RP_Fund.Add(vc2);
                                        }

                                        // Same slot dispatch as the first path, fed the entry just
                                        // built, whether or not it was appended.
                                        switch (Num)
                                        {
                                            case 1:
                                                FundData_1_IsVisible(true, vc2);
                                                break;
                                            case 2:
                                                FundData_2_IsVisible(true, vc2);
                                                break;
                                            case 3:
                                                FundData_3_IsVisible(true, vc2);
                                                break;
                                            case 4:
                                                FundData_4_IsVisible(true, vc2);
                                                break;
                                            case 5:
                                                FundData_5_IsVisible(true, vc2);
                                                break;
                                            case 6:
                                                FundData_6_IsVisible(true, vc2);
                                                break;
                                            case 7:
                                                FundData_7_IsVisible(true, vc2);
                                                break;
                                            case 8:
                                                FundData_8_IsVisible(true, vc2);
                                                break;
                                            case 9:
                                                FundData_9_IsVisible(true, vc2);
                                                break;
                                            case 10:
                                                FundData_10_IsVisible(true, vc2);
                                                break;
                                        }
                                        Num += 1;


                                    }

                                }
                            }

                        }
                    }
                }
                // Reached after either path and also when status was false or the output empty; it
                // is called without await.
                SumAllFundDataAsync();
            }
            catch (Exception e)
            {
                // Any failure in either request, in deserializing or in building the slots shows
                // the exception message in an alert with an OK button.
                await DisplayAlert("แจ้งเตือน", e.Message, "OK");
            }
            finally
            {
                // Runs after success and failure alike, so FlagRefresh is cleared and the loading
                // popup hidden whatever happened above.
                FlagRefresh = false;
                await PopupExtension.HideLoading();
            }
        }

    }
}
