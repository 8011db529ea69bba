/*
 * Flashes a window's caption and taskbar button a given number of times through the Win32
 * FlashWindowEx call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace HomeWorking.Universals
{
    /// <summary>
    /// 任务栏闪烁
    /// </summary>
    public static class Glitter
    {
        /// <summary>
        /// Flashes both the caption and the taskbar button.
        /// </summary>
        private const uint FLASHW_ALL = 3;

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        public static void Flash(Window window, int count)
        {
            FLASHWINFO info = new FLASHWINFO
            {
                hwnd = new WindowInteropHelper(window).Handle,
                dwFlags = FLASHW_ALL,
                uCount = (uint)count
            };
            // cbSize must hold the struct's own size for the call to accept it. dwTimeout stays 0,
            // which makes the flashes use the cursor blink rate.
            info.cbSize = (uint)Marshal.SizeOf(info);
            FlashWindowEx(ref info);
        }
    }
}
