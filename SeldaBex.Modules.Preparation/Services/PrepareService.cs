using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using Prism.Regions;
using Serilog;

namespace SeldaBex.Modules.Preparation.Services
{
    /// <summary>
    /// Gets the launcher ready after sign-in: shows the preparation screen, updates the store, then
    /// downloads the posters and images not cached yet, reporting progress, and raises Completed.
    /// The work runs off the caller's thread.
    /// </summary>
    public class PrepareService : IPrepareService
    {
        private readonly IRegionManager _regionManager;
        private readonly IStoreService _storeService;
        private readonly IRemoteContentService _contentService;

        public UpdateProgressEventArs Progress { get; private set; } = new UpdateProgressEventArs(0, 0);

        public event EventHandler Completed;
        public event EventHandler<UpdateProgressEventArs> ProgressChanged;

        public PrepareService(IRegionManager regionManager, IStoreService storeService, IRemoteContentService contentService)
        {
            _regionManager = regionManager;
            _storeService = storeService;
            _contentService = contentService;
        }

        public void BeginPrepare()
        {
            _regionManager.RequestNavigate("Main", "PrepareView");
            Task.Run(() =>
            {
                Report(0, 1, "Updating the games catalogue");
                try
                {
                    _storeService.Update();
                }
                catch (Exception ex)
                {
                    // The launcher goes on with the games it has rather than stay on this screen.
                    Log.Error(ex, "Prepare: the store update failed.");
                }
                UpdateStoreFiles();
            });
        }

        public void BeginUpdateStoreFiles() => Task.Run(UpdateStoreFiles);

        private void UpdateStoreFiles()
        {
            var missing = _storeService.Games
                .SelectMany(g => (g.Images ?? Enumerable.Empty<Image>()).Prepend(g.Poster))
                .Where(i => !string.IsNullOrEmpty(i?.Link) && !File.Exists(Helper.GetImageFile(i)))
                .ToList();

            Report(0, missing.Count, "Downloading images");
            for (int i = 0; i < missing.Count; i++)
            {
                // A file that fails to come is missing at the next start too, so it is tried again.
                if (!_contentService.TryDownloadFile(missing[i].Link, Helper.GetImageFile(missing[i])))
                    Log.Warning("Prepare: cannot download {Link}.", missing[i].Link);
                Report(i + 1, missing.Count, "Downloading images");
            }
            Completed?.Invoke(this, EventArgs.Empty);
        }

        private void Report(int current, int total, string text)
        {
            Progress = new UpdateProgressEventArs(current, total, text);
            ProgressChanged?.Invoke(this, Progress);
        }
    }
}
