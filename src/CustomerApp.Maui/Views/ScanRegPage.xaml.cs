/*
 * Runs a camera page that captures one photo, turns it into an 800×600 JPEG and hands it to the
 * view model as Base64 text. When cameras load, the first one is started. A tap captures a frame,
 * which CropImage rotates, scales and crops, and CompressBitmap then fits it under a byte cap. A
 * failure while starting or capturing is logged to crash tracking and runs the view model's back
 * command. Leaving the page stops the camera.
 */
using AsyncAwaitBestPractices;
using Camera.MAUI;
using CustomerApp.Attributes;
using CustomerApp.ViewModels;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls.Shapes;
using SkiaSharp;

namespace CustomerApp.Views;

[ModalPresentation(WrapInNavigationPage = false)]
public partial class ScanRegPage : BasePage
{
    readonly ScanRegViewModel _viewModel;

    public ScanRegPage(ScanRegViewModel vm)
    {
        InitializeComponent();
        BindingContext = _viewModel = vm;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // The stop is queued on the main thread and not awaited, so the page finishes disappearing
        // without waiting for the camera.
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await cameraView.StopCameraAsync();
        }).SafeFireAndForget();
    }

    void CameraView_CamerasLoaded(object sender, EventArgs e)
    {
        // Takes the first camera the control reports; an empty list throws here, outside the try
        // below.
        cameraView.Camera = cameraView.Cameras.First();

        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            try
            {
                await cameraView.StopCameraAsync();
                await Task.Delay(1);
                await cameraView.StartCameraAsync(Size.Zero);

                cameraView.ForceAutoFocus();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await _viewModel.GoBackCommand.ExecuteAsync(null);
            }
        }).SafeFireAndForget();
    }

    void TapGestureRecognizer_OnTapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        TakePhotoAsync().SafeFireAndForget();
    }


    async Task TakePhotoAsync()
    {
        try
        {
            var photo = await cameraView.TakePhotoAsync(Camera.MAUI.ImageFormat.JPEG);
            // A missing photo or Stream.Null ends the tap quietly, with no navigation.
            if (photo is null || photo == Stream.Null)
            {
                return;
            }

            byte[] compressedBytes;
            using (var stream = new MemoryStream())
            {
                // The whole JPEG is copied into memory so CropImage can decode it from the
                // stream's buffer.
                photo.CopyTo(stream);
                compressedBytes = CropImage(stream);
            }

            var base64EncodedString = Convert.ToBase64String(compressedBytes);
            await _viewModel.PhotoTakenCommand.ExecuteAsync(base64EncodedString);
        }
        catch (Exception ex)
        {
            // Errors from capture, cropping or compression all end here, are logged, and send the
            // user back.
            Crashes.TrackError(ex);
            await _viewModel.GoBackCommand.ExecuteAsync(null);
        }
    }

    /// <summary>
    /// GetBuffer exposes the stream's backing array without copying, and that array may run past
    /// the data. Example: a 4000×3000 shot is turned to 3000×4000, scaled to 800×1066, and then
    /// rows from y = 233 onward are kept, giving 600 rows.
    /// </summary>
    byte[] CropImage(MemoryStream imageStream)
    {
        // Load the original image
        using var originalBitmap = SKBitmap.Decode(imageStream.GetBuffer());

        // Rotate the image if it's in landscape mode
        SKBitmap rotatedBitmap;
        if (originalBitmap.Width > originalBitmap.Height)
        {
            // Rotate the image
            rotatedBitmap = new SKBitmap(originalBitmap.Height, originalBitmap.Width);
            using (var canvas = new SKCanvas(rotatedBitmap))
            {
                // Shifting by the new width and then turning 90 degrees maps a source point (x, y)
                // to (width − y, x), which keeps the rotated image on the canvas.
                canvas.Translate(rotatedBitmap.Width, 0);
                canvas.RotateDegrees(90);
                canvas.DrawBitmap(originalBitmap, 0, 0);
            }
        }
        else
        {
            rotatedBitmap = originalBitmap;
        }

        // Resize the image to a fixed width, keeping its aspect ratio
        int resizedWidth = 800; // Fixed width
        int resizedHeight = (int)(rotatedBitmap.Height / (float)rotatedBitmap.Width * resizedWidth);
        using var resizedBitmap = new SKBitmap(resizedWidth, resizedHeight);
        using (var canvas = new SKCanvas(resizedBitmap))
        {
            canvas.DrawBitmap(rotatedBitmap, new SKRect(0, 0, resizedWidth, resizedHeight));
        }
        // Only a rotated copy is freed here; the decoded original is released by its using
        // declaration.
        if (rotatedBitmap != originalBitmap)
        {
            rotatedBitmap.Dispose();
        }

        // Calculate the cropping rectangle for a 4:3 aspect ratio
        int cropWidth = 800; // Fixed width 
        int cropHeight = 600; // 4:3 aspect ratio
        int cropX = (resizedBitmap.Width - cropWidth) / 2;
        int cropY = (resizedBitmap.Height - cropHeight) / 2;

        // Crop the image
        using var croppedBitmap = new SKBitmap(800, 600);
        using (var canvas = new SKCanvas(croppedBitmap))
        {
            canvas.DrawBitmap(resizedBitmap, SKRect.Create(cropX, cropY, cropWidth, cropHeight), SKRect.Create(0, 0, cropWidth, cropHeight));
        }

        // Compress the image until it's under 0.7 MB
        return CompressBitmap(croppedBitmap);
    }

    byte[] CompressBitmap(SKBitmap originalBitmap)
    {
        float scale = 1.0f;
        int quality = 90; // Start with high quality and reduce as needed
        // 0.7 × 1,048,576 bytes.
        const double MAX_BYTES = 734003.2;

        // Each pass re-encodes from the untouched input, so quality loss does not build up across
        // attempts.
        while (true)
        {
            // Calculate new dimensions
            int newWidth = (int)(originalBitmap.Width * scale);
            int newHeight = (int)(originalBitmap.Height * scale);

            // Create a resized bitmap with new dimensions
            using var resizedBitmap = new SKBitmap(newWidth, newHeight);
            using (var canvas = new SKCanvas(resizedBitmap))
            {
                canvas.DrawBitmap(originalBitmap, new SKRect(0, 0, newWidth, newHeight));
            }

            // Compress the image
            using (var stream = new MemoryStream())
            {
                resizedBitmap.Encode(stream, SKEncodedImageFormat.Jpeg, quality);
                if (stream.Length <= MAX_BYTES)
                {
                    return stream.ToArray();
                }

                // Adjust scale and quality for further compression if needed
                if (scale > 0.1f)
                {
                    // Scale drops first, in steps of 0.1. Quality drops from 90 in steps of 10
                    // only once the scale is near 0.1.
                    scale -= 0.1f; // Reduce scale
                }
                else if (quality > 20)
                {
                    // At quality 20 with the scale at its lowest, the last encoding is returned
                    // even if it is over MAX_BYTES.
                    quality -= 10; // Reduce quality
                }
                else
                {
                    // Finally return if the size is still too large
                    return stream.ToArray();
                }
            }
        }
    }
}
