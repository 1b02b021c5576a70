/*
 * Loads two sets of data for the payment page from the service. The first is the contract company
 * list, which fills the bank picker and is stored in listDoc and contractList. The second is the
 * customer's display name, shown in lbNameCus. Both methods show the loading popup, post to the
 * service, parse the JSON envelope and check its status field. On success they bind the output;
 * otherwise they alert and pop the page. Any exception, including a JSON parse failure, goes to
 * the catch, and finally always hides the popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class PayMentFrom : ContentPage
    {
        async Task LoadDataCompany()
        {
            try
            {
                await PopupExtension.ShowLoading();


                // The request is posted with an empty body.
                string data =  await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, $"lornevia/GetContractCompanyData/","");

                var jsonResult = JObject.Parse(data);

                if (jsonResult != null)
                {
                    if (jsonResult["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonResult["output"].ToString()))
                        {
                            // The output counts as a company list only if its raw text contains
                            // both field names. This is a substring check on the JSON text, not a
                            // parse.
                            if (jsonResult["output"].ToString().Contains("COMPANY_CODE") &&
                                jsonResult["output"].ToString().Contains("CREDITCARD_FINANCE_CODE"))
                            {
                                listDoc = new List<V_CSTB_CONTRACT_COMPANY_MODEL>();

                                listDoc =
                                    JsonConvert
                                        .DeserializeObject<List<V_CSTB_CONTRACT_COMPANY_MODEL>>(
                                            jsonResult["output"].ToString());

                                contractList = new List<V_CSTB_CONTRACT_COMPANY_MODEL>();
                                // contractList ends up pointing at the same list as listDoc, so
                                // the list created just above is discarded.
                                contractList = listDoc;

                                if (listDoc.Count > 0)
                                {
                                    foreach (var item in listDoc)
                                    {
                                        // Items are appended in list order, so picker index i
                                        // matches listDoc[i]. The picker is not cleared first.
                                        pickContractBank.Items.Add(item.ENG_NAME);
                                    }
                                }
                            }
                            else if (jsonResult["output"].ToString().Contains("[]"))
                            {

                            }
                            else
                            {

                                // Output that is neither a company list nor an empty array is
                                // treated as an error, and the page is closed.
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");



                                await Navigation.PopAsync(false);
                            }
                        }


                        else
                        {
                            // A status of True with blank output is reported using the service's
                            // textError text.
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonResult["textError"].ToString(), "OK");


                            await Navigation.PopAsync(false);
                        }
                    }

                    else
                    {
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonResult["textError"].ToString(), "OK");


                        await Navigation.PopAsync(false);
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");


                await Navigation.PopAsync(false);
            }
            finally
            {
                // This runs after any alert and PopAsync in the try or catch have completed.
                await PopupExtension.HideLoading();
            }

        }

        async Task LoadData()
        {

            try{

                await PopupExtension.ShowLoading();


                RequestCIModel request = new RequestCIModel()
                {
                    nameID = UserId.MyProperty
                };


                    
                string data = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,"lornevia/RequestCI/",request);

                var jsonResult = JObject.Parse(data);

                if (jsonResult != null)
                {
                    if (jsonResult["status"].ToString() == "True")
                    {
                        // The output field holds JSON text, so it is parsed a second time before
                        // INFORMATION is read.
                        var jsonResult1 = JObject.Parse(jsonResult["output"].ToString());

                        var inFoc = jsonResult1["INFORMATION"];

                        // An empty NAME leaves the label blank. Otherwise the three parts are
                        // joined with single spaces, so PRENAME "Mr", NAME "A" and SURNAME "B"
                        // give "Mr A B". A missing field throws and is handled by the catch.
                        lbNameCus.Text = inFoc["NAME"].ToString() == "" ? "" : inFoc["PRENAME"].ToString() + " " + inFoc["NAME"].ToString() + " " + inFoc["SURNAME"].ToString();
                    }

                    else
                    {
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด"+ jsonResult["textError"].ToString(), "OK");


                        await Navigation.PopAsync(false);
                    }
                }


            }
            catch (Exception)
            {
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");


                await Navigation.PopAsync(false);
            }
            finally
            {
                await PopupExtension.HideLoading();
            }

        }
    }
}
