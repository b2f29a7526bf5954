// Stand-in for the launcher's backend, which cannot be had here.
// Usage: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:PORT [--data FOLDER]
using System;

namespace ApiServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5000", data = ApiServerApp.DefaultDataFolder;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls") url = args[++i];
                else if (args[i] == "--data") data = args[++i];
            }
            using var server = ApiServerApp.Start(url, data);
            Console.WriteLine($"API at {server.ApiBaseUri}, content at {server.ContentBaseUri}, data {data}");
            server.WaitForShutdown();
        }
    }
}
