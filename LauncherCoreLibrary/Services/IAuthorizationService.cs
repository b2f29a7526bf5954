using ApiSeldaBex.Entities.Responses;
using System;

namespace LauncherCoreLibrary.Services
{
    /// <summary>
    /// Signs the user in by phone and code; Completed carries the token.
    /// </summary>
    public interface IAuthorizationService
    {
        event EventHandler<string> Completed;
        bool IsBlocked { get; }
        void BeginAuthorize();
        void RaiseComplete();
        AuthResponse Login(string phone);
        AuthResponse RegisterDevice(string deviceId);
        AuthResponse ConfirmRegisterDevice(string code);
    }
}
