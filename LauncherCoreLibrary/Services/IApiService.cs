/*
 * Contract for the launcher's backend client: catalogue, tariffs, user info, session upload and
 * key activation, plus raw authorized GET and POST calls and cookie reading used during sign-in.
 */
using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.Configs;
using ApiSeldaBex.Entities.KeyActivationResults.Abstractions;
using ApiSeldaBex.Entities.Responses;
using RestSharp;
using System.Collections.Generic;

namespace LauncherCoreLibrary.Services
{
    /// <summary>
    /// The backend client; each call gives its offline answer when the server cannot be reached.
    /// </summary>
    public interface IApiService
    {
        bool IsInternetAvailable { get; }
        /// <summary>
        /// May return null; StoreService then falls back to its cached catalogue.
        /// </summary>
        IEnumerable<GameV2> GetGames();
        List<TarifInfo> GetTarifs();
        UserInfoResponse GetUserInfo();
        bool UploadSessions(List<SessionData> closedAndNotUploadedSessions, int localBalance);
        KeyActivationBase ActivateKey(string key, int localBalance);
        KeyActivationBase ActivateWelcomeKey();
        ActivateGameResponse ActivateGameKey(string key);
        void SetAuthToken(string token);
        AuthResponse SendAuthGet(string resource, params QueryParameter[] queryParams);
        AuthResponse SendAuthPost<T>(string resource, T body, params QueryParameter[] queryParams) where T : class;
        /// <summary>
        /// Reads a cookie set by an earlier response; sign-in takes its token from one.
        /// </summary>
        string GetCookie(string name);
    }
}
