/*
 * Fills the name label on the settings page: shows a loading popup, posts the current user ID to a
 * remote service, parses the JSON reply and writes the user's name, or shows an alert on error.
 * The popup is hidden on every path.
 */
using System;
using System.Json;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views
{
    public partial class PageSetting : ContentPage
    {

        /// <summary>
        /// Being async void, callers cannot await it, and its own catch handles its failures.
        /// </summary>
        private async void loadAccountHome() 
        {
            try
            {
                await PopupExtension.ShowLoading();
                RequestCIModel sendData = new RequestCIModel
                {
                    nameID = UserId.MyProperty,
                };
                string responseBody = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/RequestCI/", sendData);
                string sJson = responseBody;
                JObject jResultApi = JObject.Parse(sJson);
                if (jResultApi != null)
                {
                    // Status is compared as text, so any value other than "True" takes the alert
                    // branch.
                    if (jResultApi["status"].ToString() == "True")
                    {
                        var data = JObject.Parse(jResultApi["output"].ToString());
                        var jInformationUser = data["INFORMATION"];
                        // An empty NAME shows "-" without the surname, while NAME "A" and SURNAME
                        // "B" give "A B".
                        lbNameUser.Text = jInformationUser["NAME"].ToString() == "" ? "-" : jInformationUser["NAME"].ToString() + " " + jInformationUser["SURNAME"].ToString();
                     }
                    else
                    {
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jResultApi["textError"].ToString(), "OK");
                    }
                };

                sendData = null;
                sJson = null;
                jResultApi = null;
            }
            catch (Exception ex)
            {
                // Any exception lands here, including a JSON parse failure or a missing key.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

    }
}
