/*
 * Declares user32 window-style constants, a point struct and P/Invoke signatures for reading the
 * cursor position and reading or writing a window's long value, such as its extended style.
 */
using System;
using System.Runtime.InteropServices;

namespace TelriTra.WorshipManager
{
    class Win32
    {
        public static int GWL_EXSTYLE = -20;
        public static int WS_EX_LAYERED = 0x80000;
        public static int WS_EX_TRANSPARENT = 0x20;

        /// <summary>
        /// Sequential layout keeps X before Y, matching the native point that GetCursorPos fills in
        /// place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        } 

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);  

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int newVal);
    }
}
