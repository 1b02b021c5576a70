/*
 * Declares media operations over byte arrays: a string-returning PDF view call, asynchronous
 * loading from a file path, and two resize calls.
 */
using System.Threading.Tasks;

namespace CustomerApp.Controls
{
    public interface IMediaService
    {
        string ViewMediaInPdf(byte[] fileStream, string fileName);
        Task<byte[]> GetMediaInBytes(string filePath);
        Task<byte[]> ResizeImage(byte[] imageStream, float width, float height);
        /// <summary>
        /// Unlike ResizeImage, this call takes no target width or height.
        /// </summary>
        Task<byte[]> CustomResizeImage(byte[] imageStream);
    }
}
