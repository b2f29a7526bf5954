namespace LauncherCoreLibrary.Entities
{
    /// <summary>
    /// The answer a game gets to its next ping, carrying a command for it.
    /// </summary>
    public class PongResponse
    {
        public string ServerCommand { get; set; }
    }
}
