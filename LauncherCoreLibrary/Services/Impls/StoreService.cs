/*
 * Update asks the API for the catalogue and saves a non-null answer as games.json in the app
 * folder. When the answer is null it reads that file instead, then replaces Games and raises
 * Updated. A game's installed version lives in version.txt in its content folder: SetVersion
 * writes it and GetVersion reads it. Remove deletes the whole folder, after which GetVersion
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Entities;
using Newtonsoft.Json;
using Serilog;

namespace LauncherCoreLibrary.Services.Impls
{
    /// <summary>
    /// The games catalogue, cached in the app folder for offline starts, and the versions of the
    /// installed games, kept beside their files.
    /// </summary>
    public class StoreService : IStoreService
    {
        private const string CacheFileName = "games.json";
        private const string VersionFileName = "version.txt";

        private readonly IApiService _apiService;
        /// <summary>
        /// Starts as an empty list so Games is not null before the first Update.
        /// </summary>
        private IReadOnlyList<GameV2> _games = new List<GameV2>();

        public IReadOnlyList<GameV2> Games => _games;

        public event EventHandler Updated;
        public event EventHandler<UpdateProgressEventArs> UpdateBegun;

        private static string CachePath => Path.Combine(Helper.AppFolder, CacheFileName);

        public StoreService(IApiService apiService)
        {
            _apiService = apiService;
        }

        public void Update()
        {
            // Reported as a single step, 0 of 1.
            UpdateBegun?.Invoke(this, new UpdateProgressEventArs(0, 1, "Updating the games catalogue"));

            var games = _apiService.GetGames()?.ToList();
            if (games != null)
                File.WriteAllText(CachePath, JsonConvert.SerializeObject(games));
            else if (File.Exists(CachePath))
            {
                Log.Information("Store: the server gave no games, reading the cached catalogue.");
                games = JsonConvert.DeserializeObject<List<GameV2>>(File.ReadAllText(CachePath));
            }

            // With no answer and no cache, or a cache whose JSON is null, the catalogue becomes
            // empty.
            _games = games ?? new List<GameV2>();
            Updated?.Invoke(this, EventArgs.Empty);
        }

        public Version GetVersion(GameV2 game)
        {
            var file = Path.Combine(Helper.GetGameContentFolder(game.UnicName), VersionFileName);
            // A missing or unparsable file gives null, which IsInstalled treats as not installed.
            return File.Exists(file) && Version.TryParse(File.ReadAllText(file), out var version) ? version : null;
        }

        public void SetVersion(string unicName, Version version)
        {
            var folder = Helper.GetGameContentFolder(unicName);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, VersionFileName), version.ToString());
        }

        public void Remove(GameV2 game)
        {
            var folder = Helper.GetGameContentFolder(game.UnicName);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Updated?.Invoke(this, EventArgs.Empty);
        }
    }
}
