/*
 * Contract for a menu service with a single operation that shows its content.
 */
namespace LauncherCoreLibrary.Services
{
    public interface IMenuService
    {
        void ShowContent();
    }
}
