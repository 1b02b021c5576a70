/*
 * Shows a PDF from a URL inside a web view and lets the user download it through a tappable icon
 * on the menu model bound to the page. On iOS a platform downloader fetches the file while its
 * progress and completion events drive a progress bar, and a loading indicator follows the web
 * view's navigation events. On other platforms the user confirms a dialog and the URL is opened
 * externally. Each download tap is also reported to the event tracker.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebShowPDF : ContentPage
    {
        string _URL = "";
        IDownloader downloader = DependencyService.Get<IDownloader>();
        /// <summary>
        /// Re-entry guard for Share_Clicked: it is cleared while a tap is handled, including during
        /// the awaited confirmation dialog, and restored at the end.
        /// </summary>
        bool FlagClick = true;
        public WebShowPDF(string URL, string form_name = "")
        {
            InitializeComponent();
            _URL = URL;
            this.On<iOS>().SetUseSafeArea(true);
            // The returned menu model replaces TabMenuModel and later becomes the page's
            // BindingContext, so the bell, icon and command set below must be applied to it before
            // binding.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "WebShowPDF", this, true, false, false);
            TabMenuModel.ShowBell = true;
            TabMenuModel.ShowHomeBtn = false;
            var now = DateTime.UtcNow;
            string FileName = "File" + now.Day + now.Month + now.Year + now.Hour + now.Month + now.Second + ".pdf";

            // The tap passes form_name as the title, which is only used as the analytics label,
            // and the constructor's URL, which is opened on non-iOS platforms.
            TabMenuModel.tapSnowBallCommand = new Command(() => Share_Clicked(FileName, form_name, URL));
            TabMenuModel.IconSource = ImageSource.FromFile("downloadBlue.png");

            BindingContext = TabMenuModel;

            WebTestHtml.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.VerticalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.MinimumWidthRequest = 100;
            WebTestHtml.MinimumHeightRequest = 100;

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Only iOS toggles the loading indicator, shown from navigation start until
                // navigation completes.
                WebTestHtml.Navigating += WebTestHtml_Navigating1;
                WebTestHtml.Navigated += WebTestHtml_Navigated;
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                WebTestHtml.Source = URL;
            }
            else
            {
                WebTestHtml.Source = URL;
            }
        }

        private void WebTestHtml_Navigating1(object sender, WebNavigatingEventArgs e)
        {
            LoaingiOS.IsVisible = true;
        }

        private void WebTestHtml_Navigated(object sender, WebNavigatedEventArgs e)
        {
            LoaingiOS.IsVisible = false;
        }

        async void Share_Clicked(string text, string title, string url)
        {
            if(FlagClick)
            {
                FlagClick = false;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    IDownloader downloader = DependencyService.Get<IDownloader>();
                    // Handlers are detached before being attached so that repeated taps on the
                    // shared downloader instance do not register them twice.
                    downloader.OnFileDownloadProgressChanged -= Downloader_OnFileDownloadProgressChanged;
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloadProgressChanged += Downloader_OnFileDownloadProgressChanged;
                    downloader.OnFileDownloaded += OnFileDownloaded; ;
                    downloader.DownloadFile(_URL, "LORNEVIA Happy Life", "");
                }
                else
                {
                    // Only a positive answer opens the URL; cancelling still sends the analytics
                    // event.
                    bool answer = await DisplayAlert("ดาวน์โหลด?", "ไฟล์จะถูกเก็บไปที่ Download", "ตกลง", "ยกเลิก");
                    if (answer)
                    {
                        Device.OpenUri(new Uri(url));
                    }
                }
                IEventTracker eventTracker = DependencyService.Get<IEventTracker>();
                // A null title becomes an empty string before being passed as the event parameter.
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-download", null, null, null, null, title ?? "", null, null));
                FlagClick = true;
            }

        }

        private void Downloader_OnFileDownloadProgressChanged(object sender, DownloadProgressEventArgs e)
        {
            // The percentage is scaled to the 0–1 range that ProgressBar expects, e.g. 45 becomes
            // 0.45; exactly 100 hides the bar instead.
            if (e.ProgressPercentage != 100)
            {
                LoadProgerss.IsVisible = true;
                double ss = double.Parse(e.ProgressPercentage.ToString()) / 100;
                LoadProgerss.Progress = ss;
            }
            else
            {
                LoadProgerss.IsVisible = false;
            }
        }

        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            // A saved file hides the bar and detaches both handlers; any other completion leaves
            // them attached and only shows an alert.
            if (e.FileSaved)
            {
                LoadProgerss.IsVisible = false;
                var downloader = DependencyService.Get<IDownloader>();
                downloader.OnFileDownloadProgressChanged -= Downloader_OnFileDownloadProgressChanged;
                downloader.OnFileDownloaded -= OnFileDownloaded;
            }
            else
                DisplayAlert("แจ้งเตือน", "กำลังบันทึกไฟล์อยู่", "Close");
        }
    }
}
