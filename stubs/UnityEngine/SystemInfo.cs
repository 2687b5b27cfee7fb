// Stand-in for Unity's SystemInfo: what the device says of itself; a host or a test may set it.
namespace UnityEngine
{
    public static class SystemInfo
    {
        // Shader model 5.0, as a desktop graphics card gives.
        public static int graphicsShaderLevel { get; set; } = 50;
        public static string deviceModel { get; set; } = "PC";
        public static string deviceName { get; set; } = "localhost";
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string processorType { get; set; } = "x86_64";
        public static int processorCount { get { return System.Environment.ProcessorCount; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static string graphicsDeviceName { get; set; } = "stand-in";
        public static int systemMemorySize { get; set; } = 8192;
        public static int graphicsMemorySize { get; set; } = 1024;

        internal static void Reset()
        {
            graphicsShaderLevel = 50;
            deviceModel = "PC";
            deviceType = DeviceType.Desktop;
        }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
}
