/*
 * Keeps the resolution, webcam and display index used to launch games in gamerun.json in the app
 * folder. The constructor loads the file into backing fields once, and every setter rewrites the
 * whole file straight away.
 */
using LauncherCoreLibrary;
using LauncherCoreLibrary.Services;
using Newtonsoft.Json;
using System.IO;

namespace SeldaBex.Modules.GameRunning.Models
{
    public class GameRunSettings : IGameRunSettings
    {
        /// <summary>
        /// Plain auto-properties, so deserializing into this type never runs the outer setters and
        /// their file writes.
        /// </summary>
        class GameRunSettingsFile : IGameRunSettings
        {
            public string Resolution { get; set; }
            public string Webcam { get; set; }
            public int Display { get; set; }
        }

        private const string GameRunSettingsFileName = @"gamerun.json";
        private readonly string filepath;
        private string _resolution;
        private string _webcam;
        private int _display;

        public string Resolution
        {
            get => _resolution;
            set
            {
                _resolution = value;
                SaveSettings();
            }
        }
        public string Webcam
        {
            get => _webcam;
            set
            {
                _webcam = value;
                SaveSettings();
            }
        }
        public int Display
        {
            get => _display;
            set
            {
                _display = value;
                SaveSettings();
            }
        }

        public GameRunSettings()
        {
            filepath = $@"{Helper.AppFolder}/{GameRunSettingsFileName}";
            LoadSettings();
        }

        void LoadSettings()
        {
            if (File.Exists(filepath))
            {
                var file = JsonConvert.DeserializeObject<GameRunSettingsFile>(File.ReadAllText(filepath));

                // A missing file, or JSON that yields null, leaves the defaults: null strings and
                // display 0.
                if (file == null)
                    return;

                _resolution = file.Resolution;
                _webcam = file.Webcam;
                _display = file.Display;
            }
        }

        void SaveSettings()
        {
            // Writes the public properties Resolution, Webcam and Display, which are the names the
            // file class reads back.
            File.WriteAllText(filepath, JsonConvert.SerializeObject(this));
        }
    }
}
