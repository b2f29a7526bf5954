namespace LauncherCoreLibrary.Services
{
    /// <summary>
    /// Describes this computer; the unique identifier tells devices apart.
    /// </summary>
    public interface IDeviceInfoService
    {
        string GetDeviceUniqueIdentifier();
        string GetOldUniqueIdentifier();
        string GetDeviceName();
        string GetProcessorName();
        string GetGraphicDeviceName();
        string GetMemSize();
        string GetOperSystem();
    }
}
