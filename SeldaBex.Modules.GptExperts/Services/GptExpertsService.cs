/*
 * Hands a fixed web address to the operating system shell, which opens it with the default handler
 * for that address; no state is kept between calls.
 */
using System.Diagnostics;

namespace SeldaBex.Modules.GptExperts.Services
{
    public class GptExpertsService
    {
        private const string AllExpertsLink = "https://ai.experts.example/?client_secret_key=YOUR_CLIENT_SECRET_KEY";
        public void OpenExpertsLink()
        {
            var psi = new ProcessStartInfo
            {
                UseShellExecute = true,
                FileName = AllExpertsLink
            };
            Process.Start(psi);
        }
    }
}
