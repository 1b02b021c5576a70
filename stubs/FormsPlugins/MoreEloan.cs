// Stand-in for Xamarin.Essentials: MediaPicker (the camera and the photo gallery), answered by the device.
using System.Threading.Tasks;
using CustomerApp.Stubs;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync() => Pick("take photo");

        public static Task<FileResult> PickPhotoAsync() => Pick("pick photo");

        static Task<FileResult> Pick(string what)
        {
            Phone.Do(what);
            var path = Phone.Answer("photo", null);
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }
}
