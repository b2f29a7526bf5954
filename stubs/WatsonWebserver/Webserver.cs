// A small stand-in for the WatsonWebserver package (not served by any registry here), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using WatsonWebserver.Core;

namespace WatsonWebserver
{
    /// <summary>Serves through System.Net.HttpListener on http(s)://{hostname}:{port}/. Each request goes to the
    /// static route with the same method and exact path, else to the default route; a handler exception answers 500.</summary>
    public class Webserver : IDisposable
    {
        internal sealed class Route
        {
            public Core.HttpMethod Method;
            public string Path;
            public Func<HttpContextBase, Task> Handler;
        }

        private readonly string _prefix;
        private readonly Func<HttpContextBase, Task> _defaultRoute;
        private readonly List<Route> _routes;
        private readonly object _lock = new object();
        private HttpListener _listener;

        internal Webserver(string hostname, int port, bool ssl, Func<HttpContextBase, Task> defaultRoute, List<Route> routes)
        {
            _prefix = $"{(ssl ? "https" : "http")}://{hostname}:{port}/";
            _defaultRoute = defaultRoute;
            _routes = routes;
        }

        public bool IsListening { get { lock (_lock) return _listener != null; } }

        /// <summary>Starts listening and the background accept loop; throws if the port cannot be taken.</summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_listener != null) return;
                var listener = new HttpListener();
                listener.Prefixes.Add(_prefix);
                listener.Start();
                _listener = listener;
                _ = Task.Run(() => AcceptLoop(listener));
            }
        }

        /// <summary>Stops the listener (freeing the port) and the accept loop.</summary>
        public void Stop()
        {
            HttpListener listener;
            lock (_lock)
            {
                listener = _listener;
                _listener = null;
            }
            if (listener == null) return;
            try { listener.Stop(); } catch (Exception) { }
            try { listener.Close(); } catch (Exception) { }
        }

        public void Dispose() => Stop();

        private async Task AcceptLoop(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    if (!listener.IsListening) return;
                    continue;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext listenerContext)
        {
            HttpContextBase ctx = null;
            try
            {
                ctx = new HttpContextBase(listenerContext);
                var path = listenerContext.Request.Url?.AbsolutePath ?? "/";
                var handler = _defaultRoute;
                foreach (var route in _routes)
                {
                    if (route.Method == ctx.Request.Method && string.Equals(route.Path, path, StringComparison.Ordinal))
                    {
                        handler = route.Handler;
                        break;
                    }
                }
                if (handler != null) await handler(ctx).ConfigureAwait(false);
                else ctx.Response.StatusCode = 404;
            }
            catch (Exception)
            {
                if (ctx != null)
                {
                    ctx.Response.StatusCode = 500;
                    await ctx.Response.Send("Internal Server Error").ConfigureAwait(false);
                }
                else
                {
                    try { listenerContext.Response.StatusCode = 500; listenerContext.Response.Close(); } catch (Exception) { }
                }
            }
            finally
            {
                ctx?.Response.CloseIfNotSent();
            }
        }
    }
}

namespace WatsonWebserver.Extensions.HostBuilderExtension
{
    public class HostBuilder
    {
        private readonly string _hostname;
        private readonly int _port;
        private readonly bool _ssl;
        private readonly Func<HttpContextBase, Task> _defaultRoute;
        private readonly List<Webserver.Route> _routes = new List<Webserver.Route>();

        public HostBuilder(string hostname, int port, bool ssl, Func<HttpContextBase, Task> defaultRoute)
        {
            _hostname = hostname;
            _port = port;
            _ssl = ssl;
            _defaultRoute = defaultRoute;
        }

        /// <summary>Adds a route for exactly this method and path. requireAuthentication is accepted and not used.</summary>
        public HostBuilder MapStaticRoute(Core.HttpMethod method, string path, Func<HttpContextBase, Task> handler, bool requireAuthentication = false)
        {
            _routes.Add(new Webserver.Route { Method = method, Path = path, Handler = handler });
            return this;
        }

        public Webserver Build() => new Webserver(_hostname, _port, _ssl, _defaultRoute, new List<Webserver.Route>(_routes));
    }
}
