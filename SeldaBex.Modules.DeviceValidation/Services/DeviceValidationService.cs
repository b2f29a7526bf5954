using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using LauncherCoreLibrary.Services;
using Newtonsoft.Json;
using Serilog;
using Unity;

namespace SeldaBex.Modules.DeviceValidation.Services;

/// <summary>
/// Implements a service that validates the device.
/// </summary>
public class DeviceValidationService
{
    /// <summary>
    /// A name of the POST request handler to check the device validation. 
    /// </summary>
    public string DeviceExistsFilename { get; } = "/device_exists.php";

    /// <summary>
    /// A host URL for all the requests.
    /// </summary>
    private string _hostUrl;

    /// <summary>
    /// A service that provides hardware information about this device.
    /// </summary>
    private readonly IDeviceInfoService _deviceInfoService;

    /// <summary>
    /// The API service that reports whether the internet is available.
    /// </summary>
    private readonly IApiService _apiService;

    /// <summary>
    /// Creates an instance of the device validation service with a specified host URL.
    /// </summary>
    /// <param name="host">A host URL to use in the service.</param>
    /// <param name="deviceInfoService">A current hardware information about this device.</param>
    /// <param name="apiService">An API service that reports whether the internet is available.</param>
    public DeviceValidationService([Dependency("ApiBaseUri")] string host, IDeviceInfoService deviceInfoService, IApiService apiService)
    {
        _hostUrl = host;
        _deviceInfoService = deviceInfoService;
        _apiService = apiService;
    }

    /// <summary>
    /// Performs the device validation.
    /// </summary>
    /// <returns>The validation result.</returns>
    public async Task<bool> Validate()
    {
        // Without internet the check is skipped and the device counts as valid, so offline use
        // never blocks.
        if (!_apiService.IsInternetAvailable)
        {
            Log.Information("Internet is not available. Skipping DeviceValidationService.Validate (offline mode).");
            return true;
        }

        return await DeviceExists();
    }

    /// <summary>
    /// Returns the validation result.
    /// </summary>
    /// <returns>True if valid, otherwise false.</returns>
    private async Task<bool> DeviceExists()
    {
        // The handler path starts with a slash and is appended as is, so the host should carry no
        // trailing slash.
        var thisHost = new Uri(_hostUrl + DeviceExistsFilename);

        using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
        {
            var values = new Dictionary<string, string>
            {
                { "hardwareId", _deviceInfoService.GetDeviceUniqueIdentifier() }
            };
            var content = new FormUrlEncodedContent(values);

            try
            {
                var response = await client.PostAsync(thisHost, content);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    // The body must be a JSON object of booleans only, e.g. {"exists": false}; any
                    // other value type fails to parse.
                    dynamic contentDict = JsonConvert.DeserializeObject<Dictionary<string, bool>>(responseContent);
                    return contentDict["exists"];
                }

                // This throw lands in the catch below, so a non-success status also yields true.
                throw new InvalidOperationException($"Cannot locate the host: {thisHost}");
            }
            catch (Exception ex)
            {
                // Timeouts after 5 seconds, network errors, bad JSON and a missing "exists" key
                // all end here and pass the device.
                Log.Warning(ex, "Offline mode detected during legacy DeviceExists check. Bypassing.");
                return true;
            }
        }
    }
}
