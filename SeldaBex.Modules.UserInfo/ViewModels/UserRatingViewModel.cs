/*
 * Backs a user rating panel. It copies the name and rating from the shared UserInfoService into
 * bindable properties. It re-reads them, together with the device name and short balance, whenever
 * user info reloads or the wallet balance changes. A command opens a help page through the shell.
 */
namespace SeldaBex.Modules.UserInfo.ViewModels;

using SeldaBex.Modules.UserInfo.Services;

using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;

using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;

using System.Windows.Input;

public class UserRatingViewModel : BindableBase {

    public string UserName { get => _userName; set => SetProperty(ref _userName, value); }
    public double Rating { get => _rating; set => SetProperty(ref _rating, value); }

    public ICommand OpenHelpUrlCommand => _openHelpUrlCommand ??= new DelegateCommand(OpenHelpUrl);

    /// <summary>
    /// These two properties are recomputed on every read rather than stored, so UpdateView raises
    /// their change notifications by name to make bindings fetch fresh values.
    /// </summary>
    public string DeviceId => _deviceInfoService.GetDeviceName();
    public string Balance => _walletService.BalanceShort.ToString();

    private string _userName;
    private double _rating;
    private DelegateCommand _openHelpUrlCommand;
    private string _deviceId;
    private readonly UserInfoService _userInfoService;
    private string _balance;
    private readonly IDeviceInfoService _deviceInfoService;
    private readonly IWalletService _walletService;

    public UserRatingViewModel(UserInfoService userInfoService, IDeviceInfoService deviceInfoService, IWalletService walletService) {
        _userInfoService = userInfoService;
        _deviceInfoService = deviceInfoService;
        _walletService = walletService;

        _userInfoService.UserInfoLoaded += _userInfoService_UserInfoLoaded;
        // The lambda ignores the event argument and refreshes every displayed value.
        _walletService.BalanceChanged += (e) => { UpdateView(); };
        // Initial fill, because the service has already fetched user info in its constructor
        // before this subscription existed.
        UpdateView();
    }

    private void _userInfoService_UserInfoLoaded(ApiSeldaBex.Entities.Responses.UserInfoResponse userInfo) { UpdateView(); }

    private void UpdateView() {
        UserName = _userInfoService.Name;
        Rating = _userInfoService.Rating;

        RaisePropertyChanged("DeviceId");
        RaisePropertyChanged("Balance");
    }

    private void OpenHelpUrl() {
        // UseShellExecute set to true lets the operating system open the URL with its default
        // handler, since a URL is not an executable file.
        System.Diagnostics.Process.Start(
            new System.Diagnostics.ProcessStartInfo {
                FileName = "https://help.example/rating",
                UseShellExecute = true
            });
    }
}
