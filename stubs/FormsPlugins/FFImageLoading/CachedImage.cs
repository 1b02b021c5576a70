// Stand-in for FFImageLoading.Forms: CachedImage, an Image with placeholders and load settings (nothing is downloaded or drawn).
using System;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }

        public ImageSource ErrorPlaceholder { get => (ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }

        public double DownsampleWidth { get; set; }

        public bool DownsampleToViewSize { get; set; }

        public int RetryCount { get; set; }

        public int RetryDelay { get; set; }

        public bool InvalidateLayoutAfterLoaded { get; set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;
    }

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public ImageInformation ImageInformation { get; set; }
        }

        public class ErrorEventArgs : EventArgs { }
    }

    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString(value);
    }
}

namespace FFImageLoading.Work
{
    public class ImageInformation
    {
        public int CurrentWidth { get; set; }
        public int CurrentHeight { get; set; }
    }
}

namespace FFImageLoading { class Imported { } }
