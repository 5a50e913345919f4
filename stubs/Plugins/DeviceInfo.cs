// Stand-in for Plugin.DeviceInfo: the stand-in phone's manufacturer and model name (Host), the OS version and a per-machine id.
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        public string Manufacturer => "Host";

        public string Model => "Host";

        public string Version => Environment.OSVersion.ToString();

        /// <summary>
        /// The machine id from /etc/machine-id, else the machine name.
        /// </summary>
        public string Id => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
    }
}
