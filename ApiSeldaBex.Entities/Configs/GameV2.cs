/*
 * A newer game record, GameV2, with int ids, typed dates and links as strings, plus the Image type
 * used for its poster and its gallery. Compared with Game, Description is a plain string and Image
 * objects replace Poster and PageContent. RequiredLinks is a List rather than an array.
 */
using System;
using System.Collections.Generic;

namespace ApiSeldaBex.Entities.Configs
{
    public class GameV2
    {
        public int Id { get; set; }
        public string UnicName { get; set; }
        public string Title { get; set; }
        public int CostPerHour { get; set; }
        public string Genre { get; set; }
        /// <summary>
        /// DateTime here, where Game keeps ReleaseDate as a string.
        /// </summary>
        public DateTime ReleaseDate { get; set; }
        public string GameTime { get; set; }
        public string TargetAge { get; set; }
        public string ScenarioLink { get; set; }
        public string PurchaseLink { get; set; }
        public string SubGames { get; set; }
        public string RequisiteLink { get; set; }
        public string PlayersCount { get; set; }
        public bool HasRequisite { get; set; }
        public string RequisiteFolder { get; set; }
        public bool HasScenario { get; set; }
        public string Description { get; set; }
        public Image Poster { get; set; }
        public string Version { get; set; }

        public string GameFolderName { get; set; }
        public string Executable { get; set; }

        public List<Image> Images { get; set; }

        public List<RequiredLink> RequiredLinks { get; set; }
        public DateTime LastUpdate { get; set; }
    }

    public class Image
    {
        public int Id { get; set; }
        public string Hash { get; set; }
        public string Link { get; set; }

        /// <summary>
        /// Returns a field-by-field copy. Id is a value type and the two strings are immutable, so
        /// the copy shares nothing mutable with the original.
        /// </summary>
        public Image Clone()
        {
            return new Image
            {
                Id = Id,
                Link = Link,
                Hash = Hash
            };
        }
    }
}
