using System;
using System.Runtime.InteropServices;

namespace GalvoNex.DotNetExtensions {
    internal static class Win32 {
        public enum Message : uint {
            /// <summary>
            /// WM_USER + 436: the taskbar window quits on it.
            /// </summary>
            SHELLTRAY_QUIT = 0x5B4
        }

        [DllImport("user32", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string? lpWindowName);

        [DllImport("user32", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, Message msg, IntPtr wParam, IntPtr lParam);
    }
}
