/*
 * Shows a unit-linked policy's fund allocation and the consent statements that go with it, using a
 * server check of the policy's fund codes. Refresh encrypts the policy id and every fund code,
 * posts them to the ValidateFundcodeConsent endpoint, and on success copies the returned flags and
 * texts into page members. It then fills up to ten fixed label pairs for each of the three fund
 * groups (RP, RTU, ATU) and sets up the consent rows. Responsive only widens margins and enlarges
 * the button when the device idiom is Tablet. Both methods work on controls declared in the page's
 * XAML, so they can only run after those controls exist.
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
    public partial class FundAllocationSummary : ContentPage
    {
        /// <summary>
        /// Loads and renders the allocation for one policy. The fund codes sent to the server come
        /// from the UlFlg member, while the rows drawn on screen come from the uL argument. Because
        /// the method is async void, callers cannot await it or see its exceptions, so every
        /// failure is handled in the try/catch below.
        /// </summary>
        private async void Refresh(int policy_id, UL_Premium_FLG uL)
        {
            // Everything from the loading popup to the last control update is inside one try, so
            // the finally block can always close the popup.
            try
            {
                // The loading popup opens before any network work and is closed only in the
                // finally block, whatever the outcome.
                await PopupExtension.ShowLoading();

                // Codes are collected in the order RP, then RTU, then ATU, with no de-duplication.
                // For example, two RP funds and one ATU fund give a three-item list in that order.
                // If all three groups are null or empty, an empty array is sent.
                List<string> fundCodeList = new List<string>();
                // Each group is checked for null before enumerating, so a missing group is skipped
                // rather than throwing.
                if(UlFlg.RP_Fund != null && UlFlg.RP_Fund.Any())
                {
                    foreach (var items in UlFlg.RP_Fund)
                    {
                        // Each code is passed through EncryptQueryString before it is added, so
                        // the server receives only the encrypted form.
                        fundCodeList.Add(publicClassApi.EncryptQueryString(items.FUND_CODE));
                    }
                }
                if (UlFlg.RTU_Fund != null && UlFlg.RTU_Fund.Any())
                {
                    foreach (var items in UlFlg.RTU_Fund)
                    {
                        fundCodeList.Add(publicClassApi.EncryptQueryString(items.FUND_CODE));
                    }
                }
                if (UlFlg.ATU_Fund != null && UlFlg.ATU_Fund.Any())
                {
                    foreach (var items in UlFlg.ATU_Fund)
                    {
                        fundCodeList.Add(publicClassApi.EncryptQueryString(items.FUND_CODE));
                    }
                }

                // The anonymous object is serialized with these property names as the request
                // fields: policy_id as one encrypted string and fund_code as an array of encrypted
                // strings.
                var paramPolicyId = new
                {
                    policy_id = publicClassApi.EncryptQueryString(policy_id.ToString()),
                    fund_code = fundCodeList.ToArray()
                };

                // This awaits the HTTP post. Any network or server exception goes to the catch
                // block and appears as an alert.
                string jsonRef = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ValidateFundcodeConsent", paramPolicyId);

                // If the response does not match the model, deserialization throws and the catch
                // block shows the error. A null result, or a null Output below, also ends in the
                // catch as a null-reference exception.
                ValidateFundcodeConsentModel_Res validateFundcode = JsonConvert.DeserializeObject<ValidateFundcodeConsentModel_Res>(jsonRef.ToString());

                // A false Status skips all rendering and only shows the server's TextError, so the
                // fund rows and consent rows keep their XAML defaults.
                if (validateFundcode.Status)
                {
                    // These page members are assigned before the consent section below reads them,
                    // so the "Y" checks further down depend on this order.
                    FifFlg = validateFundcode.Output.FifFlg;
                    FifText = validateFundcode.Output.FifText;

                    RiskFlg = validateFundcode.Output.RiskFlg;
                    RiskText = validateFundcode.Output.RiskText;

                    // The server supplies both header lines, so the policy type text is not built
                    // on the device.
                    LbTitle.Text = validateFundcode.Output.policyUNLType;

                    LbTitle2.Text = validateFundcode.Output.policyText;

                    // The RP section is drawn only when the RP flag is set and the list has at
                    // least one item. A set flag with an empty list leaves RPLabel hidden.
                    if (uL.RP_FLG && uL.RP_Fund != null && uL.RP_Fund.Any())
                    {
                        RPLabel.IsVisible = true;
                        // The index is 1-based and maps each fund in list order to a fixed XAML
                        // slot: the first fund fills FundRP1/ProRP1, the second fills
                        // FundRP2/ProRP2, and so on.
                        int index = 1;
                        foreach (var item in uL.RP_Fund)
                        {
                            // Each case writes the fund title into the Fund label and the
                            // proportion followed by " %" into the Pro label, then shows both. For
                            // example, a PROPORTION of 25 is displayed as "25 %".
                            switch (index)
                            {
                                case 1:
                                    FundRP1.Text = item.FUND_TITLE;
                                    ProRP1.Text = item.PROPORTION + " %";
                                    FundRP1.IsVisible = true;
                                    ProRP1.IsVisible = true;
                                    break;

                                case 2:
                                    FundRP2.Text = item.FUND_TITLE;
                                    ProRP2.Text = item.PROPORTION + " %";
                                    FundRP2.IsVisible = true;
                                    ProRP2.IsVisible = true;
                                    break;

                                case 3:
                                    FundRP3.Text = item.FUND_TITLE;
                                    ProRP3.Text = item.PROPORTION + " %";
                                    FundRP3.IsVisible = true;
                                    ProRP3.IsVisible = true;
                                    break;

                                case 4:
                                    FundRP4.Text = item.FUND_TITLE;
                                    ProRP4.Text = item.PROPORTION + " %";
                                    FundRP4.IsVisible = true;
                                    ProRP4.IsVisible = true;
                                    break;

                                case 5:
                                    FundRP5.Text = item.FUND_TITLE;
                                    ProRP5.Text = item.PROPORTION + " %";
                                    FundRP5.IsVisible = true;
                                    ProRP5.IsVisible = true;
                                    break;

                                case 6:
                                    FundRP6.Text = item.FUND_TITLE;
                                    ProRP6.Text = item.PROPORTION + " %";
                                    FundRP6.IsVisible = true;
                                    ProRP6.IsVisible = true;
                                    break;

                                case 7:
                                    FundRP7.Text = item.FUND_TITLE;
                                    ProRP7.Text = item.PROPORTION + " %";
                                    FundRP7.IsVisible = true;
                                    ProRP7.IsVisible = true;
                                    break;

                                case 8:
                                    FundRP8.Text = item.FUND_TITLE;
                                    ProRP8.Text = item.PROPORTION + " %";
                                    FundRP8.IsVisible = true;
                                    ProRP8.IsVisible = true;
                                    break;

                                case 9:
                                    FundRP9.Text = item.FUND_TITLE;
                                    ProRP9.Text = item.PROPORTION + " %";
                                    FundRP9.IsVisible = true;
                                    ProRP9.IsVisible = true;
                                    break;

                                case 10:
                                    FundRP10.Text = item.FUND_TITLE;
                                    ProRP10.Text = item.PROPORTION + " %";
                                    FundRP10.IsVisible = true;
                                    ProRP10.IsVisible = true;
                                    break;
                                // Funds after the tenth reach this default and are not displayed.
                                // With 12 RP funds, the eleventh and twelfth are silently left
                                // out.
                                default:
                                    break;
                            }

                            // The index still increases after the tenth fund, so every later item
                            // lands in the default case.
                            index++;
                        }

                    }

                    // The RTU section follows the same pattern as the RP section, with its own
                    // counter and the FundRTU/ProRTU slots 1 to 10. It depends on RTU_FLG and a
                    // non-empty RTU_Fund list.
                    if (uL.RTU_FLG && uL.RTU_Fund != null && uL.RTU_Fund.Any())
                    {
                        RTULabel.IsVisible = true;
                        int index = 1;
                        foreach (var item in uL.RTU_Fund)
                        {
                            switch (index)
                            {
                                case 1:
                                    FundRTU1.Text = item.FUND_TITLE;
                                    ProRTU1.Text = item.PROPORTION + " %";
                                    FundRTU1.IsVisible = true;
                                    ProRTU1.IsVisible = true;
                                    break;

                                case 2:
                                    FundRTU2.Text = item.FUND_TITLE;
                                    ProRTU2.Text = item.PROPORTION + " %";
                                    FundRTU2.IsVisible = true;
                                    ProRTU2.IsVisible = true;
                                    break;

                                case 3:
                                    FundRTU3.Text = item.FUND_TITLE;
                                    ProRTU3.Text = item.PROPORTION + " %";
                                    FundRTU3.IsVisible = true;
                                    ProRTU3.IsVisible = true;
                                    break;

                                case 4:
                                    FundRTU4.Text = item.FUND_TITLE;
                                    ProRTU4.Text = item.PROPORTION + " %";
                                    FundRTU4.IsVisible = true;
                                    ProRTU4.IsVisible = true;
                                    break;

                                case 5:
                                    FundRTU5.Text = item.FUND_TITLE;
                                    ProRTU5.Text = item.PROPORTION + " %";
                                    FundRTU5.IsVisible = true;
                                    ProRTU5.IsVisible = true;
                                    break;

                                case 6:
                                    FundRTU6.Text = item.FUND_TITLE;
                                    ProRTU6.Text = item.PROPORTION + " %";
                                    FundRTU6.IsVisible = true;
                                    ProRTU6.IsVisible = true;
                                    break;

                                case 7:
                                    FundRTU7.Text = item.FUND_TITLE;
                                    ProRTU7.Text = item.PROPORTION + " %";
                                    FundRTU7.IsVisible = true;
                                    ProRTU7.IsVisible = true;
                                    break;

                                case 8:
                                    FundRTU8.Text = item.FUND_TITLE;
                                    ProRTU8.Text = item.PROPORTION + " %";
                                    FundRTU8.IsVisible = true;
                                    ProRTU8.IsVisible = true;
                                    break;

                                case 9:
                                    FundRTU9.Text = item.FUND_TITLE;
                                    ProRTU9.Text = item.PROPORTION + " %";
                                    FundRTU9.IsVisible = true;
                                    ProRTU9.IsVisible = true;
                                    break;

                                case 10:
                                    FundRTU10.Text = item.FUND_TITLE;
                                    ProRTU10.Text = item.PROPORTION + " %";
                                    FundRTU10.IsVisible = true;
                                    ProRTU10.IsVisible = true;
                                    break;


                                default:
                                    break;
                            }

                            index++;
                        }

                    }

                    // The ATU section repeats the same ten-slot mapping for ATU_Fund, gated by
                    // ATU_FLG. This code only makes slots visible; it never hides slots beyond the
                    // current list's length.
                    if (uL.ATU_FLG && uL.ATU_Fund != null && uL.ATU_Fund.Any())
                    {
                        ATULabel.IsVisible = true;
                        int index = 1;
                        foreach (var item in uL.ATU_Fund)
                        {
                            switch (index)
                            {
                                case 1:
                                    FundATU1.Text = item.FUND_TITLE;
                                    ProATU1.Text = item.PROPORTION + " %";
                                    FundATU1.IsVisible = true;
                                    ProATU1.IsVisible = true;
                                    break;

                                case 2:
                                    FundATU2.Text = item.FUND_TITLE;
                                    ProATU2.Text = item.PROPORTION + " %";
                                    FundATU2.IsVisible = true;
                                    ProATU2.IsVisible = true;
                                    break;

                                case 3:
                                    FundATU3.Text = item.FUND_TITLE;
                                    ProATU3.Text = item.PROPORTION + " %";
                                    FundATU3.IsVisible = true;
                                    ProATU3.IsVisible = true;
                                    break;

                                case 4:
                                    FundATU4.Text = item.FUND_TITLE;
                                    ProATU4.Text = item.PROPORTION + " %";
                                    FundATU4.IsVisible = true;
                                    ProATU4.IsVisible = true;
                                    break;

                                case 5:
                                    FundATU5.Text = item.FUND_TITLE;
                                    ProATU5.Text = item.PROPORTION + " %";
                                    FundATU5.IsVisible = true;
                                    ProATU5.IsVisible = true;
                                    break;

                                case 6:
                                    FundATU6.Text = item.FUND_TITLE;
                                    ProATU6.Text = item.PROPORTION + " %";
                                    FundATU6.IsVisible = true;
                                    ProATU6.IsVisible = true;
                                    break;

                                case 7:
                                    FundATU7.Text = item.FUND_TITLE;
                                    ProATU7.Text = item.PROPORTION + " %";
                                    FundATU7.IsVisible = true;
                                    ProATU7.IsVisible = true;
                                    break;

                                case 8:
                                    FundATU8.Text = item.FUND_TITLE;
                                    ProATU8.Text = item.PROPORTION + " %";
                                    FundATU8.IsVisible = true;
                                    ProATU8.IsVisible = true;
                                    break;

                                case 9:
                                    FundATU9.Text = item.FUND_TITLE;
                                    ProATU9.Text = item.PROPORTION + " %";
                                    FundATU9.IsVisible = true;
                                    ProATU9.IsVisible = true;
                                    break;

                                case 10:
                                    FundATU10.Text = item.FUND_TITLE;
                                    ProATU10.Text = item.PROPORTION + " %";
                                    FundATU10.IsVisible = true;
                                    ProATU10.IsVisible = true;
                                    break;


                                default:
                                    break;
                            }

                            index++;
                        }

                    }

                    

                    // The fund fact sheet consent row always starts unticked (FLAG false), with
                    // fixed description text. Unlike the two rows below, it has no server flag
                    // controlling whether it appears.
                    CheckFundsheet.ItemValue = new CustomerApp.Model.ItemFavorite()
                    {
                        FLAG = false,
                        DESCRIPTION = "ข้าพเจ้าได้ศึกษาและทำความเข้าใจ เงื่อนไขผลตอบแทนและความเสี่ยงในหนังสือชี้ชวนส่วนสรุปข้อมูลสำคัญ (Fund fact sheet) ก่อนตัดสินใจลงทุน"
                    };

                    // A tap recognizer is added to the control each time this code runs. The
                    // command reads the row's current ItemFavorite to check its FLAG.
                    CheckFundsheet.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            // FlagClick is a guard shared by all three consent rows. While one tap
                            // is being handled it is false, so taps on any row are ignored until
                            // it is set back to true.
                            if (FlagClick)
                            {
                                FlagClick = false;
                                var ValCh = CheckFundsheet.ItemValue as ItemFavorite;

                                if (ValCh.FLAG)
                                {

                                }
                                else
                                {

                                }
                                // Resetting the guard at the end lets the next tap on any consent
                                // row be handled.
                                FlagClick = true;
                            }

                        })
                    });



                    // The comparison with "Y" is exact and case-sensitive. Any other value,
                    // including null, "y" or "N", hides the FIF consent row.
                    if (FifFlg == "Y")
                    {
                        // This row's description is the FifText sent by the server, and it starts
                        // unticked.
                        CheckFundEng.ItemValue = new CustomerApp.Model.ItemFavorite()
                        {
                            FLAG = false,
                            DESCRIPTION = FifText
                        };

                        CheckFundEng.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(async () =>
                            {
                                if (FlagClick)
                                {
                                    FlagClick = false;
                                    var ValCh = CheckFundEng.ItemValue as ItemFavorite;

                                    if (ValCh.FLAG)
                                    {

                                    }
                                    else
                                    {

                                    }
                                    FlagClick = true;
                                }

                            })
                        });


                        // The container is shown only after its item and tap handler are set, so
                        // the row never appears without content.
                        StkFundEng.IsVisible = true;
                    }
                    else
                    {
                        StkFundEng.IsVisible = false;
                    }



                    // The risk consent row follows the same exact "Y" rule, using RiskFlg and
                    // RiskText from the response.
                    if (RiskFlg == "Y")
                    {
                        CheckFundsheetRisk.ItemValue = new CustomerApp.Model.ItemFavorite()
                        {
                            FLAG = false,
                            DESCRIPTION = RiskText
                        };

                        CheckFundsheetRisk.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(async () =>
                            {
                                if (FlagClick)
                                {
                                    FlagClick = false;
                                    var ValCh = CheckFundsheetRisk.ItemValue as ItemFavorite;

                                    if (ValCh.FLAG)
                                    {

                                    }
                                    else
                                    {

                                    }
                                    FlagClick = true;
                                }

                            })
                        });


                        // Setting IsVisible in both branches means the risk row's visibility
                        // always matches the latest successful response.
                        StkFundsheetRisk.IsVisible = true;
                    }
                    else
                    {
                        StkFundsheetRisk.IsVisible = false;
                    }


                }
                else
                {
                    // The alert shows the server's error text with a fixed title and an OK button.
                    // Nothing on the page is updated in this branch.
                    await DisplayAlert("แจ้งเตือน", validateFundcode.TextError, "OK");
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try, whether from the network, JSON or a null
                // response, is shown as its message in the same style of alert instead of escaping
                // the async void method.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Because this runs in finally, the loading popup closes after success, a server
                // error and an exception alike. It closes only after the alert is dismissed, since
                // the alerts are awaited first.
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Adjusts sizes for tablets only. On any other idiom nothing changes and the XAML values
        /// stay in effect. Nothing in this method depends on the data Refresh loads.
        /// </summary>
        private void Responsive()
        {
            // Device.Idiom is read once here. Phones, desktops and unknown idioms all skip the
            // whole block.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // The larger font and the 75-unit row height give the next button more room on a
                // tablet screen.
                NextButton.FontSize = 35;
                BtClick.Height = 75;

                // Thickness takes left, top, right and bottom. Both title lines get a 20-unit left
                // indent, and the policy id label gets 10.
                LbTitle.Margin = new Thickness(20, 10, 10, 0);
                LbTitle2.Margin = new Thickness(20, 10, 10, 0);
                LbPolicyID.Margin = new Thickness(10, 0, 0, 0);
                RPLabel.Margin = new Thickness(40, 10, 10, 10);
                // Each fund-title label gets 50 units on the left, and each proportion label gets
                // 40 units on the right. This pair of values is repeated for all ten slots in each
                // group, so a new slot added in XAML needs the same two lines here.
                FundRP1.Margin = new Thickness(50, 10, 0, 10);
                ProRP1.Margin = new Thickness(10, 10, 40, 10);
                FundRP2.Margin = new Thickness(50, 10, 0, 10);
                ProRP2.Margin = new Thickness(10, 10, 40, 10);
                FundRP3.Margin = new Thickness(50, 10, 0, 10);
                ProRP3.Margin = new Thickness(10, 10, 40, 10);
                FundRP4.Margin = new Thickness(50, 10, 0, 10);
                ProRP4.Margin = new Thickness(10, 10, 40, 10);
                FundRP5.Margin = new Thickness(50, 10, 0, 10);
                ProRP5.Margin = new Thickness(10, 10, 40, 10);
                FundRP6.Margin = new Thickness(50, 10, 0, 10);
                ProRP6.Margin = new Thickness(10, 10, 40, 10);
                FundRP7.Margin = new Thickness(50, 10, 0, 10);
                ProRP7.Margin = new Thickness(10, 10, 40, 10);
                FundRP8.Margin = new Thickness(50, 10, 0, 10);
                ProRP8.Margin = new Thickness(10, 10, 40, 10);
                FundRP9.Margin = new Thickness(50, 10, 0, 10);
                ProRP9.Margin = new Thickness(10, 10, 40, 10);
                FundRP10.Margin = new Thickness(50, 10, 0, 10);
                ProRP10.Margin = new Thickness(10, 10, 40, 10);

                // The RTU and ATU headers and slots use the same margins as RP, which keeps the
                // three groups aligned on a tablet.
                RTULabel.Margin = new Thickness(40, 10, 10, 10);
                FundRTU1.Margin = new Thickness(50, 10, 0, 10);
                ProRTU1.Margin = new Thickness(10, 10, 40, 10);
                FundRTU2.Margin = new Thickness(50, 10, 0, 10);
                ProRTU2.Margin = new Thickness(10, 10, 40, 10);
                FundRTU3.Margin = new Thickness(50, 10, 0, 10);
                ProRTU3.Margin = new Thickness(10, 10, 40, 10);
                FundRTU4.Margin = new Thickness(50, 10, 0, 10);
                ProRTU4.Margin = new Thickness(10, 10, 40, 10);
                FundRTU5.Margin = new Thickness(50, 10, 0, 10);
                ProRTU5.Margin = new Thickness(10, 10, 40, 10);
                FundRTU6.Margin = new Thickness(50, 10, 0, 10);
                ProRTU6.Margin = new Thickness(10, 10, 40, 10);
                FundRTU7.Margin = new Thickness(50, 10, 0, 10);
                ProRTU7.Margin = new Thickness(10, 10, 40, 10);
                FundRTU8.Margin = new Thickness(50, 10, 0, 10);
                ProRTU8.Margin = new Thickness(10, 10, 40, 10);
                FundRTU9.Margin = new Thickness(50, 10, 0, 10);
                ProRTU9.Margin = new Thickness(10, 10, 40, 10);
                FundRTU10.Margin = new Thickness(50, 10, 0, 10);
                ProRTU10.Margin = new Thickness(10, 10, 40, 10);

                ATULabel.Margin = new Thickness(40, 10, 10, 10);
                FundATU1.Margin = new Thickness(50, 10, 0, 10);
                ProATU1.Margin = new Thickness(10, 10, 40, 10);
                FundATU2.Margin = new Thickness(50, 10, 0, 10);
                ProATU2.Margin = new Thickness(10, 10, 40, 10);
                FundATU3.Margin = new Thickness(50, 10, 0, 10);
                ProATU3.Margin = new Thickness(10, 10, 40, 10);
                FundATU4.Margin = new Thickness(50, 10, 0, 10);
                ProATU4.Margin = new Thickness(10, 10, 40, 10);
                FundATU5.Margin = new Thickness(50, 10, 0, 10);
                ProATU5.Margin = new Thickness(10, 10, 40, 10);
                FundATU6.Margin = new Thickness(50, 10, 0, 10);
                ProATU6.Margin = new Thickness(10, 10, 40, 10);
                FundATU7.Margin = new Thickness(50, 10, 0, 10);
                ProATU7.Margin = new Thickness(10, 10, 40, 10);
                FundATU8.Margin = new Thickness(50, 10, 0, 10);
                ProATU8.Margin = new Thickness(10, 10, 40, 10);
                FundATU9.Margin = new Thickness(50, 10, 0, 10);
                ProATU9.Margin = new Thickness(10, 10, 40, 10);
                FundATU10.Margin = new Thickness(50, 10, 0, 10);
                ProATU10.Margin = new Thickness(10, 10, 40, 10);

                // The three consent rows get the same 20-unit left and 5-unit right margin,
                // whether or not Refresh later shows them.
                StkFundsheet.Margin = new Thickness(20, 0, 5, 0);
                StkFundEng.Margin = new Thickness(20, 0, 5, 0);
                StkFundsheetRisk.Margin = new Thickness(20, 0, 5, 0);
            }
        }
    }
}
