/*
 * Loads the benefit breakdown of one medical claim and draws it into the page's grids. fetchData
 * takes the policy, certificate and claim document numbers from _Data, encrypts each one through
 * publicClassApi, posts them with the user id, and reads back an output array of blocks keyed by
 * blockNumber 1 to 4. The benefitDetails of each block become BenefitDetail rows, with one list
 * per block. Only block 1 feeds the claimed and paid totals and the policy heading. Each list is
 * then sorted by benefitCode and laid out as label rows with thin separators in GdMainData,
 * GdBlock2, GdBlock3 and GdBlock4. A loading popup covers the whole call, and any exception is
 * shown as an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;

using Newtonsoft.Json.Linq;


using FFImageLoading.Forms;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    public partial class DetailPerClaim : ContentPage
    {
        
        /// <summary>
        /// Runs the whole request, parse and render cycle. It returns void, so a caller cannot
        /// await it or see its failures; errors inside the try only surface as an alert. When _Data
        /// is null nothing is requested and the page is left as it is, apart from the loading popup
        /// opening and closing.
        /// </summary>
        private async void fetchData()
        {
            // ShowLoading sits before the try. The matching HideLoading at the end is reached only
            // after the try or the catch finishes, and that is how the popup gets closed.
            await PopupExtension.ShowLoading();
            try
            {
                if (_Data != null)
                {
                    // Anonymous request body. The three identifiers go out encrypted by
                    // EncryptQueryString, while userId is sent as read from UserId.MyProperty. The
                    // property names here become the JSON keys the endpoint receives, so renaming
                    // them changes the request.
                    var modelRequest = new
                    {
                        policyNumber = publicClassApi.EncryptQueryString(_Data.policyNumber),
                        certNumber = publicClassApi.EncryptQueryString(_Data.certNumber),
                        clmDocNo = publicClassApi.EncryptQueryString(_Data.clmDocNo),
                        userId = UserId.MyProperty
                    };

                    string strFuncGetProfile = "lornevia/ClaimsMedicalBenefitDetail/";
                    // Posts the body to the endpoint path under UrlApiHappyService and gets back
                    // the raw response text, which is parsed next.
                    string strResultProfile = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, strFuncGetProfile, modelRequest);

                    // JObject.Parse throws on text that is not a JSON object, such as an empty
                    // body or a top-level array. That exception lands in the catch and is shown as
                    // an alert.
                    JObject responseData = JObject.Parse(strResultProfile);

                    if (responseData != null)
                    {
                        // Json.NET renders a boolean true as the text True, so this matches both a
                        // JSON true and the string "True". Any other status, including false,
                        // skips all rendering and leaves every grid as it was. A missing status
                        // key throws here and goes to the alert.
                        if (responseData["status"].ToString() == "True")
                        {
                            // Parsing the output's text again accepts two shapes. If output is
                            // already an array, its ToString is that array's JSON; if output is a
                            // string holding JSON, the string itself is parsed. The result is
                            // indexed by position below, so it is expected to be an array.
                            JToken objBlock = JToken.Parse(responseData["output"].ToString());

                            //ล้างค่า grid MainData
                            if (this.GdMainData.Children != null) this.GdMainData.Children.Clear();
                            // Only the main grid is cleared here, before the null check. The other
                            // three grids are cleared further down, just before each is refilled,
                            // so repeated calls do not stack rows.
                            if (this.GdMainData.RowDefinitions != null) this.GdMainData.RowDefinitions.Clear();

                            if (objBlock != null)
                            {
                                //-นำผลรวมว่าทั้งหมดกี่เม็ด
                                double sumClaimAmounts = 0.00;
                                // Running totals of claimed and paid amounts. They are summed from
                                // block 1 only; blocks 2 to 4 add nothing to them.
                                double sumPayAmounts = 0.00;

                                //-นำรายละเอียดในแต่ละ blockNumber มาแสดง แบ่งเป็น 4 block
                                int iRowGrid = 0;
                                // One list per blockNumber. If the output holds several blocks
                                // with the same number, all their entries end up in the same list.
                                var list1 = new List<BenefitDetail>();
                                var list2 = new List<BenefitDetail>();
                                var list3 = new List<BenefitDetail>();
                                var list4 = new List<BenefitDetail>();
                                // Blocks whose blockNumber is not 1 to 4 fall through every branch
                                // and are ignored. A block without a blockNumber key throws on
                                // ToString and aborts the whole render.
                                for (int i = 0; i < objBlock.Count(); i++)
                                {
                                    if (objBlock[i]["blockNumber"].ToString() == "1")
                                    {
                                        // Visibility is only ever switched on in this method, so a
                                        // block shown by an earlier call stays visible even if a
                                        // later response leaves it out.
                                        this.Block1.IsVisible = true;

                                        JToken objArrBenefit = objBlock[i]["benefitDetails"];
                                        for (int j = 0; j < objArrBenefit.Count(); j++)
                                        {
                                            var objBen = new BenefitDetail();
                                            // Each field falls back when its text is empty:
                                            // identifiers and names become "-" and amounts become
                                            // "0". A JSON null also reads as empty text and gets
                                            // the fallback, but a missing key yields a null token
                                            // whose ToString throws.
                                            objBen.clmDocNo = objArrBenefit[j]["clmDocNo"].ToString() != "" ? objArrBenefit[j]["clmDocNo"].ToString() : "-";
                                            objBen.policyNumber = objArrBenefit[j]["policyNumber"].ToString() != "" ? objArrBenefit[j]["policyNumber"].ToString() : "-";
                                            objBen.certNumber = objArrBenefit[j]["certNumber"].ToString() != "" ? objArrBenefit[j]["certNumber"].ToString() : "-";
                                            objBen.benefitCode = objArrBenefit[j]["benefitCode"].ToString() != "" ? objArrBenefit[j]["benefitCode"].ToString() : "-";
                                            objBen.benefitName = objArrBenefit[j]["benefitName"].ToString() != "" ? objArrBenefit[j]["benefitName"].ToString() : "-";
                                            objBen.claimAmounts = objArrBenefit[j]["claimAmounts"].ToString() != "" ? objArrBenefit[j]["claimAmounts"].ToString() : "0";
                                            objBen.payAmounts = objArrBenefit[j]["payAmounts"].ToString() != "" ? objArrBenefit[j]["payAmounts"].ToString() : "0";
                                            list1.Add(objBen);

                                            // Totals parse the raw text with double.Parse under
                                            // the current culture, and empty text adds 0. Example:
                                            // claimAmounts of "1500.50", "200" and an empty one
                                            // sum to 1700.5. Text that does not parse as a number
                                            // throws and stops the render.
                                            sumClaimAmounts += objArrBenefit[j]["claimAmounts"].ToString() != "" ? double.Parse(objArrBenefit[j]["claimAmounts"].ToString()) : 0.00;
                                            sumPayAmounts += objArrBenefit[j]["payAmounts"].ToString() != "" ? double.Parse(objArrBenefit[j]["payAmounts"].ToString()) : 0.00;

                                            // Only the first entry of each block-1 array sets the
                                            // heading. If several block-1 objects arrive, the
                                            // first entry of the last one wins.
                                            if (j == 0)
                                            {
                                                string strCerNo = "";
                                                try
                                                {
                                                    // The certificate suffix is added only when
                                                    // certNumber parses to a positive integer, and the
                                                    // raw text is appended rather than the number.
                                                    // Example: "00012" parses to 12 and gives "/00012".
                                                    // "0", empty or non-numeric text gives no suffix,
                                                    // since a parse error is swallowed by the inner
                                                    // catch.
                                                    int intCerNo = int.Parse(objArrBenefit[j]["certNumber"].ToString() != "" ? objArrBenefit[j]["certNumber"].ToString() : "0");
                                                    strCerNo = intCerNo > 0 ? "/" + objArrBenefit[j]["certNumber"].ToString() : "";
                                                }
                                                catch { }
                                                
                                                // The heading is a fixed prefix, then the policy
                                                // number ("-" when it was empty), then the optional
                                                // certificate suffix.
                                                this.Lb1.Text = "ค่ารักษาพยาบาลตามกรมธรรม์เลขที่ " + objBen.policyNumber + strCerNo;
                                            }
                                        }
                                    }
                                    else if (objBlock[i]["blockNumber"].ToString() == "2")
                                    {
                                        // Blocks 2 to 4 are read field by field the same way as
                                        // block 1, but they feed neither the totals nor the
                                        // heading.
                                        this.Block2.IsVisible = true;

                                        JToken objArrBenefit = objBlock[i]["benefitDetails"];
                                        for (int j = 0; j < objArrBenefit.Count(); j++)
                                        {
                                            var objBen = new BenefitDetail();
                                            objBen.clmDocNo = objArrBenefit[j]["clmDocNo"].ToString() != "" ? objArrBenefit[j]["clmDocNo"].ToString() : "-";
                                            objBen.policyNumber = objArrBenefit[j]["policyNumber"].ToString() != "" ? objArrBenefit[j]["policyNumber"].ToString() : "-";
                                            objBen.certNumber = objArrBenefit[j]["certNumber"].ToString() != "" ? objArrBenefit[j]["certNumber"].ToString() : "-";
                                            objBen.benefitCode = objArrBenefit[j]["benefitCode"].ToString() != "" ? objArrBenefit[j]["benefitCode"].ToString() : "-";
                                            objBen.benefitName = objArrBenefit[j]["benefitName"].ToString() != "" ? objArrBenefit[j]["benefitName"].ToString() : "-";
                                            objBen.claimAmounts = objArrBenefit[j]["claimAmounts"].ToString() != "" ? objArrBenefit[j]["claimAmounts"].ToString() : "0";
                                            objBen.payAmounts = objArrBenefit[j]["payAmounts"].ToString() != "" ? objArrBenefit[j]["payAmounts"].ToString() : "0";
                                            list2.Add(objBen);
                                        }
                                    }
                                    else if (objBlock[i]["blockNumber"].ToString() == "3")
                                    {
                                        this.Block3.IsVisible = true;

                                        JToken objArrBenefit = objBlock[i]["benefitDetails"];
                                        for (int j = 0; j < objArrBenefit.Count(); j++)
                                        {
                                            var objBen = new BenefitDetail();
                                            objBen.clmDocNo = objArrBenefit[j]["clmDocNo"].ToString() != "" ? objArrBenefit[j]["clmDocNo"].ToString() : "-";
                                            objBen.policyNumber = objArrBenefit[j]["policyNumber"].ToString() != "" ? objArrBenefit[j]["policyNumber"].ToString() : "-";
                                            objBen.certNumber = objArrBenefit[j]["certNumber"].ToString() != "" ? objArrBenefit[j]["certNumber"].ToString() : "-";
                                            objBen.benefitCode = objArrBenefit[j]["benefitCode"].ToString() != "" ? objArrBenefit[j]["benefitCode"].ToString() : "-";
                                            objBen.benefitName = objArrBenefit[j]["benefitName"].ToString() != "" ? objArrBenefit[j]["benefitName"].ToString() : "-";
                                            objBen.claimAmounts = objArrBenefit[j]["claimAmounts"].ToString() != "" ? objArrBenefit[j]["claimAmounts"].ToString() : "0";
                                            objBen.payAmounts = objArrBenefit[j]["payAmounts"].ToString() != "" ? objArrBenefit[j]["payAmounts"].ToString() : "0";
                                            list3.Add(objBen);
                                        }
                                    }
                                    else if (objBlock[i]["blockNumber"].ToString() == "4")
                                    {
                                        this.Block4.IsVisible = true;

                                        JToken objArrBenefit = objBlock[i]["benefitDetails"];
                                        for (int j = 0; j < objArrBenefit.Count(); j++)
                                        {
                                            var objBen = new BenefitDetail();
                                            objBen.clmDocNo = objArrBenefit[j]["clmDocNo"].ToString() != "" ? objArrBenefit[j]["clmDocNo"].ToString() : "-";
                                            objBen.policyNumber = objArrBenefit[j]["policyNumber"].ToString() != "" ? objArrBenefit[j]["policyNumber"].ToString() : "-";
                                            objBen.certNumber = objArrBenefit[j]["certNumber"].ToString() != "" ? objArrBenefit[j]["certNumber"].ToString() : "-";
                                            objBen.benefitCode = objArrBenefit[j]["benefitCode"].ToString() != "" ? objArrBenefit[j]["benefitCode"].ToString() : "-";
                                            objBen.benefitName = objArrBenefit[j]["benefitName"].ToString() != "" ? objArrBenefit[j]["benefitName"].ToString() : "-";
                                            objBen.claimAmounts = objArrBenefit[j]["claimAmounts"].ToString() != "" ? objArrBenefit[j]["claimAmounts"].ToString() : "0";
                                            objBen.payAmounts = objArrBenefit[j]["payAmounts"].ToString() != "" ? objArrBenefit[j]["payAmounts"].ToString() : "0";
                                            list4.Add(objBen);
                                        }
                                    }
                                }

                                //เรียงลำดับข้อมูล
                                list1 = list1.OrderBy(x => x.benefitCode).ToList();
                                // Every list is sorted with the default culture-aware string
                                // comparison, not in numeric order, so code "10" sorts before "9".
                                // Entries with equal codes keep their arrival order because
                                // OrderBy is stable.
                                list2 = list2.OrderBy(x => x.benefitCode).ToList();
                                list3 = list3.OrderBy(x => x.benefitCode).ToList();
                                list4 = list4.OrderBy(x => x.benefitCode).ToList();

                                //นำข้อมูลไปแสดงให้ครบ ข้อมูลการรักษา
                                foreach (var item in list1)
                                {
                                    // Each benefit takes two grid rows: an auto-height row for its
                                    // labels, then a one-unit row for a separator. Item k
                                    // (counting from 0) sits in row 2k and its separator in row
                                    // 2k+1, which is why iRowGrid rises twice per pass.
                                    this.GdMainData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                                    // The main grid uses three columns: benefit name at 0, claimed
                                    // amount at 1 and paid amount at 2. Every label looks up
                                    // labelHeaderStyle from the application resources, so that key
                                    // must exist there.
                                    this.GdMainData.Children.Add(new Label
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.Start,
                                        TextColor = Color.FromHex("#666666"),
                                        Text = item.benefitName,
                                        Margin = new Thickness(10),
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                    }, 0, iRowGrid);

                                    // Amounts are formatted from the stored strings through
                                    // StringToMoneyMinDotTwo, so an amount that was empty in the
                                    // response reaches it as "0".
                                    this.GdMainData.Children.Add(new Label
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.End,
                                        TextColor = Color.FromHex("#666666"),
                                        Text = PublicClassConvert.StringToMoneyMinDotTwo(item.claimAmounts),
                                        Margin = new Thickness(10),
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                    }, 1, iRowGrid);

                                    this.GdMainData.Children.Add(new Label
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.End,
                                        TextColor = Color.FromHex("#004D9D"),
                                        Text = PublicClassConvert.StringToMoneyMinDotTwo(item.payAmounts),
                                        Margin = new Thickness(10),
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                    }, 2, iRowGrid);

                                    iRowGrid++;

                                    // GridLength(1) is an absolute one-unit height, which gives a
                                    // hairline row for the BoxView.
                                    this.GdMainData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                                    this.GdMainData.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#E8E8E8") }, 0, iRowGrid);
                                    // The separator is the child just added, hence Count - 1. A
                                    // span of 3 stretches it across all of the main grid's
                                    // columns.
                                    Grid.SetColumnSpan(this.GdMainData.Children[this.GdMainData.Children.Count - 1], 3);
                                    iRowGrid++;
                                }

                                //นำข้อมูลยอดรวม
                                this.Sum1.Text = PublicClassConvert.StringToMoneyMinDotTwo(sumClaimAmounts.ToString());
                                // Totals go through double.ToString before formatting, so 1700.5
                                // is handed over as "1700.5", in the same string form as the
                                // per-row amounts.
                                this.Sum2.Text = PublicClassConvert.StringToMoneyMinDotTwo(sumPayAmounts.ToString());

                                //นำข้อมูลไปแสดงให้ครบ ข้อมูลผู้ป่วยใน
                                iRowGrid = 0;
                                //ล้างค่า grid GdBlock2
                                if (this.GdBlock2.Children != null) this.GdBlock2.Children.Clear();
                                // The block 2 grid is reset and rebuilt with two columns, name and
                                // paid amount. The claimed amount is not shown for blocks 2 to 4.
                                if (this.GdBlock2.RowDefinitions != null) this.GdBlock2.RowDefinitions.Clear();
                                foreach (var item in list2)
                                {
                                    this.GdBlock2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                                    this.GdBlock2.Children.Add(new Label
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.Start,
                                        TextColor = Color.FromHex("#666666"),
                                        Text = item.benefitName,
                                        Margin = new Thickness(10),
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                    }, 0, iRowGrid);

                                    this.GdBlock2.Children.Add(new Label
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.End,
                                        HorizontalTextAlignment = TextAlignment.End,
                                        TextColor = Color.FromHex("#0057a8"),
                                        Text = PublicClassConvert.StringToMoneyMinDotTwo(item.payAmounts),
                                        Margin = new Thickness(10),
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                    }, 1, iRowGrid);

                                    iRowGrid++;

                                    this.GdBlock2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                                    this.GdBlock2.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#E8E8E8") }, 0, iRowGrid);
                                    // A span of 2 matches the two columns used in this grid.
                                    Grid.SetColumnSpan(this.GdBlock2.Children[this.GdBlock2.Children.Count - 1], 2);
                                    iRowGrid++;
                                }

                                //นำข้อมูลไปแสดงให้ครบ ข้อมูลผู้ป่วยนอก
                                iRowGrid = 0;
                                //ล้างค่า grid GdBlock3
                                if (this.GdBlock3.Children != null) this.GdBlock3.Children.Clear();
                                // Same two-row layout as block 2, into GdBlock3. iRowGrid was
                                // reset to 0, so rows start at the top of this grid.
                                if (this.GdBlock3.RowDefinitions != null) this.GdBlock3.RowDefinitions.Clear();
                                foreach (var item in list3)
                                {
                                    this.GdBlock3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                                    this.GdBlock3.Children.Add(new Label
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.Start,
                                        HorizontalTextAlignment = TextAlignment.End,
                                        TextColor = Color.FromHex("#666666"),
                                        Text = item.benefitName,
                                        Margin = new Thickness(10),
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                    }, 0, iRowGrid);

                                    this.GdBlock3.Children.Add(new Label
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.End,
                                        TextColor = Color.FromHex("#0057a8"),
                                        Text = PublicClassConvert.StringToMoneyMinDotTwo(item.payAmounts),
                                        Margin = new Thickness(10),
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                    }, 1, iRowGrid);

                                    iRowGrid++;

                                    this.GdBlock3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                                    this.GdBlock3.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#E8E8E8") }, 0, iRowGrid);
                                    Grid.SetColumnSpan(this.GdBlock3.Children[this.GdBlock3.Children.Count - 1], 2);
                                    iRowGrid++;
                                }

                                //นำข้อมูลไปแสดงให้ครบ ค่าใช้จ่ายอื่นๆ
                                iRowGrid = 0;
                                //ล้างค่า grid GdBlock4
                                if (this.GdBlock4.Children != null) this.GdBlock4.Children.Clear();
                                // Same two-column layout again, for block 4 into GdBlock4.
                                if (this.GdBlock4.RowDefinitions != null) this.GdBlock4.RowDefinitions.Clear();
                                foreach (var item in list4)
                                {
                                    this.GdBlock4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                                    this.GdBlock4.Children.Add(new Label
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.Start,
                                        TextColor = Color.FromHex("#666666"),
                                        Text = item.benefitName,
                                        Margin = new Thickness(10),
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                    }, 0, iRowGrid);

                                    this.GdBlock4.Children.Add(new Label
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.End,
                                        HorizontalTextAlignment = TextAlignment.End,
                                        TextColor = Color.FromHex("#0057a8"),
                                        Text = PublicClassConvert.StringToMoneyMinDotTwo(item.payAmounts),
                                        Margin = new Thickness(10),
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                    }, 1, iRowGrid);

                                    iRowGrid++;

                                    this.GdBlock4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                                    this.GdBlock4.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#E8E8E8") }, 0, iRowGrid);
                                    Grid.SetColumnSpan(this.GdBlock4.Children[this.GdBlock4.Children.Count - 1], 2);
                                    iRowGrid++;
                                }

                                // Dropping the list references has no effect on what is shown,
                                // because the grids hold their own labels.
                                list1 = null;
                                list2 = null;
                                list3 = null;
                                list4 = null;

                            }

                            objBlock = null;

                        }
                    }

                    modelRequest = null;
                    strResultProfile = null;
                    responseData = null;

                }

            }
            catch (Exception ex)
            {
                // Any exception from the request, parsing or layout ends the render where it
                // stopped, so some grids may already be cleared or only partly filled. The message
                // is shown as it is. The alert is awaited, so the loading popup stays up until the
                // alert is dismissed.
                await this.DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            


            // This sits outside the try, so it runs after a completed render and after a handled
            // error alike.
            await PopupExtension.HideLoading();
        }

    }
}
