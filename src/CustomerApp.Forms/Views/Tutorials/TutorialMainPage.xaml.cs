/*
 * Lists tutorials fetched from a web service and lets the user open one. Every time the page
 * appears, RefreshData posts to the GetTutorial endpoint behind a loading popup. It reads a JSON
 * envelope with status, output and textError fields, and appends a fixed "SecurityVideo" entry to
 * whatever comes back. Tutorial_ItemSelected logs an analytics event, then opens the security
 * video URL in an external browser for that entry or pushes a TutorialDetailPage for the others.
 * FlagClick keeps a second tap from starting another open while one is still being awaited.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.PublicClass;
using Acr.UserDialogs;
using FFImageLoading.Forms;

namespace CustomerApp.Views.Tutorials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialMainPage : ContentPage
    {
        /// <summary>
        /// FlagClick is true while no selection is being handled. It is cleared for the duration of
        /// the awaited browser or navigation call.
        /// </summary>
        bool FlagClick = true;

        /// <summary>
        /// The event tracker is resolved through DependencyService in the constructor and is used
        /// to send analytics events for tutorial taps.
        /// </summary>
        IEventTracker eventTracker;
        public TutorialMainPage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "TutorialPage", this, true);

            //google analytic
            eventTracker = DependencyService.Get<IEventTracker>();

          

        }

        /// <summary>
        /// OnAppearing is async void so it can await RefreshData. The list is fetched again on
        /// every appearance, including when the user returns from a detail page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await RefreshData();

        }

        async void Tutorial_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {

                if (e.SelectedItem != null)
                {
                  var  lst = (ListView)sender;

                    var dataSelected = e.SelectedItem as TutorialModel;
                    if (dataSelected != null && dataSelected.Name.IsNotNull())
                    {
                        // The event label comes from the lowercased Name, so Name "Login" gives
                        // "click-tutorial-login". The event is sent before the FlagClick check, so
                        // taps that FlagClick blocks are still logged.
                        eventTracker.SendEvent("tutorial", Utility.SetFirebaseAnalyticParam("click-tutorial-" + dataSelected.Name.ToLower(), "tutorial_detail", null, null, null, null, null));

                        if (FlagClick)
                        {
                            FlagClick = false;

                            // This name matches the entry appended in RefreshData. That entry has
                            // no DataFile set there, so it goes to the browser rather than to
                            // TutorialDetailPage, whose constructor sorts DataFile and calls
                            // First() on it.
                            if (dataSelected.Name == "SecurityVideo")
                            {
                                await Utility.OpenExternalBrowser(publicClassApi.UrlSecurityVideo);
                            }
                            else
                            {
                                await Navigation.PushAsync(new TutorialDetailPage(dataSelected), false);
                            }
                            FlagClick = true;

                        }
                    }

                    // Clearing the selection lets the same row be tapped again. The ItemSelected
                    // event this raises carries a null item, which the check above ignores.
                    lst.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");

            }
        }

        private async Task RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                // The request is a POST with a null body. The raw response string is parsed as
                // JSON just below.
                string requestAPi = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/Tutorial/GetTutorial", null);

                JObject jObj = JObject.Parse(requestAPi);
                if (jObj != null)
                {
                    // The comparison is against the string "True", which is what a JSON boolean
                    // true turns into through ToString.
                    if (jObj["status"].ToString() == "True")
                    {
                        List<TutorialModel> dataOut = JsonConvert.DeserializeObject<List<TutorialModel>>(jObj["output"].ToString());

                        // Both branches end with the video entry last. When output is null or
                        // empty, it is the only row shown.
                        if (dataOut != null && dataOut.Any())
                        {
                            TutorialModel itemVideo = new TutorialModel();
                            itemVideo.Name = "SecurityVideo";
                            itemVideo.Description = "วิดีโอแนวทางการใช้อุปกรณ์ให้มีความปลอดภัย";


                            dataOut.Add(itemVideo);

                            tutorList.ItemsSource = null;
                            tutorList.ItemsSource = dataOut;

                            itemVideo = null;



                        }
                        else
                        {
                            dataOut = new List<TutorialModel>();


                            TutorialModel itemVideo = new TutorialModel();
                            itemVideo.Name = "SecurityVideo";
                            itemVideo.Description = "วิดีโอแนวทางการใช้อุปกรณ์ให้มีความปลอดภัย";


                            dataOut.Add(itemVideo);

                            tutorList.ItemsSource = null;
                            tutorList.ItemsSource = dataOut;

                            itemVideo = null;

                        }
                        dataOut = null;


                    }
                    else
                    {
                        // The alert shows textError after a fixed prefix. The list is left as it
                        // was before the call.
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" +jObj["textError"].ToString(), "OK");
                    }

                }

                requestAPi = null;
                jObj = null;

            }

            catch (Exception ex)
            {
                // Any exception, whether from the request, the JSON parsing or a missing field,
                // shows the same connection message, and its details are dropped.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                
            }
            finally
            {
                // Running this in finally hides the loading popup on success, on a non-True status
                // and on failure alike.
                await PopupExtension.HideLoading();
            }
        }
    }
}
