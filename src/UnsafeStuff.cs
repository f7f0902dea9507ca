using System.Runtime.InteropServices;

namespace TValueApp.Desktop
{
    /// <summary>
    /// Holds native Windows imports used by the desktop app.
    /// </summary>
    public static class UnsafeStuff
    {
        [DllImport("Kernel32.dll")]
        internal static extern bool GlobalMemoryStatusEx();
    }
}
