using System.Net.Http;
using ApiServer;

namespace SeldaBex.Tests
{
    /// <summary>
    /// The backend stand-in started in-process.
    /// </summary>
    internal static class Backend
    {
        /// <summary>
        /// Starts the stand-in and asks it once, so that its first answer, slow while the server's
        /// code is compiled, does not count against the client's 3 s reachability check.
        /// </summary>
        public static ApiServerApp Start()
        {
            var server = ApiServerApp.Start("http://127.0.0.1:0");
            using var http = new HttpClient();
            http.GetStringAsync(server.ApiBaseUri + "/time").GetAwaiter().GetResult();
            return server;
        }
    }
}
