/*
 * Lists camera names with a fresh WMI query on each read of AllCameras, matching Plug and Play
 * devices whose class is Image or Camera. A failure is logged, and the cameras collected so far
 * are returned, possibly none, instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Management;
using LauncherCoreLibrary.Services;
using Serilog;

namespace SeldaBex.Modules.WebCameras.Services
{
    /// <summary>
    /// Lists the attached cameras through WMI; none where WMI cannot be asked.
    /// </summary>
    public class WebCamInfo : IWebCamInfo
    {
        public List<string> AllCameras
        {
            get
            {
                var cameras = new List<string>();
                try
                {
                    using var searcher = new ManagementObjectSearcher(
                        "SELECT Name FROM Win32_PnPEntity WHERE PNPClass = 'Image' OR PNPClass = 'Camera'");
                    // A device without a Name adds a null entry.
                    foreach (var camera in searcher.Get())
                        cameras.Add(camera["Name"]?.ToString());
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Cameras cannot be listed.");
                }
                return cameras;
            }
        }
    }
}
