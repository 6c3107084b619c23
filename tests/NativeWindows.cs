using System;
using System.Runtime.InteropServices;

namespace VBAIndenter.Tests
{
    /// <summary>
    /// What a receiving program on the same display reads: the X properties stored on a window.
    /// </summary>
    internal static class NativeWindows
    {
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

        [DllImport("libX11.so.6")]
        private static extern int XGetWindowProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr offset, IntPtr length, bool delete, IntPtr type,
            out IntPtr actualType, out int actualFormat, out IntPtr items, out IntPtr bytesAfter, out IntPtr data);

        [DllImport("libX11.so.6")]
        private static extern int XFree(IntPtr data);

        /// <summary>
        /// The property's items (bytes for format 8, C longs for format 32), or null when the
        /// window has no such property.
        /// </summary>
        public static byte[] Property(IntPtr window, string name)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            try
            {
                XGetWindowProperty(display, window, XInternAtom(display, name, false), IntPtr.Zero, (IntPtr)65536, false, IntPtr.Zero,
                    out IntPtr type, out int format, out IntPtr items, out IntPtr after, out IntPtr data);
                if (type == IntPtr.Zero)
                    return null;
                var bytes = new byte[(long)items * (format == 32 ? IntPtr.Size : format / 8)];
                Marshal.Copy(data, bytes, 0, bytes.Length);
                XFree(data);
                return bytes;
            }
            finally
            {
                XCloseDisplay(display);
            }
        }
    }
}
