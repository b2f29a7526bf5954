/*
 * Mutable window width, height and full-screen flag, shared via singleton registration.
 */
namespace SeldaBex.Modules.AppSettings
{
    public class AppSettingsService
    {
        public double WinWidth { get; set; }

        public double WinHeight { get; set; }

        public bool WinFullScreen { get; set; }
    }
}
