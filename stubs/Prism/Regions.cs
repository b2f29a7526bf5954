// A small stand-in for the Prism library (not served by any registry here), written from the project's callers.
using System;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string source);
        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);
    }

    public class NavigationContext
    {
        public NavigationContext(string regionName, string source) { RegionName = regionName; Uri = source; }
        public string RegionName { get; }
        /// <summary>
        /// Here the source string exactly as passed; Prism's NavigationContext gives a System.Uri
        /// and also carries navigation parameters, which this stub does not.
        /// </summary>
        public string Uri { get; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result) { Context = context; Result = result; }
        public NavigationResult(NavigationContext context, Exception error) { Context = context; Error = error; Result = false; }
        public bool? Result { get; }
        public Exception Error { get; }
        public NavigationContext Context { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }
}
