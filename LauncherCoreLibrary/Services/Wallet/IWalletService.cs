/*
 * Contract for a wallet. It holds a decimal balance, an int BalanceShort and a low-balance
 * threshold, and it raises BalanceChanged. It also has paired Show methods and events for the
 * wallet, sessions, downloads, settings, about and help views.
 */
using System;

namespace LauncherCoreLibrary.Services.Wallet
{
    public interface IWalletService
    {
        decimal Balance { get; }
        int BalanceShort { get; }
        decimal LowBalanceValue { get; }
        event Action<decimal> BalanceChanged;
        event Action ShowRequested;
        event Action ShowSessionsRequested;
        event Action ShowDownloadsRequested;
        event Action ShowSettingsRequested;
        event Action ShowAboutRequested;
        event Action ShowHelpRequested;

        void ChangeBalance(decimal amount);
        void ShowView();
        void ShowSessions();
        void ShowDownloads();
        void ShowSettings();
        void ShowAbout();
        void ShowHelp();
    }
}
