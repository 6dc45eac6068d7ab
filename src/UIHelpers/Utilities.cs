/*
 * Declares user32 window calls. The public FlashWindow overload always passes true for bInvert, so
 * callers toggle a window's title bar once by its handle without choosing the flag.
 */
using System;
using System.Runtime.InteropServices;

namespace UIHelpers
{
    /// <summary>
    /// Window helpers from user32.
    /// </summary>
    public static class Utilities
    {
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "FlashWindow")]
        private static extern bool FlashWindow(IntPtr hWnd, bool bInvert);

        public static bool FlashWindow(IntPtr hWnd)
        {
            return FlashWindow(hWnd, true);
        }
    }
}
