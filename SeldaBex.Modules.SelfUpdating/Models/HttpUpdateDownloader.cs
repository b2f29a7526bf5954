/*
 * Downloads an update package into a new temporary file with the Downloader library and exposes
 * its progress to the update view. DownloadPackage resets the progress state, wires a fresh
 * DownloadService to the two handlers and blocks on the download task, so the caller waits until
 * the transfer ends. The progress handler copies percentage and average speed into properties
 * before it forwards the library's event, so subscribers read current values.
 */
using System;
using Serilog;
using Downloader;
using LauncherCoreLibrary.Services.SelfUpdating;
using System.IO;
using System.ComponentModel;
using Prism.Regions;

namespace SeldaBex.Modules.SelfUpdating.Models
{
    public class HttpUpdateDownloader : IUpdateDownloader
    {
        public event EventHandler ProgressChanged;

        public double ProgessPercentage { get; private set; }
        public double Speed { get; private set; }
        public bool IsCompleted { get; private set; }

        public string DownloadPackage(string packageLink)
        {
            ProgessPercentage = 0;
            Speed = 0;
            IsCompleted = false;

            // GetTempFileName creates an empty file with a unique name, which the download then
            // fills. This path is what the installer receives.
            var tempPath = Path.GetTempFileName();

            using (var downloadService = new DownloadService())
            {
                downloadService.DownloadFileCompleted += DownloadService_DownloadFileCompleted;
                downloadService.DownloadProgressChanged += DownloadService_DownloadProgressChanged;
                downloadService.DownloadFileTaskAsync(packageLink, tempPath).Wait();
                return tempPath;
            }
        }

        private void DownloadService_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgessPercentage = e.ProgressPercentage;
            Speed = e.AverageBytesPerSecondSpeed;
            ProgressChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// A failed or stopped download throws here, on the download's task, so DownloadPackage
        /// returns no partial file as a finished package.
        /// </summary>
        private void DownloadService_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
                throw e.Error;
            if (e.Cancelled)
                throw new OperationCanceledException("The launcher package download was stopped.");
            IsCompleted = true;
        }
    }
}
