// A small stand-in for the WpfScreenHelper package (not served by any registry here), written from the project's callers.
using System.Collections.Generic;
using System.Linq;

namespace WpfScreenHelper
{
    /// <summary>One monitor, read from System.Windows.Forms.Screen.</summary>
    public class Screen
    {
        private Screen(string deviceName) { DeviceName = deviceName; }

        /// <summary>The monitors present now (queried on every get).</summary>
        public static IEnumerable<Screen> AllScreens =>
            System.Windows.Forms.Screen.AllScreens.Select(s => new Screen(s.DeviceName)).ToList();

        public string DeviceName { get; }
    }
}
