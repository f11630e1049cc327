/*
 * Exposes the Windows HTML Help API from hhctrl.ocx through constants for its command codes and
 * two declarations of the same HtmlHelp entry point. The two declarations differ only in whether
 * the final data argument is passed as an int or as a string.
 */
using System;
using System.Runtime.InteropServices;

namespace XAMLIconStudio {
    public class HtmlHelpInterop {
        public const int HH_DISPLAY_TOPIC = 0x0000;
        public const int HH_DISPLAY_TOC = 0x0001;
        public const int HH_DISPLAY_INDEX = 0x0002;
        public const int HH_DISPLAY_SEARCH = 0x0003;
        public const int HH_SET_WIN_TYPE = 0x0004;
        public const int HH_GET_WIN_TYPE = 0x0005;
        public const int HH_HELP_CONTEXT = 0x000F;
        public const int HH_CLOSE_ALL = 0x0012;

        /// <summary>
        /// SetLastError lets callers read the Win32 error through Marshal.GetLastWin32Error after a
        /// call.
        /// </summary>
        [DllImport("hhctrl.ocx", EntryPoint = "HtmlHelp", SetLastError = true)]
        public static extern IntPtr HtmlHelp(IntPtr hWndCaller, string helpFile,
         uint command, int data);

        [DllImport("hhctrl.ocx", EntryPoint = "HtmlHelp", SetLastError = true)]
        public static extern void HtmlHelp(IntPtr hWndCaller, string helpFile,
            uint command, string data);
    };
}
