/*
 * Downloads remote content in two ways: small files go through a RestSharp client with retrying
 * saved requests and are written to disk whole, while game packages go through the Downloader
 * library's chunked, parallel transfer with progress reporting and token cancellation. The
 * constructor builds the REST client and one shared download configuration from the content base
 * URI, and every method relies on both. TryDownloadFile wraps DownloadFile and turns any exception
 * into false. DownloadGame logs each failure and rethrows it.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ApiSeldaBex.Entities.Configs;
using Downloader;
using LauncherCoreLibrary.Services;
using RestSharp;
using Serilog;
using Unity;
using Method = RestSharp.Method;

namespace SeldaBex.Modules.Api.Services
{
    public class RemoteContentService : NetworkService, IRemoteContentService
    {
        /// <summary>
        /// Shared retry limit, passed as the attempt count to SavedHttpRequest and as the
        /// Downloader failover retry count.
        /// </summary>
        private const int MaxAttemptsCount = 10;
        /// <summary>
        /// Milliseconds (20 s), used as the request timeout, the client's MaxTimeout and the
        /// Downloader timeout.
        /// </summary>
        private const int DownloadTimeout = 20000;
        private const int DownloadFileParallelThreadsCount = 5;

        private readonly string _contentBaseUri;
        private readonly RestClient _contentRest;
        private readonly DownloadConfiguration _downloadConfiguration;
        private readonly object _locker = new();

        public RemoteContentService([Dependency("ContentBaseUri")] string contentBaseUri)
            : base()
        {
            _contentBaseUri = contentBaseUri;
            _contentRest = BuildContentRestClient(contentBaseUri);
            // Built once and reused by every DownloadGame call. Files below 5242880 bytes (5 MiB)
            // are not chunked; larger ones are split into up to 100 chunks fetched 5 at a time. A
            // package that fails is kept rather than cleared.
            _downloadConfiguration = new DownloadConfiguration
            {
                ParallelDownload = true,
                ChunkCount = 100,
                ParallelCount = DownloadFileParallelThreadsCount,
                MaxTryAgainOnFailover = MaxAttemptsCount,
                ClearPackageOnCompletionWithFailure = false,
                Timeout = DownloadTimeout,
                MinimumSizeOfChunking = 5242880
            };
        }

        /// <summary>
        /// Any exception from the request or the disk write becomes false. A null response returns
        /// normally, so true can also mean nothing was written.
        /// </summary>
        public bool TryDownloadFile(string uri, string filePath)
        {
            try
            {
                DownloadFile(uri, filePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void DownloadFile(string uri, string filePath)
        {
            var request = new RestRequest(uri, Method.Get)
            {
                RequestFormat = DataFormat.Binary,
                Timeout = TimeSpan.FromMilliseconds(DownloadTimeout)
            };

            // SavedHttpRequest comes from NetworkService and is handed the description text and
            // the limit of 10 attempts.
            var response = SavedHttpRequest(_contentRest, Method.Get, request,
                $"Downloading file from {uri} to {filePath}", MaxAttemptsCount);

            // A null response leaves the destination file untouched.
            if (response == null)
                return;

            WriteToFile(filePath, response.RawBytes);
        }

        public void DownloadGame(GameV2 game, string filePath, Action<DownloadProgressChangedEventArgs> progressChangedCallback,
            CancellationToken token, int attempts = 0)
        {
            // The game is fetched from a fixed layout under the content base URI; filePath is the
            // local destination.
            var packageUri =
                $"{_contentBaseUri}/Launcher/Games/{game.GameFolderName}/Builds/{game.Version}/Game.zip";

            try
            {
                using (var downloadService = new DownloadService(_downloadConfiguration))
                {
                    // Cancelling the token stops the transfer started below; the registration ends
                    // with this download, so a long-lived token does not gather them.
                    using var cancelRegistration = token.Register(() => downloadService.CancelAsync());

                    downloadService.DownloadProgressChanged += (s, e) =>
                    {
                        progressChangedCallback(e);
                    };

                    downloadService.DownloadFileCompleted += (s, e) =>
                    {
                        if (e.Error != null)
                        {
                            throw e.Error;
                        }

                        // A package that ends without an error but not in Completed status is also
                        // treated as a failure.
                        if (e.UserState is DownloadPackage package && package.Status != DownloadStatus.Completed)
                        {
                            throw new Exception("Cannot load GameV2 zip package. DownloadStatus not success.");
                        }
                    };

                    // Blocks the calling thread until the transfer ends.
                    downloadService.DownloadFileTaskAsync(packageUri, filePath).Wait();
                }
            }
            catch (TaskCanceledException ex)
            {
                Log.Error(ex, $"Downloading file canceled ({packageUri}).");
                throw ex;
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Downloading file failed ({packageUri}). Attempts: {attempts}. Break Downloading.");
                // The attempts value is only reported in the log; this method does not retry.
                throw new Exception($"File downloading attempts over. File: {packageUri}. Ex: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Default headers go on every request. ThrowOnAnyError makes failed responses raise
        /// exceptions instead of returning error responses.
        /// </summary>
        private RestClient BuildContentRestClient(string baseUrl)
        {
            var client = new RestClient(new RestClientOptions(baseUrl)
            {
                ThrowOnAnyError = true,
                MaxTimeout = DownloadTimeout
            });

            client.AddDefaultHeader("User-Agent", "Aldezo Launcher");
            client.AddDefaultHeader("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,image/avif,image/webp,image/apng,*/*;q=0.8,application/signed-exchange;v=b3;q=0.7");

            return client;
        }

        private static void WriteToFile(string filePath, byte[] content)
        {
            var directory = Path.GetDirectoryName(filePath);
            // Creates missing parent folders so the write cannot fail on an absent path; a bare file
            // name goes to the current folder.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllBytes(filePath, content);
        }
    }
}
