// Contract of ImageService, read off its implementation's public members.
using IImage = Microsoft.Maui.Graphics.IImage;

namespace CustomerApp.Services.ImageService;

public interface IImageService
{
    Task<IImage?> GetRemoteImage(string uriToImage);
}
