// Missing platform head: the phone services the app fetches through DependencyService, on the Essentials and plug-in stand-ins.
using System;
using System.IO;
using System.Threading.Tasks;
using CustomerApp.Controls;
using CustomerApp.PublicClass;
using CustomerApp.Stubs;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(CustomerApp.Platform.Dialer))]
[assembly: Dependency(typeof(CustomerApp.Platform.HardwareSecurity))]
[assembly: Dependency(typeof(CustomerApp.Platform.NotiConfig))]
[assembly: Dependency(typeof(CustomerApp.Platform.CrossCommand))]
[assembly: Dependency(typeof(CustomerApp.Platform.BrightnessService))]
[assembly: Dependency(typeof(CustomerApp.Platform.PDFSaveAndOpen))]
[assembly: Dependency(typeof(CustomerApp.Platform.Downloader))]
namespace CustomerApp.Platform
{
    public class Dialer : IDialer
    {
        public void makeCall(string number) => PhoneDialer.Open(number);
    }

    public class HardwareSecurity : IHardwareSecurity
    {
        public bool IsJailBreaked() => Phone.Answer("rooted", "false") == "true";

        public bool IsInEmulator() => Phone.Answer("emulator", "false") == "true";
    }

    public class NotiConfig : IStartNotiConfig
    {
        public void StartNotiConfig() => Phone.Do("push notifications: on");

        public void StopNotiConfig() => Phone.Do("push notifications: off");
    }

    public class CrossCommand : ICrossCommand
    {
        public void GotoAppSetting(string isSetting = "") => Phone.Do("open app settings: " + isSetting);
    }

    public class BrightnessService : IBrightnessService
    {
        float brightness = 0.5f;

        public void SetBrightness(float factor)
        {
            brightness = factor;
            Phone.Do("screen brightness: " + factor.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public float GetCurrentBrightness() => brightness;
    }

    public class PDFSaveAndOpen : IPDFSaveAndOpen
    {
        public Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context) =>
            CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView(fileName, contentType, stream, context);
    }

    public class Downloader : IDownloader
    {
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;
        public event EventHandler<DownloadProgressEventArgs> OnFileDownloadProgressChanged;

        public async void DownloadFile(string url, string folder, string FileName)
        {
            try
            {
                DownloadFile(await publicClassApi.DownloadFilePdf(url), folder, FileName);
            }
            catch
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs { FileSaved = false });
            }
        }

        public void DownloadFile(byte[] FileData, string folder, string FileName)
        {
            try
            {
                var path = Path.Combine(Phone.Folder, "Download", folder, Path.GetFileName(FileName));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, FileData);
                OnFileDownloadProgressChanged?.Invoke(this, new DownloadProgressEventArgs { ProgressPercentage = 100 });
                Phone.Do("downloaded: " + path);
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs { FileSaved = true });
            }
            catch
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs { FileSaved = false });
            }
        }
    }
}
