/*
 * Downloads an image from a URL and decodes it into a MAUI platform image. A HEAD request is sent
 * first, and the body is fetched only when that request succeeds and reports an image media type.
 * Any failure gives null.
 */
using IImage = Microsoft.Maui.Graphics.IImage;
using Microsoft.Maui.Graphics.Platform;

namespace CustomerApp.Services.ImageService;

public class ImageService : IImageService
{
    public async Task<IImage?> GetRemoteImage(string uriToImage)
    {
        try
        {
            var httpMessageHandler = new HttpClient(new Api.LoggingHttpClientHandler());
            var headRequest = new HttpRequestMessage(HttpMethod.Head, uriToImage);
            var response = await httpMessageHandler.SendAsync(headRequest);
            if (response.IsSuccessStatusCode)
            {
                // The media type must start with "image/", ignoring case, so "image/png" passes
                // and "text/html" does not. The GET request is sent only after this check.
                if (response.Content.Headers.ContentType?.MediaType?.StartsWith("image/", StringComparison.OrdinalIgnoreCase) == true)
                    return PlatformImage.FromStream(await httpMessageHandler.GetStreamAsync(uriToImage));
            }
        }
        catch
        {
            // swallow null response if request to get image fails
        }

        // Reached on a failed HEAD response, a non-image type, or any exception during the
        // requests or the decoding.
        return null;
    }
}
