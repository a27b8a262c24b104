/*
 * Turns a System.Drawing bitmap into a WPF Cursor by taking a Win32 icon handle from it and
 * wrapping that handle in a SafeHandle, so the icon is destroyed when the handle is released.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;

namespace WPF.Controls
{
    public class BitmapCursor : SafeHandle
    {
        public static Cursor CreateBmpCursor(System.Drawing.Bitmap cursorBitmap)
        {
            BitmapCursor cursorHandle = new BitmapCursor(cursorBitmap);
            return CursorInteropHelper.Create(cursorHandle);
        }

        /// <summary>
        /// The base call starts the handle at -1, which IsInvalid treats as invalid, and with true
        /// makes this object own the icon that GetHicon creates.
        /// </summary>
        protected BitmapCursor(System.Drawing.Bitmap cursorBitmap)
            : base(new IntPtr(-1), true)
        {
            handle = cursorBitmap.GetHicon();
        }

        public override bool IsInvalid
        {
            get { return handle == new IntPtr(-1); }
        }

        [DllImport("user32", EntryPoint = "DestroyIcon")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        protected override bool ReleaseHandle()
        {
            bool iconDestroyed = DestroyIcon(handle);
            handle = new IntPtr(-1);
            return iconDestroyed;
        }
    }
}
