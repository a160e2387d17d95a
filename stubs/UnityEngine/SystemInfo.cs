// Stand-in for UnityEngine.SystemInfo: this machine's identity, the same at every run, and no graphics device.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => RuntimeInformation.OSArchitecture + " PC";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string deviceUniqueIdentifier
            => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static string operatingSystem => RuntimeInformation.OSDescription;
        /// <summary>
        /// Always Linux here, whatever the machine runs; Unity reports the actual system's family.
        /// </summary>
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Linux;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        /// <summary>
        /// Always 0; Unity gives the processor's frequency in MHz.
        /// </summary>
        public static int processorFrequency => 0;
        public static string graphicsDeviceName => "Null Device";
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
        public static string graphicsDeviceVendor => "";
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 0;
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }

    public enum OperatingSystemFamily
    {
        Other,
        MacOSX,
        Windows,
        Linux
    }

    public enum GraphicsDeviceType
    {
        Null = 4
    }
}
