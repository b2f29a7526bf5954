namespace LauncherCoreLibrary.Entities
{
    /// <summary>
    /// What a game in the list is doing now.
    /// </summary>
    public enum GameState
    {
        None,
        Updating,
        StartBegin,
        StartProgress
    }
}
