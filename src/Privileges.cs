using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace GalvoNex.DotNetExtensions {
    internal static class Privileges {
        const int LOGON_WITH_PROFILE = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct STARTUPINFO {
            public int cb;
            public string? lpReserved, lpDesktop, lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct PROCESS_INFORMATION {
            public IntPtr hProcess, hThread;
            public int dwProcessId, dwThreadId;
        }

        [DllImport("advapi32", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CreateProcessWithTokenW(IntPtr hToken, int dwLogonFlags, string lpApplicationName, StringBuilder lpCommandLine,
            int dwCreationFlags, IntPtr lpEnvironment, string? lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("kernel32", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Starts the program under the token. A failure throws Win32Exception.
        /// </summary>
        public static Process StartProcessWithToken(IntPtr token, string path, string? arguments, string? currentDirectory) {
            var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)) };
            var commandLine = new StringBuilder(Strings.Join(" ", path.QuoteDos(), arguments));
            if (!CreateProcessWithTokenW(token, LOGON_WITH_PROFILE, path, commandLine, 0, IntPtr.Zero, currentDirectory, ref startupInfo, out var processInformation))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            CloseHandle(processInformation.hThread);
            CloseHandle(processInformation.hProcess);
            return Process.GetProcessById(processInformation.dwProcessId);
        }
    }
}
