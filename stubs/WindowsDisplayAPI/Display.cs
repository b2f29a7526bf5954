// A small stand-in for the WindowsDisplayAPI package (not served by any registry here), written from the project's callers.
using System.Collections.Generic;
using System.Linq;

namespace WindowsDisplayAPI
{
    /// <summary>One display, read from System.Windows.Forms.Screen (DisplayName is the screen's DeviceName).</summary>
    public class Display
    {
        private Display(string displayName) { DisplayName = displayName; }

        /// <summary>The displays present now (queried on every call).</summary>
        public static IEnumerable<Display> GetDisplays() =>
            System.Windows.Forms.Screen.AllScreens.Select(s => new Display(s.DeviceName)).ToList();

        public string DisplayName { get; }
    }
}
