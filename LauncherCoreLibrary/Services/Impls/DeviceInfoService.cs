/*
 * Every value comes from WMI. Values reads one property from each instance of a class and drops
 * empty results, and Query joins those results with "; ". The identifiers hash their joined
 * fields, with "|" between them, and return upper-case hex, so unchanged hardware yields the same
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace LauncherCoreLibrary.Services.Impls
{
    /// <summary>
    /// This computer's description, read through WMI. The unique identifier is a stable hash of
    /// hardware identifiers; the old identifier is the earlier scheme, kept so data saved under it
    /// can be moved over.
    /// </summary>
    public class DeviceInfoService : IDeviceInfoService
    {
        public string GetDeviceUniqueIdentifier()
            => Hash(SHA256.HashData, Query("Win32_Processor", "ProcessorId"), Query("Win32_BaseBoard", "SerialNumber"),
                Query("Win32_BIOS", "SerialNumber"), Query("Win32_DiskDrive", "SerialNumber"));

        public string GetOldUniqueIdentifier()
            => Hash(MD5.HashData, Environment.MachineName, Query("Win32_Processor", "ProcessorId"));

        public string GetDeviceName() => Environment.MachineName;

        public string GetProcessorName() => Query("Win32_Processor", "Name");

        public string GetGraphicDeviceName()
        {
            // Max picks the largest adapter memory when there are several controllers, and
            // unparsable values count as 0; 4294967296 bytes gives 4096 MB.
            var memory = Values("Win32_VideoController", "AdapterRAM").Select(ToLong).Max();
            return $"{Query("Win32_VideoController", "Name")} ({memory / (1024 * 1024)} MB)";
        }

        /// <summary>
        /// The capacities of all modules are summed, then integer-divided to whole GB, so two
        /// 8589934592-byte modules give 16 GB.
        /// </summary>
        public string GetMemSize()
            => $"{Values("Win32_PhysicalMemory", "Capacity").Sum(ToLong) / (1024L * 1024 * 1024)} GB";

        public string GetOperSystem() => Query("Win32_OperatingSystem", "Caption");

        private static string Query(string wmiClass, string property) => string.Join("; ", Values(wmiClass, property));

        private static List<string> Values(string wmiClass, string property)
        {
            using var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {wmiClass}");
            // DefaultIfEmpty keeps one empty string when nothing is found, so Query returns "" and
            // the Max over adapter memory gets the element 0 instead of throwing on an empty
            // sequence.
            return searcher.Get().Cast<ManagementBaseObject>()
                .Select(item => item[property]?.ToString()?.Trim())
                .Where(value => !string.IsNullOrEmpty(value))
                .DefaultIfEmpty("")
                .ToList();
        }

        private static long ToLong(string value) => long.TryParse(value, out var number) ? number : 0;

        private static string Hash(Func<byte[], byte[]> hash, params string[] parts)
            => Convert.ToHexString(hash(Encoding.UTF8.GetBytes(string.Join("|", parts))));
    }
}
