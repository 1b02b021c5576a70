/*
 * Handles a tap on a fund row, where the tap parameter is a string index into RTU_Fund, and opens
 * that fund's fact sheet. When VulnerabilityFlg is set, it first makes the matching SLfundSheetFLG
 * marker visible. If the fund has a FUND_SHEET value, the code either downloads the sheet file
 * from the API and previews it as an in-app PDF, or pushes a WebViewLanding page. A loading popup
 * is shown first and hidden in each branch and in the catch.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Rg.Plugins.Popup.Extensions;
using RestSharp;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationRTU : ContentPage
    {
        private async void Handle_Tapped(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();
                var xx = (TappedEventArgs)e;
                // The tap parameter must be a string; any other type fails the cast and ends in
                // the catch alert.
                var RTUIndex = (string)xx.Parameter;

                // Only indexes "0" to "9" have a marker; any other index skips the switch but
                // still reaches the lookup below.
                if (this.VulnerabilityFlg)
                {
                    string SLFundIndex = RTUIndex;
                    switch (SLFundIndex)
                    {
                        case "0":
                            this.SLfundSheetFLG1.IsVisible = true;
                            break;
                        case "1":
                            this.SLfundSheetFLG2.IsVisible = true;
                            break;
                        case "2":
                            this.SLfundSheetFLG3.IsVisible = true;
                            break;
                        case "3":
                            this.SLfundSheetFLG4.IsVisible = true;
                            break;
                        case "4":
                            this.SLfundSheetFLG5.IsVisible = true;
                            break;
                        case "5":
                            this.SLfundSheetFLG6.IsVisible = true;
                            break;
                        case "6":
                            this.SLfundSheetFLG7.IsVisible = true;
                            break;
                        case "7":
                            this.SLfundSheetFLG8.IsVisible = true;
                            break;
                        case "8":
                            this.SLfundSheetFLG9.IsVisible = true;
                            break;
                        case "9":
                            this.SLfundSheetFLG10.IsVisible = true;
                            break;
                        default:
                            break;
                    }
                }

                // int.Parse is repeated on each access; a non-numeric index, or one past the end
                // of RTU_Fund, throws and is reported by the catch.
                if (!string.IsNullOrEmpty(this.RTU_Fund[int.Parse(RTUIndex)].FUND_SHEET))
                {

                    // The file is downloaded when the page is not flagged, or when the flagged
                    // fund already has FUND_SHEET_STATUS set. For example, a flagged fund with
                    // status false goes to the web view first, and that branch sets the status, so
                    // the next tap downloads the PDF.
                    if (this.VulnerabilityFlg == false || this.RTU_Fund[int.Parse(RTUIndex)].FUND_SHEET_STATUS)
                    {
                        // The fund code is sent encrypted, together with the current user id.
                        var data = new BaseParameters<string, string>(publicClassApi.EncryptQueryString(RTU_Fund[int.Parse(RTUIndex)].FUND_CODE), UserId.MyProperty);

                        var result = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/FundFactSheetFile", data);
                        string abc = result;
                        result = null;
                        FundFactSheet_Res myDeserializedObjList = JsonConvert.DeserializeObject<FundFactSheet_Res>(abc);
                        // A false status, meaning no file was returned, leads to the same
                        // not-found alert as a missing FUND_SHEET.
                        if (myDeserializedObjList.status)
                        {

                            // The returned bytes are wrapped in a stream so that PDFPreview can
                            // read them; the stream is disposed after the preview call.
                            using (var streamToReadFrom = new MemoryStream(myDeserializedObjList.output.fileByte))
                            {
                                this.RTU_Fund[int.Parse(RTUIndex)].FUND_SHEET_STATUS = true;
                                await Utility.PDFPreview(myDeserializedObjList.output.fileName, myDeserializedObjList.output.contentType, streamToReadFrom, PDFOpenContext.InApp);
                                await PopupExtension.HideLoading();

                            }
                        }
                        else
                        {
                            await PopupExtension.HideLoading();
                            await this.DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล Fund Fact Sheet", "OK");
                        }
                    }
                    else
                    {
                        // The status is set before navigating, so that later taps on this fund
                        // take the download branch.
                        this.RTU_Fund[int.Parse(RTUIndex)].FUND_SHEET_STATUS = true;
                        await PopupExtension.HideLoading();
                        // The page is pushed without animation; the fund code and "RT" are
                        // encrypted, while the user id and UlFlg.GUID are passed as they are.
                        await this.Navigation.PushAsync(new WebViewLanding(publicClassApi.URLFundFactSheet, UserId.MyProperty, publicClassApi.EncryptQueryString(this.RTU_Fund[int.Parse(RTUIndex)].FUND_CODE), publicClassApi.EncryptQueryString("RT"), this.UlFlg.GUID), false);
                    }



                }
                else
                {
                    await PopupExtension.HideLoading();
                    await this.DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล Fund Fact Sheet", "OK");
                }

            }
            catch (Exception ex)
            {
                // The exception message is shown to the user directly.
                await PopupExtension.HideLoading();
                await this.DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
    }
}
