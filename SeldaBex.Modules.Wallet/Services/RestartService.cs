/*
 * Restarts the application by starting a new copy of the current executable and then shutting down
 * the WPF dispatcher it was given. Any exception is logged, and the running instance carries on.
 */
using System.Diagnostics;
using System.Windows.Threading;
using Serilog;

namespace SeldaBex.Modules.Wallet.Services
{
    public class RestartService
    {
        private readonly Dispatcher _dispatcher;

        public RestartService(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public void Restart()
        {
            Log.Debug("Begin restart");
            
            try
            {
                var path = Process.GetCurrentProcess().MainModule.FileName;
                Log.Debug("Executable file: " + path);

                Process.Start(path);
                
                _dispatcher.InvokeShutdown();
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Restart failed!");
            }
        }
    }
}
