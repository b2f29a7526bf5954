/*
 * Sends closed, unsent sessions to the API together with the wallet's short balance, from a loop
 * the constructor starts. The event starts signaled, so the first pass runs at once. After each
 * pass the loop sleeps until RequestUpload is called or five minutes pass. Sessions are marked
 * sent and saved only after the API reports success, so a failed upload resends the same rows on
 * the next pass.
 */
using LauncherCoreLibrary.Attributes;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SeldaBex.Modules.GameTariffication.Services
{
    public class UploadSessionsService
    {
        private readonly SessionsDatabase _sessionsDatabase;
        private readonly IApiService _apiService;
        private readonly IWalletService _walletService;

        private bool _isDisposed = false;
        /// <summary>
        /// The event resets itself: several RequestUpload calls during one pass wake the loop only
        /// once, and the wait clears the signal.
        /// </summary>
        private readonly AutoResetEvent _uploadRequested = new AutoResetEvent(true);

        [InjectionConstructor]
        public UploadSessionsService(SessionsDatabase sessionsDatabase, IApiService apiService, IWalletService walletService)
        {
            _sessionsDatabase = sessionsDatabase;
            _apiService = apiService;
            _walletService = walletService;

            Serilog.Log.Information("UploadSessionsService initialized. Requesting initial upload.");
            Task.Run(Uploading);
        }

        public void RequestUpload()
        {
            _uploadRequested.Set();
        }

        private void Uploading()
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "Worker(Sessions uploader)";

            while (!_isDisposed)
            {
                try
                {
                    UploadInternal();
                }
                catch (Exception ex)
                {
                    // Any failure is logged and the loop keeps running, leaving the rows unsent.
                    Serilog.Log.Information("Failed send stored sessions to server. {ex}", ex);
                }
                
                // Returns at the first signal or after five minutes, whichever comes first.
                _uploadRequested.WaitOne(TimeSpan.FromMinutes(5));
            }
        }

        private void UploadInternal()
        {
            // Open sessions are left out and are uploaded only after SessionsManager closes them.
            List<ApiSeldaBex.Entities.SessionData> sessionsToUpload = _sessionsDatabase.Sessions.Where(x => x.IsClosed).Where(x => !x.IsSended).ToList();
            if (sessionsToUpload.Count > 0)
            {
                Serilog.Log.Information("Found {Count} sessions to upload.", sessionsToUpload.Count);
                if (_apiService.UploadSessions(sessionsToUpload, _walletService.BalanceShort))
                {
                    Serilog.Log.Information("Successfully uploaded {Count} sessions.", sessionsToUpload.Count);
                    foreach (var session in sessionsToUpload)
                    {
                        session.IsSended = true;
                    }
                    _sessionsDatabase.SaveChanges();
                }
                else
                {
                    Serilog.Log.Information("Failed to upload sessions. ApiService returned false.");
                }
            }
            else
            {
                Serilog.Log.Debug("No sessions to upload.");
            }
        }
    }
}
