/*
 * Describes a client device: its name, CPU, operating system, GPU, GPU size and memory size, the
 * launcher version and a device identifier, all held as strings.
 */
namespace ApiSeldaBex.Entities
{
    public class DeviceInfo
    {
        public string Name { get; set; }
        public string CPU { get; set; }
        public string OperationSystem { get; set; }
        public string GPU { get; set; }
        public string GPUSize { get; set; }
        public string MemorySize { get; set; }
        public string LauncherVersion { get; set; }
        public string DeviceUnicId { get; set; }
    }
}
