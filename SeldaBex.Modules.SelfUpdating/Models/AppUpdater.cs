/*
 * Decides whether the running launcher is older than the published one and, if it is, downloads,
 * installs and restarts into the new version. TryUpdateLauncher compares the versions on the
 * calling thread and raises HasUpdates or NoUpdates. Download, install and restart then run on a
 * thread-pool task through TryUpdate and Restart. Failures are logged and reported as NoUpdates,
 * so a listener may see HasUpdates followed later by NoUpdates.
 */
using Unity;
using LauncherCoreLibrary.Services.SelfUpdating;
using Serilog;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace SeldaBex.Modules.SelfUpdating.Models
{
    public class AppUpdater : IUpdater
    {
        public event EventHandler HasUpdates;
        public event EventHandler NoUpdates;

        /// <summary>
        /// Set to true when the check itself ends, on the offline and failure paths too. It does
        /// not wait for the background download and install.
        /// </summary>
        public bool UpdatesChecked { get; private set; }
        public bool HasUpdate { get; private set; }

        /// <summary>
        /// Prefix for the package link, injected under the name ContentBaseUri.
        /// </summary>
        private readonly string _baseUri;
        private readonly IUpdateInfoProvider _updateInfo;
        private readonly ILocalInfoProvider _localInfo;
        private readonly IUpdateDownloader _downloader;
        private readonly IUpdateInstaller _installer;
        private readonly Dispatcher _dispatcher;

        public AppUpdater(
            [Dependency("ContentBaseUri")] string baseUri,
            IUpdateInfoProvider updateInfo, 
            ILocalInfoProvider localInfo,
            IUpdateDownloader downloader, 
            IUpdateInstaller installer,
            Dispatcher dispatcher)
        {
            _baseUri = baseUri;

            _updateInfo = updateInfo;
            _localInfo = localInfo;

            _downloader = downloader;
            _installer = installer;
            _dispatcher = dispatcher;
        }

        public void TryUpdateLauncher()
        {
            Log.Debug("Checking launcher updates...");

            // With no published version there is nothing to compare, so the launcher carries on as
            // if it were up to date.
            if (_updateInfo == null || _updateInfo.Version == null)
            {
                Log.Information("No update info (possible offline mode). Skipping update check.");
                UpdatesChecked = true;
                NoUpdates?.Invoke(this, null);
                return;
            }

            try
            {
                if (CheckHasUpdate())
                {
                    Log.Debug($"Has update! Installed version: {_localInfo.InstalledVersion}. Actual version: {_updateInfo.Version}.");
                    HasUpdates?.Invoke(this, null);

                    // The method returns while this task downloads and installs. Errors inside the
                    // task are caught by TryUpdate and Restart, not by the catch below.
                    Task.Run(async () =>
                    {
                        if (TryUpdate())
                        {
                            Log.Debug("Update downloaded and installed. Begin restart.");
                            Restart(_localInfo.InstalledVersion, _updateInfo.Version);
                        }
                    });
                }
                else
                {
                    Log.Debug("No updates. Run.");
                    NoUpdates?.Invoke(this, null);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Update launcher failed! ");
                NoUpdates?.Invoke(this, null);
            }

            UpdatesChecked = true;
        }

        private bool CheckHasUpdate()
        {
            // Version compares component by component as numbers, so installed 1.9.0 against
            // published 1.10.0 gives true. An equal or newer local version gives false.
            HasUpdate = _localInfo.InstalledVersion < _updateInfo.Version;
            return HasUpdate;
        }

        private bool TryUpdate()
        {
            try
            {
                // With base content and link launcher.zip the result is content/launcher.zip.
                string packageUri = string.Join("/", _baseUri, _updateInfo.PackageLink);
                var packagePath = _downloader.DownloadPackage(packageUri);
                _installer.InstallUpdate(packagePath, _localInfo.Directory);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Downloading or installing the launcher update failed.");
                NoUpdates?.Invoke(this, null);
            }

            return false;
        }

        private void Restart(Version from, Version to)
        {
            Log.Debug("Begin restart");

            try
            {
                string fileName = Process.GetCurrentProcess().MainModule.FileName;
                Log.Debug("Executable file: " + fileName);
                var args = BuildArgs(new[] { "-after_update", $"-version_from={from}", $"-version_to={to}" });
                Process.Start(fileName, args);
                // Stops this instance's message loop after the new copy has been started.
                _dispatcher.InvokeShutdown();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Restart failed!");
                NoUpdates?.Invoke(this, null);
            }
        }

        private string BuildArgs(params string[] args)
        {
            return string.Join(" ", args);
        }
    }
}
