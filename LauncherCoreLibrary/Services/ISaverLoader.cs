/*
 * Contract for reading and writing string values stored under string keys.
 */
namespace LauncherCoreLibrary.Services
{
    public interface ISaverLoader
    {
        string GetKeyValue(string propertyKey);
        void SetKeyValue(string propertyKey, string value);
    }

}
