using System.Diagnostics;

namespace Selvivik.Entities
{
    /// <summary>
    /// Ends a process together with the processes it started (browser drivers leave their
    /// browsers behind otherwise), through the system's taskkill with /T.
    /// </summary>
    public static class ProcessUtilities
    {
        public static void KillProcessTree(Process process)
        {
            RunTaskKill("/PID " + process.Id);
        }

        /// <summary>
        /// Every process of that image name, with its children; the name is given without ".exe".
        /// </summary>
        public static void EndProcessTree(string processName)
        {
            RunTaskKill("/IM \"" + processName + ".exe\"");
        }

        private static void RunTaskKill(string target)
        {
            ProcessStartInfo info = new ProcessStartInfo("taskkill", target + " /T /F")
            {
                CreateNoWindow = true,
                UseShellExecute = false
            };
            using (Process taskKill = Process.Start(info))
            {
                taskKill.WaitForExit();
            }
        }
    }
}
