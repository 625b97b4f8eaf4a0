/*
 * Exposes User32 calls to load and set the mouse cursor, with the standard system ids for the wait
 * and hand cursors.
 */
using System;
using System.Runtime.InteropServices;

namespace browserClient
{
    internal class Win32API
    {
        public const Int32 IDC_WAIT = 32514;
        public const Int32 IDC_HAND = 32649;

        [DllImport("User32.dll")]
        public static extern Int32 LoadCursor(Int32 instance, Int32 nCursorNum);

        [DllImport("User32.dll")]
        public static extern Int32 SetCursor(Int32 nCursorNum);
    } //end Win32API
}
