// Replacement for the OpenGL4NET binding library: a GL context on the window of a Windows Forms
// control through GLX, for Mono on X11, where a control's Handle is its X window.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OpenGL4NET
{
    public class RenderingContextSetting
    {
        // GLX_CONTEXT_CORE_PROFILE_BIT_ARB and GLX_CONTEXT_FORWARD_COMPATIBLE_BIT_ARB.
        public enum ProfileEnum { Core = 0x1 }
        public enum ContextEnum { ForwardCompatible = 0x2 }

        public int majorVersion, minorVersion;
        public ProfileEnum profile;
        public ContextEnum context;
    }

    public class RenderingContext
    {
        const int GLX_DOUBLEBUFFER = 5, GLX_VISUAL_ID = 0x800B;
        const int GLX_CONTEXT_MAJOR_VERSION_ARB = 0x2091, GLX_CONTEXT_MINOR_VERSION_ARB = 0x2092;
        const int GLX_CONTEXT_FLAGS_ARB = 0x2094, GLX_CONTEXT_PROFILE_MASK_ARB = 0x9126;

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern int XDefaultScreen(IntPtr display);
        [DllImport("libX11.so.6")] static extern int XGetWindowAttributes(IntPtr display, IntPtr window, IntPtr attributes);
        [DllImport("libX11.so.6")] static extern IntPtr XVisualIDFromVisual(IntPtr visual);
        [DllImport("libX11.so.6")] static extern int XFree(IntPtr data);
        [DllImport("libX11.so.6")] static extern IntPtr XCreateSimpleWindow(IntPtr display, IntPtr parent, int x, int y, uint width, uint height, uint borderWidth, IntPtr border, IntPtr background);
        [DllImport("libX11.so.6")] static extern int XMapWindow(IntPtr display, IntPtr window);
        [DllImport("libX11.so.6")] static extern int XResizeWindow(IntPtr display, IntPtr window, uint width, uint height);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
        [DllImport("libGL.so.1")] static extern IntPtr glXChooseFBConfig(IntPtr display, int screen, int[] attributes, out int count);
        [DllImport("libGL.so.1")] static extern int glXGetFBConfigAttrib(IntPtr display, IntPtr config, int attribute, out int value);
        [DllImport("libGL.so.1")] static extern IntPtr glXCreateContextAttribsARB(IntPtr display, IntPtr config, IntPtr shareContext, bool direct, int[] attributes);
        [DllImport("libGL.so.1")] static extern bool glXMakeCurrent(IntPtr display, IntPtr drawable, IntPtr context);
        [DllImport("libGL.so.1")] static extern void glXSwapBuffers(IntPtr display, IntPtr drawable);

        IntPtr _display, _window, _context;

        /// <summary>
        /// Creates the context that the setting asks for on the control's window, on a display
        /// connection of its own, and makes it current.
        /// </summary>
        public static RenderingContext CreateContext(Control control, RenderingContextSetting setting)
        {
            RenderingContext rc = new RenderingContext();
            rc._display = XOpenDisplay(IntPtr.Zero);
            if (rc._display == IntPtr.Zero)
                throw new InvalidOperationException("Cannot open the X display.");

            // XWindowAttributes starts with six ints (x, y, width, height, border_width, depth),
            // followed by the Visual pointer.
            IntPtr attributes = Marshal.AllocHGlobal(256);
            XGetWindowAttributes(rc._display, control.Handle, attributes);
            IntPtr visualId = XVisualIDFromVisual(Marshal.ReadIntPtr(attributes, 24));
            Marshal.FreeHGlobal(attributes);

            int count;
            IntPtr configs = glXChooseFBConfig(rc._display, XDefaultScreen(rc._display), new int[] { GLX_DOUBLEBUFFER, 1, 0 }, out count);
            IntPtr config = IntPtr.Zero;
            for (int i = 0; i < count && config == IntPtr.Zero; i++)
            {
                IntPtr candidate = Marshal.ReadIntPtr(configs, i * IntPtr.Size);
                int id;
                glXGetFBConfigAttrib(rc._display, candidate, GLX_VISUAL_ID, out id);
                if (id == (int)visualId)
                    config = candidate;
            }
            if (configs != IntPtr.Zero)
                XFree(configs);
            if (config == IntPtr.Zero)
                throw new InvalidOperationException("No GLX frame buffer configuration fits the window's visual.");

            rc._context = glXCreateContextAttribsARB(rc._display, config, IntPtr.Zero, true, new int[] {
                GLX_CONTEXT_MAJOR_VERSION_ARB, setting.majorVersion, GLX_CONTEXT_MINOR_VERSION_ARB, setting.minorVersion,
                GLX_CONTEXT_FLAGS_ARB, (int)setting.context, GLX_CONTEXT_PROFILE_MASK_ARB, (int)setting.profile, 0 });

            // Mono sizes a form's client window like the whole form, frame included, so the context
            // draws into a child window of its own that is kept at the client size, as a window's
            // client area is on Windows. Input events pass through it to the form; the exposure
            // that it takes from the form is passed on as an invalidation when the form is shown.
            rc._window = XCreateSimpleWindow(rc._display, control.Handle, 0, 0, (uint)control.ClientSize.Width, (uint)control.ClientSize.Height, 0, IntPtr.Zero, IntPtr.Zero);
            XMapWindow(rc._display, rc._window);
            control.Resize += (sender, e) => {
                XResizeWindow(rc._display, rc._window, (uint)control.ClientSize.Width, (uint)control.ClientSize.Height);
                XFlush(rc._display);
            };
            control.VisibleChanged += (sender, e) => control.Invalidate();
            if (rc._context == IntPtr.Zero || !glXMakeCurrent(rc._display, rc._window, rc._context))
                throw new InvalidOperationException("Cannot create the OpenGL context.");
            return rc;
        }

        public void SwapBuffers()
        {
            glXSwapBuffers(_display, _window);
        }
    }

    /// <summary>Names the GL entry point that an extension delegate field is loaded from.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GLEntryAttribute : Attribute
    {
        public GLEntryAttribute(string name) { Name = name; }

        public string Name { get; private set; }
        public string Category { get; set; }
        public string Alias { get; set; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public class PixelFormatDescriptor
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    public class LayerPlaneDescriptor
    {
    }
}
