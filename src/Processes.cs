using System;
using System.Diagnostics;

namespace GalvoNex.DotNetExtensions {
    internal static class Processes {
        /// <summary>
        /// Kills every process of that name and waits for each to end.
        /// </summary>
        public static void KillAllInstances(string processName) {
            foreach (var process in Process.GetProcessesByName(processName)) {
                if (!HasExitedNow(process)) {
                    process.Kill();
                    process.WaitForExit();
                }
                process.Close();
            }
        }

        /// <summary>
        /// A process without a window can't be waited for; that exception is swallowed.
        /// </summary>
        public static void WaitForInputIdleSafe(Process process) {
            try {
                process.WaitForInputIdle();
            } catch (InvalidOperationException) {
            }
        }

        /// <summary>
        /// True also where the state can't be asked.
        /// </summary>
        public static bool HasExitedNow(Process process) {
            try {
                return process.HasExited;
            } catch {
                return true;
            }
        }
    }
}
