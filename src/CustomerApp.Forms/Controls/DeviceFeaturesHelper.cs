// Missing helper: the camera, photo gallery and storage permission that the e-loan/e-withdraw web pages ask the app for.
using System;
using System.IO;
using System.Threading.Tasks;
using CustomerApp.PublicClass;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class DeviceFeaturesHelper
    {
        public class OutputPathImg
        {
            public string FileName { get; set; }
            public string FileContentType { get; set; }
            public string Base64 { get; set; }
        }

        public async Task<OutputPathImg> TakePhoto(Page page) => await Read(await MediaPicker.CapturePhotoAsync());

        public async Task<OutputPathImg> SelectPhoto(Page page) => await Read(await MediaPicker.PickPhotoAsync());

        public async Task<string> TakePDF(Page page) => await CheckAllowPermissions.CheckStatus(Permission.Storage) ? "Storage" : null;

        public Task<string> TakeShowPDF(Page page) => TakePDF(page);

        static async Task<OutputPathImg> Read(FileResult file)
        {
            if (file == null) return null;
            using (var stream = await file.OpenReadAsync())
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                string ext = Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();
                return new OutputPathImg
                {
                    FileName = file.FileName,
                    FileContentType = "image/" + (ext == "jpg" ? "jpeg" : ext),
                    Base64 = Convert.ToBase64String(memory.ToArray())
                };
            }
        }
    }
}
