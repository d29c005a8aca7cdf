using System.Diagnostics;
using System.Linq;

namespace GloryBridge
{
    public static class ProcessChecker
    {
        /// <summary>
        /// False when a process of that name other than this one is running.
        /// </summary>
        public static bool IsOnlyProcess(string name)
        {
            int actual = Process.GetCurrentProcess().Id;
            return !Process.GetProcessesByName(name).Any(p => p.Id != actual);
        }
    }
}
