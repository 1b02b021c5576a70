/*
 * Handles a swipe or tap on a fund card by opening that fund's fact sheet, either as a PDF
 * downloaded from the API or as a web page. The event parameter is a string index into ATU_Fund,
 * and every branch hides the loading popup that is shown first. When VulnerabilityFlg is set, a
 * fund opened for the first time goes to the web view, and later opens of the same fund download
 * the PDF, because FUND_SHEET_STATUS records that it was opened.
 */
using System;
using System.IO;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FundAllocationATU : ContentPage
    {
        async void on_PanCardView_SwipeEnded(System.Object sender, System.EventArgs e)
        {
            try {
                await PopupExtension.ShowLoading();
                // The cast throws if the event is not a tap, and int.Parse later throws if the
                // parameter is not numeric; the catch below handles both cases.
                var GetFundClick = (TappedEventArgs)e;
                string GetItem = (string)GetFundClick.Parameter;

                // Shows the marker for the card at that index, so "2" shows SLfundSheetFLG3;
                // indexes outside 0 to 9 show nothing.
                if (VulnerabilityFlg)
                {
                    switch (GetItem)
                    {
                        case "0":
                            SLfundSheetFLG1.IsVisible = true;
                            break;
                        case "1":
                            SLfundSheetFLG2.IsVisible = true;
                            break;
                        case "2":
                            SLfundSheetFLG3.IsVisible = true;
                            break;
                        case "3":
                            SLfundSheetFLG4.IsVisible = true;
                            break;
                        case "4":
                            SLfundSheetFLG5.IsVisible = true;
                            break;
                        case "5":
                            SLfundSheetFLG6.IsVisible = true;
                            break;
                        case "6":
                            SLfundSheetFLG7.IsVisible = true;
                            break;
                        case "7":
                            SLfundSheetFLG8.IsVisible = true;
                            break;
                        case "8":
                            SLfundSheetFLG9.IsVisible = true;
                            break;
                        case "9":
                            SLfundSheetFLG10.IsVisible = true;
                            break;
                        default:
                            break;
                    }
                }
                // An index beyond ATU_Fund throws here and goes to the catch; an empty FUND_SHEET
                // gives the alert at the end.
                if (!string.IsNullOrEmpty(ATU_Fund[int.Parse(GetItem)].FUND_SHEET))
                {
                    // The PDF is downloaded when the flag is off, or when the flag is on and this
                    // fund was opened before; otherwise the else branch opens the web view.
                    if (!VulnerabilityFlg || ATU_Fund[int.Parse(GetItem)].FUND_SHEET_STATUS)
                    {
                        // The fund code is sent encrypted, together with the user id.
                        var postParam = new { Fund_Code = publicClassApi.EncryptQueryString(ATU_Fund[int.Parse(GetItem)].FUND_CODE), uid = UserId.MyProperty};
                        var result = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/FundFactSheetFile", postParam);

                        string jsonString = result;

                        FundFactSheet_Res _RES = JsonConvert.DeserializeObject<FundFactSheet_Res>(jsonString);
                        // A false status shows the alert instead of a preview.
                        if (_RES.status)
                        {
                            using (var stream = new MemoryStream(_RES.output.fileByte))
                            {
                                // The fund is marked as opened before the preview, so a preview
                                // that fails still counts as an open.
                                ATU_Fund[int.Parse(GetItem)].FUND_SHEET_STATUS = true;
                                await Utility.PDFPreview(_RES.output.fileName, _RES.output.contentType, stream, PDFOpenContext.InApp);
                                await PopupExtension.HideLoading();
                            }
                        }
                        else
                        {
                            await PopupExtension.HideLoading();
                            await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล Fund Fact Sheet", "OK");
                        }

                    }
                    else
                    {
                        ATU_Fund[int.Parse(GetItem)].FUND_SHEET_STATUS = true;
                        await PopupExtension.HideLoading();
                        // The page gets the user id, the encrypted fund code, the encrypted "AT"
                        // and the GUID, and the push is not animated.
                        await Navigation.PushAsync(new WebViewLanding(publicClassApi.URLFundFactSheet, UserId.MyProperty, publicClassApi.EncryptQueryString(ATU_Fund[int.Parse(GetItem)].FUND_CODE), publicClassApi.EncryptQueryString("AT"), UlFlg.GUID),false);
                    }

                }
                else
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล Fund Fact Sheet", "OK");
                }

            } catch (Exception ex) {
                // Any failure hides the loading popup and shows the exception message in an alert.
                await PopupExtension.HideLoading();
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");

            }

        }
    }
}
