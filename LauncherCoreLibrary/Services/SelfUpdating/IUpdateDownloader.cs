/*
 * Contract for downloading an update package from a link, returning a string and exposing progress
 * percentage, speed, completion and a progress event.
 */
using System;

namespace LauncherCoreLibrary.Services.SelfUpdating
{
    public interface IUpdateDownloader
    {
        Double ProgessPercentage { get; }
        Double Speed { get; }
        Boolean IsCompleted { get; }
        event EventHandler ProgressChanged;
        String DownloadPackage(String packageLink);
    }
}
