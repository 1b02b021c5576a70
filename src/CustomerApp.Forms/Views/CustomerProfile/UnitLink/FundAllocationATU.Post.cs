/*
 * Loads a unit-linked policy's fund allocation from the service and fills this page with it. The
 * request carries the encrypted policy ID. The response supplies the policy titles, the fund
 * picker's entries and up to ten fund slots. The slots come from the page's ATU_Fund list when it
 * already has entries; otherwise they come from the response's ADHOC funds, which are copied into
 * ATU_Fund as they are shown. When ATU_Fund is already filled and the person is flagged
 * vulnerable, a second request returns fund codes whose fact-sheet marker is then hidden.
 * FlagRefresh and the loading popup bracket the whole sequence, and any exception ends in an
 * alert.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using MultiLanguage.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
	public partial class FundAllocationATU : ContentPage
	{
        /// <summary>
        /// Declared async void, so callers cannot await it and its exceptions never reach them; the
        /// try/catch below is the only handler. It writes the shared fields VulnerabilityFlg,
        /// FlagRefresh, fundData and ATU_Fund along with the page controls.
        /// </summary>
        public async void POST_UNIT_LINK_FUND_DETAIL(int policyID)
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Reset before the request, so a failed call, a false status or a null output
                // leaves the person treated as not vulnerable.
                VulnerabilityFlg = false;
                // Stays true for the whole load and is cleared only in the finally block, so it is
                // false again after both success and failure.
                FlagRefresh = true;
                // When RP_FLG or RTU_FLG is false, the matching label and frame are greyed out;
                // nothing here restores their colours when a flag is true.
                if (!UlFlg.RP_FLG)
                {
                    Lb1.TextColor = Color.LightGray;
                    LbF1.BorderColor = Color.LightGray;
                }
                if (!UlFlg.RTU_FLG)
                {
                    Lb2.TextColor = Color.LightGray;
                    LbF2.BorderColor = Color.LightGray;
                }
                var DATA_POST = new
                {
                    policyID = publicClassApi.EncryptQueryString(policyID.ToString()),
                    NameId = UserId.MyProperty
                };
                // The call is started first and awaited on the next line; the reply is a JSON
                // string deserialized into FundAllocationModel_Res.
                var T_Ldata = publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/v2/GetCustomerFundAllocation", DATA_POST);

                var Data = await T_Ldata;
                var deserializedProduct = JsonConvert.DeserializeObject<FundAllocationModel_Res>(Data);
                // On a false status or a null output nothing is drawn, but control still reaches
                // the summing call after these blocks.
                if (deserializedProduct.status == true)
                {
                    if(deserializedProduct.output != null)
                    {
                        LbTitle.Text = deserializedProduct.output.policyUNLType;
                        LbTitle2.Text = deserializedProduct.output.policyText;
                        // Taken straight from the response, so it decides both the fact-sheet
                        // check in the preset branch and the initial sheet status in the ADHOC
                        // branch.
                        VulnerabilityFlg = deserializedProduct.output.VulnerablePerson;

                        // Everything below, the fund slots included, runs only when fundData has
                        // at least one entry.
                        if (deserializedProduct.output.fundData != null && deserializedProduct.output.fundData.Any())
                        {
                            fundData = deserializedProduct.output.fundData;

                            // Picker entries are added in FUND_CODE order, while the stored
                            // fundData keeps the order of the response. Items are appended to
                            // whatever the picker already holds.
                            foreach (var item in deserializedProduct.output.fundData.OrderBy(o => o.FUND_CODE))
                            {
                                fundDataList.Items.Add(item.FUND_DISPLAY_V4);
                            }
                            // Selects the first entry, which is the lowest FUND_CODE among the
                            // items just added.
                            fundDataList.SelectedIndex = 0;

                            // Slot counter starting at 1, mapped to FundData_1 through
                            // FundData_10. An eleventh or later fund matches no case, so it gets
                            // no slot, although Index keeps counting.
                            int Index = 1;

                            // Preset branch: ATU_Fund already holds the funds, so they are shown
                            // in list order without using the response's ADHOC list.
                            if (ATU_Fund != null && ATU_Fund.Any())
                            {
                                foreach (var item in ATU_Fund)
                                {
                                    var FundCodeToget = item;
                                    switch (Index)
                                    {
                                        case 1:
                                            FundData_1_IsVisible(true, FundCodeToget);
                                            break;
                                        case 2:
                                            FundData_2_IsVisible(true, FundCodeToget);
                                            break;
                                        case 3:
                                            FundData_3_IsVisible(true, FundCodeToget);
                                            break;
                                        case 4:
                                            FundData_4_IsVisible(true, FundCodeToget);
                                            break;
                                        case 5:
                                            FundData_5_IsVisible(true, FundCodeToget);
                                            break;
                                        case 6:
                                            FundData_6_IsVisible(true, FundCodeToget);
                                            break;
                                        case 7:
                                            FundData_7_IsVisible(true, FundCodeToget);
                                            break;
                                        case 8:
                                            FundData_8_IsVisible(true, FundCodeToget);
                                            break;
                                        case 9:
                                            FundData_9_IsVisible(true, FundCodeToget);
                                            break;
                                        case 10:
                                            FundData_10_IsVisible(true, FundCodeToget);
                                            break;
                                    }

                                    Index++;
                                }
                                // Sends every fund code in ATU_Fund, each encrypted, together with
                                // the GUID from UlFlg. The service replies with the subset of
                                // codes whose sheet marker should be hidden.
                                if (VulnerabilityFlg)
                                {
                                    var CodeList = new List<string>();
                                    foreach (var item in ATU_Fund)
                                    {
                                        CodeList.Add(publicClassApi.EncryptQueryString(item.FUND_CODE));
                                    }

                                    var DATA_POST15 = new FundFactSheet_LOG()
                                    {
                                        NameId = UserId.MyProperty,
                                        Guid = UlFlg.GUID,
                                        FundCodeAT = CodeList.ToArray()
                                    };

                                    var T_Ldata_5 = publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/Validate/FundFactSheetFile", DATA_POST15);

                                    var Data_5 = await  T_Ldata_5;
                                    var deserializedProduct5 = JsonConvert.DeserializeObject<FundFactSheetLog_RES>(Data_5);
                                    // Needs a true status and a non-empty FundCodeAT list;
                                    // otherwise every sheet marker is left as it was.
                                    if (deserializedProduct5.status == true && deserializedProduct5.output.FundCodeAT != null && deserializedProduct5.output.FundCodeAT.Any())
                                    {
                                        foreach (var item in deserializedProduct5.output.FundCodeAT)
                                        {
                                            var target = item;
                                            // FirstOrDefault gives 0 both for a match at position
                                            // 0 and for no match at all. For example, with codes
                                            // [A, B, C], both "A" and an absent "Z" give 0 here.
                                            var ttt_Index = ATU_Fund.Select((value, index) => new { value, index }).Where(x => x.value.FUND_CODE == target).Select(x => x.index).FirstOrDefault();

                                            // The Contains check tells those two cases apart. "A"
                                            // is present, so it keeps index 0; "Z" is absent, so
                                            // it becomes -1 and is skipped. "B" already gives 1,
                                            // which is non-zero, and is kept.
                                            var Index_ttt = ttt_Index != 0 || ATU_Fund.Select(s => s.FUND_CODE).Contains(target) ? ttt_Index : -1;

                                            if (Index_ttt != -1)
                                            {
                                                // Clears the stored status as well as hiding the
                                                // marker, so later reads of ATU_Fund agree with what
                                                // is on screen.
                                                ATU_Fund[Index_ttt].FUND_SHEET_STATUS = false;

                                                // This index is 0-based while the slot counter above
                                                // is 1-based, so list position i maps to
                                                // SLfundSheetFLG(i+1). In the example, "B" at index
                                                // 1 hides SLfundSheetFLG2, the marker of the slot
                                                // filled by FundData_2. Positions past 9 match no
                                                // case.
                                                switch (Index_ttt)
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
                                    }

                                   
                                }
                            }
                            else
                            {
                                // ADHOC branch: each response fund is converted into a
                                // UL_Fund_Change and shown in response order, using the same slot
                                // counter as the preset branch.
                                if (deserializedProduct.output.ADHOC != null && deserializedProduct.output.ADHOC.Any())
                                {
                                    foreach (var item in deserializedProduct.output.ADHOC)
                                    {
                                        var FundCodeToget = new UL_Fund_Change();

                                        FundCodeToget.FUND_CODE = item.FUND_CODE;
                                        // The title is FUND_DISPLAY_V1 and FUND_TITLE joined by a
                                        // single space.
                                        FundCodeToget.FUND_TITLE = item.FUND_DISPLAY_V1 + " " + item.FUND_TITLE;
                                        // A null PROPORTION becomes the string "0", so the slot
                                        // never receives a null proportion.
                                        FundCodeToget.PROPORTION = item.PROPORTION != null ? item.PROPORTION.ToString() : "0";
                                        // An empty FACT_SHEET string is stored as null, so only
                                        // null marks a missing sheet.
                                        FundCodeToget.FUND_SHEET = !string.IsNullOrEmpty(item.FACT_SHEET) ? item.FACT_SHEET : null;
                                        FundCodeToget.FUND_RISK_LEVEL = item.FUND_RISK_LEVEL.ToString();
                                        FundCodeToget.FUND_SHEET_STATUS = true;

                                        if (VulnerabilityFlg)
                                        {
                                            FundCodeToget.FUND_SHEET_STATUS = false;
                                        }

                                        // If ATU_Fund already holds this code, for example because
                                        // ADHOC repeats a fund, that entry's sheet status is
                                        // reused and nothing is appended. A new code gets status
                                        // false and is appended, so ATU_Fund grows in step with
                                        // the slots drawn.
                                        var MappingData = ATU_Fund.Where(s => s.FUND_CODE == item.FUND_CODE).ToArray();
                                        if (MappingData != null && MappingData.Any())
                                        {
                                            FundCodeToget.FUND_SHEET_STATUS = MappingData[0].FUND_SHEET_STATUS;
                                        }
                                        else
                                        {
                                            FundCodeToget.FUND_SHEET_STATUS = false;
                                            ATU_Fund.Add(FundCodeToget);
                                        }

                                        // Same mapping as the preset branch: the first ADHOC fund
                                        // fills slot 1, and funds after the tenth are not drawn.
                                        switch (Index)
                                        {
                                            case 1:
                                                FundData_1_IsVisible(true, FundCodeToget);
                                                break;
                                            case 2:
                                                FundData_2_IsVisible(true, FundCodeToget);
                                                break;
                                            case 3:
                                                FundData_3_IsVisible(true, FundCodeToget);
                                                break;
                                            case 4:
                                                FundData_4_IsVisible(true, FundCodeToget);
                                                break;
                                            case 5:
                                                FundData_5_IsVisible(true, FundCodeToget);
                                                break;
                                            case 6:
                                                FundData_6_IsVisible(true, FundCodeToget);
                                                break;
                                            case 7:
                                                FundData_7_IsVisible(true, FundCodeToget);
                                                break;
                                            case 8:
                                                FundData_8_IsVisible(true, FundCodeToget);
                                                break;
                                            case 9:
                                                FundData_9_IsVisible(true, FundCodeToget);
                                                break;
                                            case 10:
                                                FundData_10_IsVisible(true, FundCodeToget);
                                                break;
                                        }

                                        Index++;
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached after every run that throws no exception, including a false status or an
                // empty fund list. The call is not awaited.
                SumAllFundDataAsync();
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user under a fixed title, and the method
                // then continues into the finally block.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                FlagRefresh = false;
                // Runs on both the success and the error path, so the loading popup opened at the
                // start is closed either way.
                await PopupExtension.HideLoading();
            }
        }
    }
}
