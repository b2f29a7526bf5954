// A small stand-in for the Downloader package (not served by any registry here), written from the project's callers.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Downloader
{
    /// <summary>
    /// Downloads one file through HttpClient. Both events are raised on the downloading task itself, so
    /// an exception thrown by a handler faults the task returned by DownloadFileTaskAsync.
    /// DownloadFileCompleted is always raised at the end (UserState is the DownloadPackage).
    /// </summary>
    public class DownloadService : IDisposable
    {
        private const int BufferSize = 81920;
        private static readonly TimeSpan ProgressInterval = TimeSpan.FromMilliseconds(100);

        private readonly DownloadConfiguration _configuration;
        private readonly HttpClient _client;
        private readonly object _lock = new object();
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private bool _disposed;
        private long _written;

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;

        public DownloadService() : this(new DownloadConfiguration()) { }

        public DownloadService(DownloadConfiguration configuration)
        {
            _configuration = configuration ?? new DownloadConfiguration();
            // Timeouts are applied per operation below, not to the whole transfer.
            _client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }

        /// <summary>Stops a running download (it ends as Stopped); safe to call at any time, even after Dispose.
        /// Called before a download starts, that download is stopped at once.</summary>
        public void CancelAsync()
        {
            lock (_lock)
            {
                if (!_disposed)
                    _cts.Cancel();
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                if (_disposed) return;
                _disposed = true;
                _cts.Dispose();
            }
            _client.Dispose();
        }

        public async Task DownloadFileTaskAsync(string url, string fileName)
        {
            CancellationToken token;
            lock (_lock)
            {
                if (_disposed) throw new ObjectDisposedException(nameof(DownloadService));
                token = _cts.Token;
            }

            var package = new DownloadPackage { FileName = fileName, Status = DownloadStatus.Created };
            Exception error = null;
            Exception handlerError = null;
            var cancelled = false;
            package.Status = DownloadStatus.Running;
            try
            {
                await DownloadWithRetries(url, fileName, package, token).ConfigureAwait(false);
                package.Status = DownloadStatus.Completed;
            }
            catch (HandlerException ex)
            {
                handlerError = ex.InnerException;
                error = handlerError;
                package.Status = DownloadStatus.Failed;
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                cancelled = true;
                package.Status = DownloadStatus.Stopped;
            }
            catch (Exception ex)
            {
                error = ex;
                package.Status = DownloadStatus.Failed;
            }

            if (package.Status != DownloadStatus.Completed && _configuration.ClearPackageOnCompletionWithFailure)
            {
                try { if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName)) File.Delete(fileName); }
                catch (Exception) { }
            }

            if (cancelled)
            {
                // A later download on this service starts with a fresh token.
                lock (_lock)
                {
                    if (!_disposed)
                    {
                        _cts.Dispose();
                        _cts = new CancellationTokenSource();
                    }
                }
            }

            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, cancelled, package));

            if (handlerError != null)
                ExceptionDispatchInfo.Capture(handlerError).Throw();
        }

        private async Task DownloadWithRetries(string url, string fileName, DownloadPackage package, CancellationToken token)
        {
            var attempt = 0;
            while (true)
            {
                _written = 0;
                try
                {
                    await DownloadOnce(url, fileName, package, token).ConfigureAwait(false);
                    return;
                }
                catch (Exception ex) when (_written == 0 && attempt < _configuration.MaxTryAgainOnFailover
                                           && !token.IsCancellationRequested && IsNetworkError(ex))
                {
                    attempt++;
                    await Task.Delay(Math.Min(200 * attempt, 2000), token).ConfigureAwait(false);
                }
            }
        }

        private static bool IsNetworkError(Exception ex) =>
            (ex is HttpRequestException hre && hre.StatusCode == null) || ex is IOException || ex is TimeoutException;

        /// <summary>
        /// Always a single GET, read over one stream into one file; the real Downloader package
        /// splits a file into ChunkCount parts and, with ParallelDownload set, fetches them at
        /// once, which nothing here does.
        /// </summary>
        private async Task DownloadOnce(string url, string fileName, DownloadPackage package, CancellationToken token)
        {
            var timeout = _configuration.Timeout;
            using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(token);
            if (timeout > 0) timeoutCts.CancelAfter(timeout);

            HttpResponseMessage response;
            try
            {
                response = await _client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, timeoutCts.Token)
                    .ConfigureAwait(false);
            }
            catch (Exception) when (timeoutCts.IsCancellationRequested && !token.IsCancellationRequested)
            {
                throw new TimeoutException($"No response from {url} within {timeout} ms.");
            }

            using (response)
            {
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException(
                        $"Response status code does not indicate success: {(int)response.StatusCode} ({response.ReasonPhrase}).",
                        null, response.StatusCode);

                var total = response.Content.Headers.ContentLength ?? 0;
                package.TotalFileSize = total;

                var directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
                if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);

                var watch = Stopwatch.StartNew();
                var lastReport = TimeSpan.Zero;
                // Each try opens the file with FileMode.Create and writes it from its first byte;
                // the real package can resume an interrupted download from a saved
                // DownloadPackage, which this stub cannot.
                using (var source = await response.Content.ReadAsStreamAsync(timeoutCts.Token).ConfigureAwait(false))
                using (var target = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read, BufferSize, true))
                {
                    var buffer = new byte[BufferSize];
                    while (true)
                    {
                        if (timeout > 0) timeoutCts.CancelAfter(timeout);
                        int read;
                        try
                        {
                            read = await source.ReadAsync(buffer, 0, buffer.Length, timeoutCts.Token).ConfigureAwait(false);
                        }
                        catch (Exception) when (timeoutCts.IsCancellationRequested && !token.IsCancellationRequested)
                        {
                            throw new TimeoutException($"No data from {url} within {timeout} ms.");
                        }
                        if (read == 0) break;

                        await target.WriteAsync(buffer, 0, read, token).ConfigureAwait(false);
                        _written += read;

                        if (watch.Elapsed - lastReport >= ProgressInterval)
                        {
                            lastReport = watch.Elapsed;
                            RaiseProgress(_written, total, watch.Elapsed);
                        }
                    }
                    await target.FlushAsync(token).ConfigureAwait(false);
                }

                token.ThrowIfCancellationRequested();
                if (total > 0 && _written < total)
                    throw new IOException($"Connection closed after {_written} of {total} bytes.");

                package.TotalFileSize = Math.Max(total, _written);
                RaiseProgress(_written, package.TotalFileSize, watch.Elapsed, final: true);
            }
        }

        private void RaiseProgress(long received, long total, TimeSpan elapsed, bool final = false)
        {
            var handler = DownloadProgressChanged;
            if (handler == null) return;
            var args = new DownloadProgressChangedEventArgs
            {
                ReceivedBytesSize = received,
                TotalBytesToReceive = total,
                ProgressPercentage = final ? 100 : total > 0 ? Math.Min(100.0, received * 100.0 / total) : 0,
                AverageBytesPerSecondSpeed = elapsed.TotalSeconds > 0 ? received / elapsed.TotalSeconds : 0
            };
            try { handler(this, args); }
            catch (Exception ex) { throw new HandlerException(ex); }
        }

        /// <summary>Carries a DownloadProgressChanged handler's exception past the download's own error handling.</summary>
        private sealed class HandlerException : Exception
        {
            public HandlerException(Exception inner) : base(inner.Message, inner) { }
        }
    }
}
