/*
 * Declares the first three media members of CustomerApp.Controls.IMediaService, without
 * CustomResizeImage, under the Plugins namespace.
 */
using System.Threading.Tasks;

namespace CustomerApp.Plugins
{
    public interface IMediaService
    {
        string ViewMediaInPdf(byte[] fileStream, string fileName);
        Task<byte[]> GetMediaInBytes(string filePath);
        Task<byte[]> ResizeImage(byte[] imageStream, float width, float height);
    }
}
