/*
 * Shows a page from which a customer opens the policy-loan form. Tapping Bt1 posts to the
 * lornevia/DownloadLoanURL endpoint, unwraps a two-level JSON reply and pushes a WebShowPDF page
 * with the returned URL. Both constructors wire the same tap handler. That handler is guarded by
 * the static FlagClick, so a tap made while a request is in flight is ignored on every instance of
 * the page. OnAppearing plays the open animation, then checks connectivity and login, and
 * OnDisappearing plays the close animation. Results from the platform IDownloader are reported as
 * alerts by OnFileDownloaded.
 */
using CustomerApp.Controller;
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CustomerApp.PublicClass;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Utilitys;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Essentials;
using CustomerApp.Model;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsuranceTakeLoan : ContentPage
    {
        /// <summary>
        /// Static, so one flag is shared by all InsuranceTakeLoan instances. True means a tap may
        /// start a request; it is set false for the duration of one.
        /// </summary>
        private static bool FlagClick = true;
        /// <summary>
        /// Resolved from DependencyService once per page instance, and each constructor subscribes
        /// this page's OnFileDownloaded to its event.
        /// </summary>
        private IDownloader downloader =
       DependencyService.Get<IDownloader>();
        /// <summary>
        /// Builds the same page as the parameterless constructor. The one difference is that
        /// FlagClick is also reset right after each server-side error alert, before the
        /// unconditional reset that follows the finally block.
        /// </summary>
        public InsuranceTakeLoan(int id)
        {
            InitializeComponent();

            // Keeps the layout inside the iOS safe area so content is not drawn under the status
            // bar or home indicator.
            On<iOS>().SetUseSafeArea(true);
            //responsive menu bar
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsuranceTakeLoan", this, true);

            // Runs after InitializeComponent so the tablet margins and font size replace the
            // values set in XAML.
            Responsive();

            downloader.OnFileDownloaded += OnFileDownloaded;

            btnRequestSendEmail.IsVisible = false;
            Bt1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Taps that arrive while FlagClick is false skip the request and fall straight
                    // through to the event tracking below.
                    if (FlagClick)
                    {

                        FlagClick = false;
                        try
                        {

                            await PopupExtension.ShowLoading();

                            //ดาวน์โหลดแบบฟอร์ม

                            var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,
                                   "lornevia/DownloadLoanURL", null);
                            // Parse throws on a reply that is not JSON, and the catch below turns
                            // that into an alert. Indexing a missing key yields null, so calling
                            // ToString on it also throws and lands in the same catch.
                            JObject jsonDoc = JObject.Parse(jsonDocs);
                            if (jsonDoc != null)
                            {
                                if (jsonDoc["status"].ToString() == "True")
                                {
                                    // The output field holds a second JSON document serialized as
                                    // a string, so it is parsed again. When output is empty, no
                                    // page is pushed and no alert is shown.
                                    if (jsonDoc["output"].ToString() != "")
                                    {
                                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                                        if (resourceSer != null)
                                        {
                                            // The outer status and this inner Successed flag are
                                            // checked separately. An outer failure shows
                                            // textError, and an inner failure shows
                                            // ProcessResult.ErrorMessage.
                                            if (resourceSer["ProcessResult"]["Successed"].ToString() == "True")
                                            {
                                                string Url = resourceSer["URL"].ToString();
                                                // The URL goes to WebShowPDF with an empty second
                                                // argument. The page is pushed while the loading
                                                // popup is still up, and the finally block hides the
                                                // popup afterwards.
                                                await Navigation.PushAsync(new WebShowPDF(Url, ""));
                                            }
                                            else
                                            {
                                                await DisplayAlert("แจ้งเตือน", resourceSer["ProcessResult"]["ErrorMessage"].ToString(), "OK");
                                                FlagClick = true;
                                            }
                                        }

                                    }

                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", jsonDoc["textError"].ToString(), "OK");
                                    FlagClick = true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("แจ้งเตือน", ex.Message, "OK");

                        }
                        finally
                        {
                            // Runs after success, failure and exception alike, so the loading
                            // popup is hidden whichever branch ran.
                            await PopupExtension.HideLoading();
                        }

                        // Re-enables taps after every completed attempt, including the exception
                        // path, which does not reset the flag itself.
                        FlagClick = true;
                    }

                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = "Innovation-policy-loan-download"
                    };
                    // Not awaited: the tracking call is started and the handler returns without
                    // waiting for it or observing its errors. It runs on every tap, including taps
                    // skipped by the FlagClick guard.
                    publicClassApi.EventTrackingApiAsync(myEvent);


                }),
                NumberOfTapsRequired = 1
            });
        }


        /// <summary>
        /// Same setup as the id constructor. Here the error branches rely only on the reset after
        /// the finally block to re-enable FlagClick.
        /// </summary>
        public InsuranceTakeLoan()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            //responsive menu bar
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsuranceTakeLoan", this,true);

            Responsive();

            downloader.OnFileDownloaded += OnFileDownloaded;

            btnRequestSendEmail.IsVisible = false;
            Bt1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {

                        FlagClick = false;
                        try
                        {
                            await PopupExtension.ShowLoading();

                            //ดาวน์โหลดแบบฟอร์ม

                            var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,
                                   "lornevia/DownloadLoanURL", null);
                            JObject jsonDoc = JObject.Parse(jsonDocs);
                            if (jsonDoc != null)
                            {
                                if (jsonDoc["status"].ToString() == "True")
                                {
                                    if (jsonDoc["output"].ToString() != "")
                                    {
                                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                                        if (resourceSer != null)
                                        {
                                            if (resourceSer["ProcessResult"]["Successed"].ToString() == "True")
                                            {
                                                string Url = resourceSer["URL"].ToString();
                                                await Navigation.PushAsync(new WebShowPDF(Url, ""));
                                            }
                                            else
                                            {
                                                await DisplayAlert("แจ้งเตือน", resourceSer["ProcessResult"]["ErrorMessage"].ToString(), "OK");
                                            }
                                        }

                                    }

                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", jsonDoc["textError"].ToString(), "OK");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("แจ้งเตือน", ex.Message, "OK");

                        }
                        finally
                        {
                            await PopupExtension.HideLoading();
                        }

                        FlagClick = true;
                    }

                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = "Innovation-policy-loan-download"
                    };
                    publicClassApi.EventTrackingApiAsync(myEvent);


                }),
                NumberOfTapsRequired = 1
            });


        }


        /// <summary>
        /// Raised by the IDownloader. FileSaved true shows a saved-successfully alert, and false
        /// shows a still-saving alert. DisplayAlert is not awaited because this handler is
        /// synchronous.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                DisplayAlert("แจ้งเตือน", "บันทึกไฟล์สำเร็จ", "Close");
            
            }
            else
            {
                DisplayAlert("แจ้งเตือน", "กำลังบันทึกไฟล์อยู่", "Close");
            }
        }

        private void Responsive()
        {
            // Only tablets get wider side margins (40 on StackMain, 180 on the email button) and a
            // 25-point LbText1. Phones keep the XAML values.
            if (Device.Idiom == TargetIdiom.Tablet)
            { 
                StackMain.Margin = new Thickness(40, 20, 40, 20);
                LbText1.FontSize = 25;
                btnRequestSendEmail.Margin = new Thickness(180, 10, 180, 10);
            }
        }

        private void RefreshData()
        {
            
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //open animation
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            //check connect internet
            if (!publicClassApi.CheckConnect())
            {
                // With no connection, only the no-internet popup is shown and the login check is
                // skipped.
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                //เพิ่มการ check login ก่อนเข้า
                FunctionLogin function = new FunctionLogin();
                // RefreshData is called only when ShowNavigationLogin returns true.
                if (function.ShowNavigationLogin(Navigation))
                    RefreshData();
            }

        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Guards the Count - 1 index, which would be out of range on an empty navigation
            // stack.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
        }


    }
}
