/*
 * Runs the whole program in-process. ProgramWindow.Start moves into a fresh working folder,
 * redirects the console, runs Init and the message loop on a thread of its own, and waits until
 * the window is shown. Each using block then ends that loop and joins the thread. Tests move the
 * clock with SeekTo, Frames and FramesUntil, and send keys and mouse input on the window's thread
 * or through xdotool. They read results from private fields, GL textures and uniforms, the
 * captured console and a capture of the window. The working folder and console are process-wide,
 * so the assembly turns off parallel tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Relief.Tests
{
    /// <summary>One test a job of the program, each through the window as Main joins it.</summary>
    public class JobTests
    {
        [Fact]
        public void StartOpensTheWindowWithEveryProgramOkAndStartsTheVideo()
        {
            using (ProgramWindow window = ProgramWindow.Start())
            {
                string output = window.Output;
                Assert.StartsWith("LU Echtzeitgraphik 2014 - Relief", window.Text);
                Assert.Equal(new System.Drawing.Size(640, 480), window.ClientSize);
                Assert.NotNull(window.Icon);
                // The console must report an OpenGL 4.x core profile from Mesa; the dot is escaped
                // so that only a literal version number matches.
                Assert.Matches(@"4\.\d \(Core Profile\) Mesa", output);
                foreach (string program in new[] { "HeightfieldRaytrace", "MaxMipMap", "HeightfieldNormals", "GaussianBlur", "Skybox", "FilmGrain", "Vignetting" })
                    Assert.Contains("PROGRAM " + program + ": OK", output);
                // The count comes from the campath.xml that MakeWorkingFolder copies from the
                // build folder into the working folder.
                Assert.Equal(12, window.Get<int>("_camPathKeyframes"));
                Assert.True(window.Video.IsRunning);
                Assert.InRange(window.Time, 2.0, 3.0);
            }
        }

        /// <summary>
        /// The lavfi source is solid blue at 600 x 560, 25 frames a second for 200 s, and ffmpeg
        /// writes it as demoFinal.avi in the new working folder.
        /// </summary>
        [Fact]
        public void VideoFramesBecomeTheHeightfieldAndTheReliefIsShown()
        {
            // Blue lands in the red channel that the shaders read as height (the frame is BGR).
            using (ProgramWindow window = ProgramWindow.Start("color=c=blue:s=600x560:r=25:d=200"))
            {
                // SeekTo turns the target time into an offset from the current clock and passes it
                // to SkipAnimation on the window's thread.
                window.SeekTo(100);
                window.Frames(1.0);
                Assert.Contains("Copy Frame", window.Output);
                // ReadTexture sizes its array from the level's GL width and height, so the length
                // gives the heightfield size: a 600 x 560 frame becomes 513 x 513.
                float[] heights = window.ReadTexture("_textureHeightField");
                Assert.Equal(513 * 513, heights.Length);
                Assert.InRange(heights[0], 0.95f, 1.0f);
                Assert.InRange(heights[heights.Length - 1], 0.95f, 1.0f);
                // Level 8 of a 512-wide max-mipmap is 512 >> 8 = 2 texels wide, and its first
                // texel still holds the maximum height.
                Assert.InRange(window.ReadTexture("_textureMaxMipMap", 8)[0], 0.95f, 1.0f);
                // keyFramesBoxHeight holds (time, value) pairs; the last key before 100 s is the
                // box height that the zScale below is derived from.
                Assert.Equal(5.0, window.Get<System.Collections.Generic.List<Tuple<double, double>>>("keyFramesBoxHeight").Last(k => k.Item1 < 100).Item2);
                // The 4 x 5 x 4 box (offset by -0.5) gives sqrt(2048^2 + 2560^2) / 4 for the 512 x 512 max-mipmap.
                Assert.InRange(window.RaytraceUniform(window.Raytrace.zScaleLoc), 819.0f, 820.2f);
                // Lit relief in the middle, vignetting darkens the corners.
                int[,] picture = window.Picture();
                // Brightness sums red, green and blue, from 0 to 765; (320, 240) is the centre of
                // the 640 x 480 client area.
                Assert.True(ProgramWindow.Brightness(picture, 320, 240) > 60);
                Assert.True(ProgramWindow.Brightness(picture, 1, 1) < ProgramWindow.Brightness(picture, 320, 240));
            }
        }

        [Fact]
        public void CreditsTakeOverAt150Seconds()
        {
            using (ProgramWindow window = ProgramWindow.Start())
            {
                // After the seek to 149.5 s the clock is already past 148.5 s, so FramesUntil only
                // adds its 0.2 s of frames and the checks run just before 150 s.
                window.SeekTo(149.5);
                window.FramesUntil(148.5);
                Assert.False(window.Get<bool>("_doVideo"));
                Assert.False(window.Get<bool>("_doSkybox"));
                Assert.False(window.Get<bool>("_creditsSet"));
                // Polls the clock every 10 ms, for at most 20 s, until it passes 150.5 s, then
                // lets 0.2 s more pass.
                window.FramesUntil(150.5);
                Assert.True(window.Get<bool>("_creditsSet"));
                Assert.Equal(0, window.Get<int>("_minLevel"));
                Assert.True(window.Raytrace.VisBorders);
                Assert.Equal(5.8f, window.OrbitCamDist);
                // The blank credits bitmap has replaced the grey video frame.
                Assert.Equal(0f, window.ReadTexture("_textureHeightField").Max());
            }
        }

        [Fact]
        public void SphereFinaleAfter178Seconds()
        {
            using (ProgramWindow window = ProgramWindow.Start())
            {
                window.SeekTo(177.6);
                window.FramesUntil(178.3);
                Assert.False(window.Video.IsRunning);
                Assert.Equal(10f, window.OrbitCamDist);
                Assert.Equal(-1, window.Get<int>("_minLevel"));
                Assert.Equal(2, window.Raytrace.LightCount);
                float[] heights = window.ReadTexture("_textureHeightField");
                // Index 256 * 513 + 256 is the centre texel of the 513 x 513 heightfield: the
                // centre is near full height while the corner is zero.
                Assert.InRange(heights[256 * 513 + 256], 0.99f, 1.0f);
                Assert.Equal(0f, heights[0]);
                // The clock keeps running with the video stopped: 0.5 s of waiting must move it by
                // 0.4 to 0.7 s.
                double t = window.Time;
                window.Frames(0.5);
                Assert.InRange(window.Time - t, 0.4, 0.7);
            }
        }

        [Fact]
        public void ArrowKeysSeekAndSpacePauses()
        {
            using (ProgramWindow window = ProgramWindow.Start())
            {
                // Each pair is a key, with Control added by bitwise or, and the expected jump in
                // seconds: 5, 30, -5 and -30.
                foreach (var seek in new[] { Tuple.Create(Keys.Right, 5), Tuple.Create(Keys.Right | Keys.Control, 30), Tuple.Create(Keys.Left, -5), Tuple.Create(Keys.Left | Keys.Control, -30) })
                {
                    // Both clock reads and the key press run inside one Invoke on the window's
                    // thread, so no frame can move the clock in between, and the range allows only
                    // 0.01 s less or 0.05 s more.
                    double jump = window.Do(() => {
                        double before = window.Time;
                        window.Key(seek.Item1);
                        return window.Time - before;
                    });
                    Assert.InRange(jump, seek.Item2 - 0.01, seek.Item2 + 0.05);
                }
                window.Frames(0.5);
                Assert.InRange(window.Video.SampleTime, window.Time - 0.2, window.Time + 0.1);

                // Pausing freezes the clock exactly, so Time is compared with Equal; the second
                // Space resumes it.
                window.Key(Keys.Space);
                double t = window.Time;
                window.Frames(0.5);
                Assert.Equal(t, window.Time);
                window.Key(Keys.Space);
                window.Frames(0.5);
                Assert.InRange(window.Time - t, 0.4, 0.7);
            }
        }

        [Fact]
        public void PlusMinusAndBShowTheMaxMipMapLevels()
        {
            using (ProgramWindow window = ProgramWindow.Start())
            {
                window.SeekTo(100);
                window.Frames(0.5);
                int[,] relief = window.Picture();
                // Twelve presses are more than the range holds, so the level stops at 8.
                for (int i = 0; i < 12; i++)
                    window.Key(Keys.Oemplus);
                Assert.Equal(8, window.Get<int>("_minLevel"));
                // Keypad Subtract and OemMinus both lower the level: 8 - 3 = 5.
                window.Key(Keys.Subtract);
                window.Key(Keys.OemMinus);
                window.Key(Keys.Subtract);
                Assert.Equal(5, window.Get<int>("_minLevel"));
                string output = window.Output;
                // Each change prints minLevel, so the log shows the climb through 0 up to 8 and
                // never a 9.
                Assert.Contains("minLevel = 0", output);
                Assert.Contains("minLevel = 8", output);
                Assert.DoesNotContain("minLevel = 9", output);
                window.Frames(0.5);
                // Arrays are compared element by element, so one changed pixel is enough to tell
                // the pictures apart.
                Assert.NotEqual(relief, window.Picture());

                Assert.True(window.Raytrace.VisBorders);
                window.Key(Keys.B);
                Assert.False(window.Raytrace.VisBorders);
                // Twelve presses down stop at -1, the lower end of the level range.
                for (int i = 0; i < 12; i++)
                    window.Key(Keys.Subtract);
                Assert.Equal(-1, window.Get<int>("_minLevel"));
            }
        }
    
        [Fact]
        public void MouseDragRotatesAndEasesBackWheelAndRightDragZoom()
        {
            using (ProgramWindow window = ProgramWindow.Start())
            {
                // xdotool takes the window id as a decimal number, so the handle is printed from
                // its Int64 value.
                string id = window.Handle.ToInt64().ToString();
                // A left-button drag from (300, 200) to (400, 300), held 0.1 s before release,
                // goes through the X server into the window's message loop.
                ProgramWindow.Run("xdotool", "mousemove --window " + id + " 300 200 mousedown 1 mousemove --window " + id + " 400 300 sleep 0.1 mouseup 1");
                // The input arrives asynchronously, so Eventually polls until m11 of the rotation
                // has moved away from 1.
                Assert.True(Eventually(() => window.OrbitCamRot.m11 < 0.99f));
                window.Frames(1.0);
                Assert.False(window.Get<bool>("_dragging"));
                Assert.InRange(window.OrbitCamRot.m11, 0.999f, 1.0f);

                // A right-button drag of 50 pixels down and to the right zooms out: distance 10
                // becomes 11.0 to 11.1.
                ProgramWindow.Run("xdotool", "mousemove --window " + id + " 300 200 mousedown 3 mousemove --window " + id + " 350 250 sleep 0.1 mouseup 3");
                Assert.True(Eventually(() => window.OrbitCamDist != 10));
                Assert.InRange(window.OrbitCamDist, 10 * 1.10f, 10 * 1.11f);
                float dist = window.OrbitCamDist;
                // One wheel notch (delta 120) goes straight to the base handler on the window's
                // thread and cuts the distance to 88–89 % of what it was.
                window.OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 300, 200, 120));
                Assert.InRange(window.OrbitCamDist, dist * 0.88f, dist * 0.89f);
            }
        }

        /// <summary>
        /// Polls every 10 ms for up to 5 s and then checks the condition once more, so a success
        /// right at the deadline still counts.
        /// </summary>
        static bool Eventually(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < 5)
                System.Threading.Thread.Sleep(10);
            return condition();
        }

        [Fact]
        public void AltEnterTogglesFullScreenAndResizeRebuildsTheTargets()
        {
            // Maximizing is the window manager's work.
            using (Process windowManager = Process.Start("openbox"))
            using (ProgramWindow window = ProgramWindow.Start())
            {
                // Alt+Enter is sent as Return with the Alt modifier; after 0.5 s the film-grain
                // target must have been rebuilt at the maximized width.
                window.Key(Keys.Return | Keys.Alt);
                window.Frames(0.5);
                Assert.Equal(FormBorderStyle.None, window.FormBorderStyle);
                Assert.Equal(FormWindowState.Maximized, window.WindowState);
                Assert.Equal(window.ClientSize.Width, window.TextureWidth("_textureRenderToFilmGrain"));
                window.Key(Keys.Return | Keys.Alt);
                window.Frames(0.5);
                Assert.Equal(FormBorderStyle.Sizable, window.FormBorderStyle);
                Assert.Equal(FormWindowState.Normal, window.WindowState);

                window.Do(() => window.ClientSize = new System.Drawing.Size(800, 500));
                window.SeekTo(100);
                window.Frames(0.5);
                Assert.Equal(800, window.TextureWidth("_textureRenderToFilmGrain"));
                Assert.Equal(800, window.TextureWidth("_textureVignetting"));
                int[,] picture = window.Picture();
                Assert.True(ProgramWindow.Brightness(picture, 400, 250) > 60);
                Assert.True(ProgramWindow.Brightness(picture, 799, 499) > 0);
                windowManager.Kill();
            }
        }

        /// <summary>
        /// Runs twice: once sending Escape through xdotool and once closing the X window through
        /// XWindow.Close.
        /// </summary>
        [Theory]
        [InlineData("key Escape")]
        [InlineData("close")]
        public void EscapeOrClosingEndsTheProcess(string how)
        {
            // Uses a separate mono process running a copy of Relief.exe, because the in-process
            // window ends only its message loop and an exit code is needed here.
            string dir = ProgramWindow.MakeWorkingFolder(null);
            File.Copy(Path.Combine(ProgramWindow.BinDir, "Relief.exe"), Path.Combine(dir, "Relief.exe"));
            ProcessStartInfo info = new ProcessStartInfo("mono", "Relief.exe") { UseShellExecute = false, WorkingDirectory = dir, RedirectStandardOutput = true };
            using (Process program = Process.Start(info))
            {
                string output = "";
                // Keeps only lines that start with PROGRAM; they arrive on a reader thread once
                // BeginOutputReadLine starts it.
                program.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("PROGRAM")) output += e.Data; };
                program.BeginOutputReadLine();
                string window = "";
                // Searches for the window by title every 100 ms, up to 100 times (about 10 s);
                // Capture returns an empty string while nothing matches.
                for (int i = 0; i < 100 && window == ""; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    window = Capture("xdotool", "search --name \"LU Echtzeitgraphik\"");
                }
                Assert.NotEqual("", window);
                System.Threading.Thread.Sleep(1000);
                if (how == "close")
                    XWindow.Close(long.Parse(window.Split('\n')[0]));
                else
                    ProgramWindow.Run("xdotool", "windowfocus --sync " + window.Split('\n')[0] + " " + how);
                // The process must exit within 10 s with code 0, after logging the Vignetting
                // program as OK.
                Assert.True(program.WaitForExit(10000));
                Assert.Equal(0, program.ExitCode);
                Assert.Contains("PROGRAM Vignetting: OK", output);
            }
        }

        static string Capture(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                // All output is read before WaitForExit, so a full pipe cannot stall the child;
                // Trim drops the trailing newline.
                string text = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return text;
            }
        }
    }
}
