using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.ViewModels;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using SeldaBex.Modules.DeviceValidation.Services;
using Serilog;

namespace SeldaBex.Modules.DeviceValidation.ViewModels;

/// <summary>
/// A view model that controls the device validation process.
/// This process validates the device and show the result to the user.
/// </summary>
public class ValidateDeviceViewModel : BindableBase, IProcessViewModel, INavigationAware
{
    private readonly DeviceValidationService _deviceValidationService;
    private readonly IAuthorizationService _authService;
    private readonly IDeviceInfoService _deviceInfoService;
    private DelegateCommand? _showRemoteSupportCommand;

    /// <summary>
    /// The command that shows remote support.
    /// </summary>
    public ICommand ShowRemoteSupportCommand => _showRemoteSupportCommand ?? (_showRemoteSupportCommand = new DelegateCommand(ShowRemoteSupport));

    /// <summary>
    /// Creates a view model with a specified device validation service.
    /// </summary>
    /// <param name="deviceValidationService">A device validation service.</param>
    public ValidateDeviceViewModel(DeviceValidationService deviceValidationService, IAuthorizationService authService, IDeviceInfoService deviceInfoService)
    {
        _deviceValidationService = deviceValidationService;
        _authService = authService;
        _deviceInfoService = deviceInfoService;
    }

    private string? _deviceInfo;

    /// <summary>
    /// The device information for display (ID, CPU, GPU, etc.).
    /// </summary>
    public string? DeviceInfo
    {
        get => _deviceInfo;
        // SetProperty notifies only when the text actually changes.
        set => SetProperty(ref _deviceInfo, value);
    }

    /// <summary>
    /// The field that indicates whether the process is in progress.
    /// This property does not control the progress of the process, but is used to queue them, i.e.,
    /// whether the current process is available for start or should wait for another process to finish first.
    /// </summary>
    public bool InProgress { get; set; }

    /// <summary>
    /// Whether the device is blocked (from auth service).
    /// </summary>
    public bool IsBlocked => _authService?.IsBlocked ?? false;

    /// <summary>
    /// An event that indicates that the process is completed.
    /// </summary>
    public event EventHandler<bool>? Completed;

    /// <summary>
    /// Runs the process.
    /// </summary>
    public void Run()
    {
        // A blocked device skips validation and never raises Completed; the view shows its
        // hardware details instead.
        if (IsBlocked)
        {
            InProgress = false;
            DeviceInfo = GetDeviceInfo();
            // IsBlocked is computed from the auth service with no setter, so bindings refresh only
            // through this explicit notification.
            RaisePropertyChanged(nameof(IsBlocked));
            return;
        }

        // Set first: a validation already done runs its continuation at once, and that clears it.
        InProgress = true;
        // The continuation runs on the default task scheduler, so Completed handlers may be called
        // off the UI thread.
        _deviceValidationService.Validate().ContinueWith(task => ShowResult(task.Result));
    }

    private string GetDeviceInfo()
    {
        return $"ID: {_deviceInfoService.GetDeviceUniqueIdentifier()}\n" +
               $"CPU: {_deviceInfoService.GetProcessorName()}\n" +
               $"GPU: {_deviceInfoService.GetGraphicDeviceName()}\n" +
               $"RAM: {_deviceInfoService.GetMemSize()}\n" +
               $"OS: {_deviceInfoService.GetOperSystem()}";
    }

    /// <summary>
    /// Shows the validation result.
    /// </summary>
    /// <param name="result">The value to indicate whether the device is valid.</param>
    private void ShowResult(bool result)
    {
        InProgress = false;
        Completed?.Invoke(this, result);
    }

    /// <summary>
    /// Runs the process when the user navigates to it.
    /// </summary>
    /// <param name="navigationContext">N/A.</param>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // IsNavigationTarget always returns true, so this instance is reused and every navigation
        // here starts a new validation.
        Run();
    }

    /// <inheritdoc/>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    /// <inheritdoc/>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Starts the RustDesk executable to provide remote support.
    /// </summary>
    private void ShowRemoteSupport()
    {
        try
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // The executable is looked up beside the application first, then in a SeldaBex
            // subfolder; the not-found error reports the subfolder path.
            var exePath = Path.Combine(baseDir, "rustdesk-1.4.6-x86_64.exe");
            
            // Fallback to the subfolder
            if (!File.Exists(exePath))
            {
                exePath = Path.Combine(baseDir, "SeldaBex", "rustdesk-1.4.6-x86_64.exe");
            }

            if (File.Exists(exePath))
            {
                var info = new FileInfo(exePath);
                // A zero-byte file exists but cannot run, so it is reported instead of started.
                if (info.Length == 0)
                {
                    Log.Error($"RustDesk at {exePath} is 0 bytes. Please replace it with a valid executable.");
                    return;
                }

                // Shell execution launches it as a separate process with its own folder as the
                // working directory.
                var startInfo = new ProcessStartInfo
                {
                    FileName = exePath,
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetDirectoryName(exePath)
                };
                Process.Start(startInfo);
            }
            else
            {
                Log.Error($"RustDesk not found at {exePath}");
            }
        }
        catch (Exception ex)
        {
            // Any failure to launch is only logged, so the command never throws into the UI.
            Log.Error(ex, "Error starting RustDesk");
        }
    }
}
