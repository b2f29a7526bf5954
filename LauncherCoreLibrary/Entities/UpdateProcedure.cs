/*
 * Runs one game's install or update on a pool thread. The content is downloaded to a uniquely
 * named temp zip and extracted over the game's content folder, and the zip is deleted in the
 * finally block. Progress, Speed and IsRunning raise change notifications from that thread, and
 * the end of the run is reported through Completed, Failed or Canceled. Cancel only sets the
 * shared token, which is checked before and after the download and is also passed into it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Services;
using Prism.Mvvm;

namespace LauncherCoreLibrary.Entities
{
    /// <summary>
    /// Installs or updates one game: downloads its zip and extracts it into the game's content
    /// folder, reporting progress for the downloads list.
    /// </summary>
    public class UpdateProcedure : BindableBase
    {
        private readonly IRemoteContentService _contentService;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private double _progress;
        private double _speed;
        private bool _isRunning;

        public GameV2 Game { get; }

        /// <summary>
        /// Download progress, 0 to 100.
        /// </summary>
        public double Progress { get => _progress; private set => SetProperty(ref _progress, value); }

        /// <summary>
        /// Average download speed in bytes per second.
        /// </summary>
        public double Speed { get => _speed; private set => SetProperty(ref _speed, value); }

        public bool IsRunning { get => _isRunning; private set => SetProperty(ref _isRunning, value); }

        public event EventHandler Completed;
        public event EventHandler<Exception> Failed;
        public event EventHandler Canceled;

        public UpdateProcedure(IRemoteContentService contentService, GameV2 game)
        {
            _contentService = contentService;
            Game = game;
        }

        public Task StartAsync()
        {
            IsRunning = true;
            return Task.Run(Update);
        }

        public void Cancel()
        {
            // A procedure still waiting in the queue ends as canceled once the queue starts it.
            _cts.Cancel();
        }

        private void Update()
        {
            // A fresh GUID in the name keeps two runs for the same game from writing to the same
            // temp file.
            var zipPath = Path.Combine(Path.GetTempPath(), $"{Game.UnicName}-{Guid.NewGuid():N}.zip");
            try
            {
                _cts.Token.ThrowIfCancellationRequested();
                _contentService.DownloadGame(Game, zipPath, e =>
                {
                    Progress = e.ProgressPercentage;
                    Speed = e.AverageBytesPerSecondSpeed;
                }, _cts.Token);
                // Picks up a cancel that arrived during the download, so the extraction step is
                // skipped.
                _cts.Token.ThrowIfCancellationRequested();

                // Overwrite is true, so an update can replace the files of the installed version.
                ZipFile.ExtractToDirectory(zipPath, Helper.GetGameContentFolder(Game.UnicName), true);
                Progress = 100;
                IsRunning = false;
                Completed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                IsRunning = false;
                // Any exception after Cancel counts as a cancel, so the OperationCanceledException
                // thrown by the token checks is reported through Canceled, not Failed.
                if (_cts.IsCancellationRequested)
                    Canceled?.Invoke(this, EventArgs.Empty);
                else
                    Failed?.Invoke(this, ex);
            }
            finally
            {
                File.Delete(zipPath);
            }
        }
    }
}
