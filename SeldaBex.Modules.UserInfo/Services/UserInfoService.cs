/*
 * Holds the current user's info from the API service: it loads once at construction, reloads each
 * time the prepare service raises Completed, and then raises UserInfoLoaded with the new response
 * so subscribers can refresh. The properties read the cached response.
 */
namespace SeldaBex.Modules.UserInfo.Services;

using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.Responses;

using LauncherCoreLibrary;
using LauncherCoreLibrary.Services;

using System;

public class UserInfoService {

    public string Name => _user?.Name;
    /// <summary>
    /// Until a response is loaded, the discount falls back to 0 and the rating to 1.
    /// </summary>
    public double RegionDiscont => _user?.RegionDiscont ?? 0; 
    public double Rating => _user?.Rating ?? 1; 

    public event Action<UserInfoResponse> UserInfoLoaded;

    private readonly IPrepareService _prepareService;
    private readonly IApiService _apiService;

    private UserInfoResponse _user;

    public UserInfoService(IPrepareService prepareService, IApiService apiService) {
        _prepareService = prepareService;
        _apiService = apiService;
        _prepareService.Completed += _prepareService_Completed;

        _user = _apiService.GetUserInfo();        
    }

    private void _prepareService_Completed(object sender, EventArgs e) {

        _user = _apiService.GetUserInfo();

        UserInfoLoaded?.Invoke(_user);
    }
}
