/*
 * Keeps the launcher's coin balance on the local machine, stored encrypted under the "wallet" key
 * and bound to a device identifier. The constructor loads the saved value once, and each
 * ChangeBalance adds to the balance, writes it back and raises BalanceChanged. The stored record
 * is three fields joined by "|": balance, a random number and the device ID. A record written for
 * another device loads as zero. The Show methods only raise events and leave navigation to their
 * subscribers.
 */
using System;
using System.Linq;
using Serilog;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;
using WalletServices = LauncherCoreLibrary.Services.Wallet;

namespace SeldaBex.Modules.Wallet.Services
{
    public class LocalWalletService : IWalletService
    {
        private const string LOCALWALLET_ENCRYPTIONKEY = "<LOCAL_WALLET_ENCRYPTION_KEY>";

        private SecuredDecimal _balance;

        private readonly IEncriptionService _encriptionService;
        private readonly IDeviceInfoService _deviceInfoService;
        private readonly ISaverLoader _saverLoader;
        private readonly Random _rnd;

        public decimal Balance
        {
            get { return _balance.Value; }
        }

        /// <summary>
        /// The cast truncates toward zero, so a balance of 12.9 coins gives 12.
        /// </summary>
        public int BalanceShort => (int)_balance.Value;

        public decimal LowBalanceValue => 300;
        public event Action<decimal> BalanceChanged;
        public event Action<bool> CanTrustChanged;
        public event Action ShowRequested;
        public event Action ShowSessionsRequested;
        public event Action ShowDownloadsRequested;
        public event Action ShowSettingsRequested;
        public event Action ShowAboutRequested;
        public event Action ShowHelpRequested;

        public LocalWalletService(IEncriptionService encriptionService, IDeviceInfoService deviceInfoService,
            ISaverLoader saverLoader)
        {
            _encriptionService = encriptionService;
            _deviceInfoService = deviceInfoService;
            _saverLoader = saverLoader;
            _rnd = new Random();

            _balance = new SecuredDecimal();

            LoadBalance();

            BalanceChanged?.Invoke(Balance);
        }

        public void ChangeBalance(decimal amount)
        {
            // The amount is added as given, so a negative amount lowers the balance; the save
            // happens before listeners are told.
            _balance.Value += amount;
            SaveBalance();

            BalanceChanged?.Invoke(Balance);
        }

        public void ShowView()
        {
            ShowRequested?.Invoke();
        }

        public void ShowSessions()
        {
            Log.Information("LocalWalletService.ShowSessions() called. Raising ShowSessionsRequested.");
            ShowSessionsRequested?.Invoke();
        }

        public void ShowDownloads()
        {
            ShowDownloadsRequested?.Invoke();
        }

        public void ShowSettings()
        {
            ShowSettingsRequested?.Invoke();
        }

        public void ShowAbout()
        {
            ShowAboutRequested?.Invoke();
        }

        public void ShowHelp()
        {
            ShowHelpRequested?.Invoke();
        }

        private void LoadBalance()
        {
            var data = _saverLoader.GetKeyValue("wallet");

            // A missing or empty record starts the wallet at zero without writing anything back.
            if (String.IsNullOrEmpty(data))
            {
                _balance.Value = Decimal.Zero;
            }
            else
            {
                var parts = _encriptionService.Decrypt(data, LOCALWALLET_ENCRYPTIONKEY).Split("|");
                // Check device ID and migrate if needed
                var walletDeviceId = parts[2];
                var currentDeviceId = _deviceInfoService.GetDeviceUniqueIdentifier();
                // A record with a different device ID is accepted only if that ID matches the
                // older identifier, in which case it is re-saved under the current ID. Otherwise
                // the balance resets to zero, and the old record stays in storage until the next
                // save.
                if (walletDeviceId != currentDeviceId)
                {
                    // Try to migrate from old method
                    var oldId = _deviceInfoService.GetOldUniqueIdentifier();
                    if (walletDeviceId == oldId)
                    {
                        // Migrate wallet to new device ID
                        _balance.Value = Decimal.Parse(parts[0]);
                        SaveBalance();
                        Log.Information("Wallet balance migrated to new device ID.");
                    }
                    else
                    {
                        _balance.Value = Decimal.Zero;
                    }
                }
                else
                {
                    // parts[0] is the balance; the random middle field is never read on load.
                    _balance.Value = Decimal.Parse(parts[0]);
                }
                BalanceChanged?.Invoke(Balance);
            }
        }

        private void SaveBalance()
        {
            // Field order must match LoadBalance, with the balance first and the device ID third.
            // The random middle value makes each save's plaintext differ even when the balance
            // does not.
            var parts = new[]
            {
                _balance.Value.ToString(),
                _rnd.Next().ToString(),
                _deviceInfoService.GetDeviceUniqueIdentifier()
            };
            var data = String.Join("|", parts);

            var enstr = _encriptionService.Encrypt(data, LOCALWALLET_ENCRYPTIONKEY);
            _saverLoader.SetKeyValue("wallet", enstr);
        }
    }

    /// <summary>
    /// Holds the balance as text: the decimal followed by the _salt suffix, which begins with "_".
    /// Setting 150.5 stores "150.5" plus the suffix, and reading splits on "_" and parses the first
    /// piece back to 150.5.
    /// </summary>
    public class SecuredDecimal
    {
        public string _value = "0";
        public string _salt = "_12541425awf";

        public decimal Value
        {
            get
            {
                var s = _value.Split("_");
                return decimal.Parse(s.First());
            }

            set { _value = value.ToString() + _salt; }
        }
    }

}
