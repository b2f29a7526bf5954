namespace LauncherCoreLibrary.Services
{
    /// <summary>
    /// How games are started: resolution, web camera and zero-based display number.
    /// </summary>
    public interface IGameRunSettings
    {
        string Resolution { get; set; }
        string Webcam { get; set; }
        int Display { get; set; }
    }
}
