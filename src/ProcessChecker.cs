using System.Diagnostics;
using System.Linq;

namespace GloryBridge
{
    public static class ProcessChecker
    {
        /// <summary>
        /// False when a process of that name other than this one is running. Under Mono every
        /// program's process is named mono-sgen, so one whose modules hold name + ".exe" counts too.
        /// </summary>
        public static bool IsOnlyProcess(string name)
        {
            int actual = Process.GetCurrentProcess().Id;
            return !Process.GetProcessesByName(name).Any(p => p.Id != actual)
                && !Process.GetProcesses().Any(p => p.Id != actual && TieneModulo(p, name + ".exe"));
        }

        /// <summary>
        /// A process whose modules can't be read (ended, or not readable) does not count.
        /// </summary>
        static bool TieneModulo(Process proceso, string modulo)
        {
            try
            {
                return proceso.Modules.Cast<ProcessModule>().Any(m => m.ModuleName == modulo);
            }
            catch
            {
                return false;
            }
        }
    }
}
