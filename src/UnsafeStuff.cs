using System.Runtime.InteropServices;

namespace TValueApp.Desktop
{
    /// <summary>
    /// Holds native Windows imports used by the desktop app.
    /// </summary>
    public static class UnsafeStuff
    {
        /// <summary>
        /// Fills the status structure; its dwLength must be set to the structure's size first.
        /// </summary>
        [DllImport("Kernel32.dll")]
        internal static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        [StructLayout(LayoutKind.Sequential)]
        internal struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }
    }
}
