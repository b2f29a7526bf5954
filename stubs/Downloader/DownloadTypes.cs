// A small stand-in for the Downloader package (not served by any registry here), written from the project's callers.
using System;

namespace Downloader
{
    /// <summary>Settings as RemoteContentService sets them. This stand-in downloads over one stream:
    /// ParallelDownload, ChunkCount, ParallelCount and MinimumSizeOfChunking are kept but not used.</summary>
    public class DownloadConfiguration
    {
        public bool ParallelDownload { get; set; }
        public int ChunkCount { get; set; } = 1;
        public int ParallelCount { get; set; } = 1;
        /// <summary>Extra tries on a network error that happens before any byte was written.</summary>
        public int MaxTryAgainOnFailover { get; set; }
        /// <summary>When true, the partly written file is deleted after a failure or a cancel.</summary>
        public bool ClearPackageOnCompletionWithFailure { get; set; }
        /// <summary>Milliseconds allowed for the response headers and for each read; 0 or less means none.</summary>
        public int Timeout { get; set; }
        public long MinimumSizeOfChunking { get; set; }
    }

    public enum DownloadStatus { None, Created, Running, Stopped, Paused, Completed, Failed }

    /// <summary>Passed as AsyncCompletedEventArgs.UserState of DownloadFileCompleted.</summary>
    public class DownloadPackage
    {
        public DownloadStatus Status { get; set; }
        public string FileName { get; set; }
        /// <summary>Content length from the response, 0 when the server did not say.</summary>
        public long TotalFileSize { get; set; }
    }

    public class DownloadProgressChangedEventArgs : EventArgs
    {
        /// <summary>0..100; stays 0 while the total size is unknown.</summary>
        public double ProgressPercentage { get; set; }
        /// <summary>Bytes received so far divided by the seconds since the transfer began.</summary>
        public double AverageBytesPerSecondSpeed { get; set; }
        public long ReceivedBytesSize { get; set; }
        public long TotalBytesToReceive { get; set; }
    }
}
