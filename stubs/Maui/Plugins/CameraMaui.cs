// Stand-in for Camera.MAUI: a camera view whose photo is the file named by answer "camera" (none = no photo).
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.StandIn;

namespace Camera.MAUI
{
    public enum ImageFormat { JPEG, PNG }
    public enum CameraPosition { Unknow, Back, Front }
    public enum CameraResult { Success, AccessDenied, NoCameraSelected, AccessError, NoVideoFormatsAvailable, NotInitiated, NoMicrophoneSelected, ResolutionNotAvailable }

    public class CameraInfo
    {
        public string Name { get; set; }
        public string DeviceId { get; set; }
        public CameraPosition Position { get; set; }
        public override string ToString() => Name;
    }

    public class CameraView : View
    {
        bool _loaded;
        public ObservableCollection<CameraInfo> Cameras { get; } = new();
        public CameraInfo Camera { get; set; }
        public bool IsRunning { get; private set; }
        public event EventHandler CamerasLoaded;

        protected override void OnParentSet()
        {
            if (_loaded || Parent == null) return;
            _loaded = true;
            Cameras.Add(new CameraInfo { Name = "Back Camera", DeviceId = "0", Position = CameraPosition.Back });
            Dispatcher.Dispatch(() => CamerasLoaded?.Invoke(this, EventArgs.Empty));
        }

        public Task<CameraResult> StartCameraAsync(Size resolution = default)
        {
            if (Camera == null) return Task.FromResult(CameraResult.NoCameraSelected);
            IsRunning = true;
            PhoneLog.Ask("camera on");
            return Task.FromResult(CameraResult.Success);
        }

        public Task<CameraResult> StopCameraAsync()
        {
            if (IsRunning) PhoneLog.Ask("camera off");
            IsRunning = false;
            return Task.FromResult(CameraResult.Success);
        }

        public void ForceAutoFocus() { }

        public Task<Stream> TakePhotoAsync(ImageFormat imageFormat = ImageFormat.JPEG)
        {
            PhoneLog.Ask("camera photo");
            var file = PhoneLog.Answer("camera", null);
            return Task.FromResult(IsRunning && file != null && File.Exists(file) ? new MemoryStream(File.ReadAllBytes(file)) : Stream.Null);
        }
    }
}
