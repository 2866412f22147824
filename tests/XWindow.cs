using System;
using System.Runtime.InteropServices;

namespace Relief.Tests
{
    /// <summary>
    /// What an X window shows, and asking a top-level X window to close as a window manager's
    /// close button does.
    /// </summary>
    static class XWindow
    {
        [DllImport("libX11.so.6")] static extern IntPtr XGetImage(IntPtr display, IntPtr drawable, int x, int y, uint width, uint height, IntPtr planeMask, int format);
        [DllImport("libX11.so.6")] static extern IntPtr XGetPixel(IntPtr image, int x, int y);
        [DllImport("libX11.so.6")] static extern int XDestroyImage(IntPtr image);
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, IntPtr xevent);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

        /// <summary>The window's pixels as 0xRRGGBB, row by row from the top.</summary>
        public static int[,] Picture(IntPtr window, int width, int height)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            IntPtr image = XGetImage(display, window, 0, 0, (uint)width, (uint)height, (IntPtr)(-1), 2);
            int[,] pixels = new int[width, height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    pixels[x, y] = (int)XGetPixel(image, x, y) & 0xFFFFFF;
            XDestroyImage(image);
            XCloseDisplay(display);
            return pixels;
        }

        /// <summary>Sends WM_PROTOCOLS with WM_DELETE_WINDOW to the window.</summary>
        public static void Close(long window)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            // XClientMessageEvent: type, serial, send_event, display, window, message_type,
            // format, then the data longs; XEvent is 192 bytes.
            IntPtr xevent = Marshal.AllocHGlobal(192);
            for (int i = 0; i < 192; i += 8)
                Marshal.WriteInt64(xevent, i, 0);
            Marshal.WriteInt32(xevent, 0, 33);
            Marshal.WriteIntPtr(xevent, 24, display);
            Marshal.WriteInt64(xevent, 32, window);
            Marshal.WriteIntPtr(xevent, 40, XInternAtom(display, "WM_PROTOCOLS", false));
            Marshal.WriteInt32(xevent, 48, 32);
            Marshal.WriteIntPtr(xevent, 56, XInternAtom(display, "WM_DELETE_WINDOW", false));
            XSendEvent(display, (IntPtr)window, false, IntPtr.Zero, xevent);
            Marshal.FreeHGlobal(xevent);
            XCloseDisplay(display);
        }
    }
}
