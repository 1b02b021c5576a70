// Missing own types: what IDownloader reports when a file is saved and while it downloads.
using System;

namespace CustomerApp.PublicClass
{
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved { get; set; }
    }

    public class DownloadProgressEventArgs : EventArgs
    {
        public double ProgressPercentage { get; set; }
    }
}
