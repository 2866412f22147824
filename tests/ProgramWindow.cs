using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using LORRARO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Relief.Tests
{
    /// <summary>
    /// MainWindow run as its Main runs it (Init, Application.Run, Dispose) on a thread of its own,
    /// in a fresh working folder with the shipped shaders and data, with the console captured and
    /// the protected members open to the tests, which act through Invoke as the window's own
    /// events do.
    /// </summary>
    public class ProgramWindow : MainWindow
    {
        public static readonly string BinDir = Path.GetDirectoryName(typeof(ProgramWindow).Assembly.Location);
        readonly StringWriter _output = new StringWriter();
        readonly TextWriter _synchronizedOutput;
        readonly TextWriter _console = Console.Out;
        Thread _thread;

        ProgramWindow() { _synchronizedOutput = TextWriter.Synchronized(_output); }

        /// <summary>What the program has printed so far.</summary>
        public string Output { get { lock (_synchronizedOutput) return _output.ToString(); } }

        /// <summary>
        /// Starts the program in dir, or a new working folder; lavfiVideo, when given, is an ffmpeg
        /// lavfi source that replaces demoFinal.avi there.
        /// </summary>
        public static ProgramWindow Start(string lavfiVideo = null, string dir = null)
        {
            Directory.SetCurrentDirectory(dir ?? MakeWorkingFolder(lavfiVideo));
            ProgramWindow window = new ProgramWindow();
            Console.SetOut(window._synchronizedOutput);
            ManualResetEvent shown = new ManualResetEvent(false);
            window.Shown += (sender, e) => shown.Set();
            window._thread = new Thread(() => {
                if (window.Init())
                    Application.Run(window);
                window.Dispose();
            });
            window._thread.Start();
            Assert.True(shown.WaitOne(30000));
            window.Frames(0.3);
            return window;
        }


        public void Do(Action action) { Invoke(action); }
        public T Do<T>(Func<T> function) { return (T)Invoke(function); }

        public static string MakeWorkingFolder(string lavfiVideo)
        {
            string dir = Path.Combine(Path.GetTempPath(), "relief-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(BinDir))
                if (!file.EndsWith(".dll") && !file.EndsWith(".exe") && !file.EndsWith(".pdb") && !file.EndsWith(".config"))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            if (lavfiVideo != null)
                Run("ffmpeg", "-v error -y -f lavfi -i " + lavfiVideo + " -c:v mpeg4 demoFinal.avi", dir);
            return dir;
        }

        public static void Run(string program, string arguments, string dir = null)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, WorkingDirectory = dir ?? Directory.GetCurrentDirectory() };
            using (Process process = Process.Start(info))
            {
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
            }
        }

        /// <summary>Lets the program run, and so paint frames, for a while.</summary>
        public void Frames(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>Runs until the program's clock has passed t seconds.</summary>
        public void FramesUntil(double t)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (Time < t && watch.Elapsed.TotalSeconds < 20)
                Thread.Sleep(10);
            Frames(0.2);
        }

        public double Time { get { return (double)Call(this, "GetTime"); } }

        public T Get<T>(string field) { return (T)Field(field).GetValue(this); }
        public static FieldInfo Field(string name) { return typeof(MainWindow).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance); }
        public static object Call(MainWindow window, string method, params object[] args)
        {
            return typeof(MainWindow).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, args);
        }

        public HeightfieldRaytraceProgram Raytrace { get { return Get<HeightfieldRaytraceProgram>("_progHFRT"); } }
        public AForge.Video.DirectShow.FileVideoSource Video { get { return Get<AForge.Video.DirectShow.FileVideoSource>("_videoSource"); } }

        public void Key(Keys keys) { Do(() => OnKeyDown(new KeyEventArgs(keys))); }
        public new void SkipAnimation(double t) { Do(() => base.SkipAnimation(t)); }
        public void SeekTo(double t) { SkipAnimation(t - Time); }
        public new void OnMouseWheel(MouseEventArgs e) { Do(() => base.OnMouseWheel(e)); }
        public float OrbitCamDist { get { return _OrbitCamDist; } }
        public OpenGL4NET.Matrixf OrbitCamRot { get { return _OrbitCamRot; } }

        [DllImport("libGL.so.1")] static extern void glGetTexImage(uint target, int level, uint format, uint type, float[] pixels);
        [DllImport("libGL.so.1")] static extern void glGetTexLevelParameteriv(uint target, int level, uint pname, out int value);
        [DllImport("libGL.so.1")] static extern void glGetUniformfv(uint program, int location, out float value);

        /// <summary>The value of one of the ray tracer's float uniforms.</summary>
        public float RaytraceUniform(int location) { return Do(() => { float value; glGetUniformfv(Raytrace.id, location, out value); return value; }); }
                
        /// <summary>Reads the red channel of one of the program's 2D textures at a level.</summary>
        public float[] ReadTexture(string field, int level = 0) { return Do(() => ReadTextureHere(field, level)); }

        float[] ReadTextureHere(string field, int level)
        {
            OpenGL4NET.gl.BindTexture(OpenGL4NET.gl.TEXTURE_2D, Get<uint>(field));
            float[] pixels = new float[LevelSize(level, 0x1000) * LevelSize(level, 0x1001)];
            glGetTexImage(OpenGL4NET.gl.TEXTURE_2D, level, OpenGL4NET.gl.RED, OpenGL4NET.gl.FLOAT, pixels);
            OpenGL4NET.gl.BindTexture(OpenGL4NET.gl.TEXTURE_2D, 0);
            return pixels;
        }

        public int TextureWidth(string field) { return Do(() => TextureWidthHere(field)); }

        int TextureWidthHere(string field)
        {
            OpenGL4NET.gl.BindTexture(OpenGL4NET.gl.TEXTURE_2D, Get<uint>(field));
            int width = LevelSize(0, 0x1000);
            OpenGL4NET.gl.BindTexture(OpenGL4NET.gl.TEXTURE_2D, 0);
            return width;
        }

        /// <summary>GL_TEXTURE_WIDTH (0x1000) or GL_TEXTURE_HEIGHT (0x1001) of the bound 2D texture.</summary>
        static int LevelSize(int level, uint pname)
        {
            int size;
            glGetTexLevelParameteriv(OpenGL4NET.gl.TEXTURE_2D, level, pname, out size);
            return size;
        }

        /// <summary>What the window shows.</summary>
        public int[,] Picture()
        {
            Size size = Do(() => ClientSize);
            return XWindow.Picture(Handle, size.Width, size.Height);
        }

        /// <summary>Sum of a pixel's red, green and blue.</summary>
        public static int Brightness(int[,] picture, int x, int y)
        {
            int pixel = picture[x, y];
            return (pixel >> 16) + ((pixel >> 8) & 0xFF) + (pixel & 0xFF);
        }

        /// <summary>
        /// From a test, ends the message loop without ending the process (closing would), so that
        /// the window's thread goes on to dispose it as Main does.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (InvokeRequired)
            {
                Do(Application.ExitThread);
                Assert.True(_thread.Join(10000));
                return;
            }
            Console.SetOut(_console);
            base.Dispose(disposing);
        }
    }
}
