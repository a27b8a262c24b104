/*
 * Turns a System.Drawing bitmap into a WPF cursor. The bitmap's icon handle is wrapped in a
 * SafeHandle so that CursorInteropHelper can build a Cursor from it, and the icon is destroyed
 * through user32 when the handle is released.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices; 
namespace WPF.Controls
{
    public class CustomCursor : SafeHandle
    {
        public override bool IsInvalid
        {
            get
            {
                return this.handle == new IntPtr(-1);
            }
        }
        protected CustomCursor(System.Drawing.Bitmap cursorBitmap)
            : base(new IntPtr(-1), true)
        {
            this.handle = cursorBitmap.GetHicon();

        }
        protected override bool ReleaseHandle()
        {
           bool result= DestroyIcon(this.handle);
            // Resets the handle to the -1 value that IsInvalid tests, so the wrapper reads as
            // invalid once the icon is gone.
            this.handle = new IntPtr(-1);
            return result;
        }
        [DllImport("user32")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static System.Windows.Input.Cursor CreateBmpCursor(System.Drawing.Bitmap cursorBitmap)
        {
            CustomCursor customCursor = new CustomCursor(cursorBitmap);
            return System.Windows.Interop.CursorInteropHelper.Create(customCursor);
        }
    }
}
