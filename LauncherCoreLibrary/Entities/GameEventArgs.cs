/*
 * Three immutable event payloads: a game's ping, a request that was rejected, and a change in a
 * game's play time. Only the ping's IsForbidden can be written, so subscribers answer through the
 * same object they receive.
 */
using ApiSeldaBex.Entities.Configs;

namespace LauncherCoreLibrary.Entities
{
    /// <summary>
    /// A running game's ping; a subscriber sets IsForbidden to refuse the game.
    /// </summary>
    public class GamePingEventArgs
    {
        public string UnicName { get; }
        public bool HasActive { get; }
        /// <summary>
        /// Unlike the other members, this can be set after construction, and it stays false unless
        /// a handler changes it.
        /// </summary>
        public bool IsForbidden { get; set; }

        public GamePingEventArgs(string unicName, bool hasActive)
        {
            UnicName = unicName;
            HasActive = hasActive;
        }
    }

    public class GameInvalideRequestEventArgs
    {
        public string Text { get; }

        public GameInvalideRequestEventArgs(string text)
        {
            Text = text;
        }
    }

    public class GameRunTimeChangedEventArgs
    {
        public GameV2 Game { get; }
        /// <summary>
        /// Total minutes played.
        /// </summary>
        public double Runtime { get; }

        public GameRunTimeChangedEventArgs(GameV2 game, double runtime)
        {
            Game = game;
            Runtime = runtime;
        }
    }
}
