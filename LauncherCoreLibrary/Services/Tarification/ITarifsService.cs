/*
 * Returns a decimal tariff for a game identified by its unique name.
 */
namespace LauncherCoreLibrary.Services.Tarification
{
    public interface ITarifsService
    {
        decimal GetTariff(string gameUnicName);
    }
}
