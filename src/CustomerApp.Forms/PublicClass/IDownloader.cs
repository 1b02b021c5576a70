/*
 * Declares DownloadFile from a URL string or from a byte array; both overloads return void, so
 * callers learn about completion and progress through the two events.
 */
using System;

namespace CustomerApp.PublicClass
{
    public interface IDownloader
    {
        void DownloadFile(string url, string folder, string FileName);
        void DownloadFile(byte[] FileData, string folder, string FileName);
        event EventHandler<DownloadEventArgs> OnFileDownloaded;
        event EventHandler<DownloadProgressEventArgs> OnFileDownloadProgressChanged;
    }
}
