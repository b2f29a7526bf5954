/*
 * Exercises the local ping endpoint that games call. A plain ping answers "Pong". A ping carrying
 * an encrypted checksum of "unicName|hasActive|ts" gets back "Pong|ts", encrypted with the same
 * key. A checksum that does not match or cannot be read, or a missing name, gives 400, and a
 * GamePing handler that sets IsForbidden gives 403. SetNextPong queues a reply for one game that
 * is used once.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services.GameNotifiesServer;
using LauncherCoreLibrary.Services.Impls;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// The ping server that running games call on 127.0.0.1:3253.
    /// </summary>
    public class GameNotifiesServerTests
    {
        // The key text as the server's code holds it.
        private const string Key = "<CHECKSUM_ENCRYPT_KEY>";
        private readonly EncriptionService _encription = new EncriptionService();

        [Fact]
        public async Task PingAnswersPongChecksumsRefusalsAndPongsForOneGame()
        {
            using var app = new TestApp();
            var server = app.Resolve<IGameNotifiesServer>();
            // The handler runs on every ping and forbids only the name "banned", so every other
            // name passes.
            server.GamePing += e => e.IsForbidden = e.UnicName == "banned";
            server.Start();
            try
            {
                using var http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:3253") };

                Assert.Equal("Pong", await http.GetStringAsync("/ping?unicName=alpha&hasActive=True"));

                // The checksum text joins name, hasActive and ts with '|'. It is escaped so that
                // any reserved URL characters in the encrypted text survive the query string.
                var checkSum = Uri.EscapeDataString(_encription.Encrypt("alpha|True|777", Key));
                var answer = await http.GetStringAsync($"/ping?unicName=alpha&hasActive=True&checkSum={checkSum}&ts=777");
                // The reply comes back encrypted and echoes the ts: sending 777 returns "Pong|777"
                // once decrypted.
                Assert.Equal("Pong|777", _encription.Decrypt(answer, Key));

                // This checksum is built with False while the query says True, so the server's
                // recomputed text differs and it answers 400.
                var wrongSum = Uri.EscapeDataString(_encription.Encrypt("alpha|False|777", Key));
                Assert.Equal(HttpStatusCode.BadRequest, (await http.GetAsync($"/ping?unicName=alpha&hasActive=True&checkSum={wrongSum}&ts=777")).StatusCode);
                // Text that cannot be decrypted is refused the same way as a mismatch.
                Assert.Equal(HttpStatusCode.BadRequest, (await http.GetAsync("/ping?unicName=alpha&hasActive=True&checkSum=garbage&ts=777")).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, (await http.GetAsync("/ping?hasActive=True")).StatusCode);
                Assert.Equal(HttpStatusCode.Forbidden, (await http.GetAsync("/ping?unicName=banned&hasActive=True")).StatusCode);

                // The queued reply applies only to beta. Alpha still gets a plain Pong, beta's
                // next ping carries the command as JSON, and the ping after that is plain again.
                server.SetNextPong(new GameV2 { UnicName = "beta" }, new PongResponse { ServerCommand = "close" });
                Assert.Equal("Pong", await http.GetStringAsync("/ping?unicName=alpha&hasActive=True"));
                Assert.Contains("\"close\"", await http.GetStringAsync("/ping?unicName=beta&hasActive=True"));
                Assert.Equal("Pong", await http.GetStringAsync("/ping?unicName=beta&hasActive=True"));
            }
            finally
            {
                // Stopping in finally frees port 3253 for the other tests even when an assertion
                // fails.
                server.Stop();
            }
        }
    }
}
