/*
 * Two game description records: Game and GameOld declare the same members with the same types, and
 * LauncherConfig holds its game list as GameOld. Most values, including dates, sizes, counts and
 * the time of the last update, are plain strings. Scenario and Purchase are System.Uri and
 * BuildSize is a long. The structured parts are nested Description, Poster, PageContent and
 * RequiredLink objects.
 */
using System;

namespace ApiSeldaBex.Entities.Configs
{
    public class Game
    {
        public long Id { get; set; }
        public string UnicName { get; set; }
        public string Title { get; set; }
        public string Genre { get; set; }
        /// <summary>
        /// Kept as a string, so no date format is checked here; GameV2 uses DateTime for the same
        /// value.
        /// </summary>
        public string ReleaseDate { get; set; }
        public string Futures { get; set; }
        public string Platform { get; set; }
        public string GameTime { get; set; }
        public string TargetAge { get; set; }
        public Uri Scenario { get; set; }
        public Uri Purchase { get; set; }
        public string SubGames { get; set; }
        public string Requisite { get; set; }
        public string PlayersCount { get; set; }
        /// <summary>
        /// Stored apart from Requisite, and nothing here keeps the flag and the string in step.
        /// </summary>
        public bool HasRequisite { get; set; }
        public string RequisiteFolder { get; set; }
        /// <summary>
        /// Like HasRequisite, this flag does not depend on whether Scenario is null.
        /// </summary>
        public bool HasScenario { get; set; }
        public Description Description { get; set; }
        public string[] SystemRequirements { get; set; }
        public Poster Poster { get; set; }
        public string Version { get; set; }
        public string HashFileUri { get; set; }
        public string BuildPath { get; set; }
        public string Executable { get; set; }
        public PageContent[] PageContents { get; set; }
        /// <summary>
        /// Numeric size, while GameSize below is a free-form string; no code here ties the two
        /// together.
        /// </summary>
        public long BuildSize { get; set; }
        public RequiredLink[] RequiredLinks { get; set; }
        public string GameSize { get; set; }
        public string LicenceType { get; set; }
        public string LastUpdate { get; set; }
        public int CoinsPerHour { get; set; }
    }

    /// <summary>
    /// Same members as Game, one for one, and the type LauncherConfig uses for its Games list. A
    /// change to either class is not carried over to the other, so edits must be made in both to
    /// keep them matching.
    /// </summary>
    public class GameOld
    {
        public long Id { get; set; }
        public string UnicName { get; set; }
        public string Title { get; set; }
        public string Genre { get; set; }
        public string ReleaseDate { get; set; }
        public string Futures { get; set; }
        public string Platform { get; set; }
        public string GameTime { get; set; }
        public string TargetAge { get; set; }
        public Uri Scenario { get; set; }
        public Uri Purchase { get; set; }
        public string SubGames { get; set; }
        public string Requisite { get; set; }
        public string PlayersCount { get; set; }
        public bool HasRequisite { get; set; }
        public string RequisiteFolder { get; set; }
        public bool HasScenario { get; set; }
        public Description Description { get; set; }
        public string[] SystemRequirements { get; set; }
        public Poster Poster { get; set; }
        public string Version { get; set; }
        public string HashFileUri { get; set; }
        public string BuildPath { get; set; }
        public string Executable { get; set; }
        public PageContent[] PageContents { get; set; }
        public long BuildSize { get; set; }
        public RequiredLink[] RequiredLinks { get; set; }
        public string GameSize { get; set; }
        public string LicenceType { get; set; }
        public string LastUpdate { get; set; }
        public int CoinsPerHour { get; set; }
    }
}
