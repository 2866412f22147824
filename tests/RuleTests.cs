/*
 * Checks the rules underneath the jobs, mostly on windows built by Constructed that never ran
 * Init, reaching private fields and methods through ProgramWindow.Field and Call. Covered are
 * keyframe search and interpolation, the box-height pulses, heightfield size rounding, quaternion
 * conversion and slerp, camera path reading and Bezier sampling, and Gaussian taps. The tests that
 * need a GL context start the full program with ProgramWindow.Start: shader compile errors,
 * program deletion, and a video that is too small or missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using LORRARO;
using OpenGL4NET;
using Xunit;

namespace Relief.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// A MainWindow as constructed, before Init; its finalizer is suppressed, since Dispose
        /// expects the programs that Init creates.
        /// </summary>
        static MainWindow Constructed()
        {
            MainWindow window = new MainWindow();
            GC.SuppressFinalize(window);
            return window;
        }

        [Fact]
        public void KeyframesAreFoundByBinarySearchAndInterpolated()
        {
            var keys = new[] { 1.0, 3.0, 5.0 };
            Func<double, double, int> compare = (a, b) => a.CompareTo(b);
            // BinarySearch returns the index of a match, or else the bitwise complement of the
            // insertion point: 4.0 belongs before index 2, giving ~2, and 6.0 falls past the end,
            // giving ~3.
            Assert.Equal(1, MainWindow.BinarySearch(keys, 3.0, compare));
            Assert.Equal(~0, MainWindow.BinarySearch(keys, 0.0, compare));
            Assert.Equal(~2, MainWindow.BinarySearch(keys, 4.0, compare));
            Assert.Equal(~3, MainWindow.BinarySearch(keys, 6.0, compare));
            // An empty array has insertion point 0, and ~0 is -1.
            Assert.Equal(-1, MainWindow.BinarySearch(new double[0], 1.0, compare));

            {
                MainWindow window = Constructed();
                object vignetting = ProgramWindow.Field("keyFramesVignetting").GetValue(window);
                // Interpolate holds the first value before the first key and the last value after
                // the last, returns a key's own value at its exact time, and blends between keys,
                // hence the 9-digit tolerance at 7 s.
                Assert.Equal(10.0, (double)ProgramWindow.Call(window, "Interpolate", vignetting, 0.0));
                Assert.Equal(0.6, (double)ProgramWindow.Call(window, "Interpolate", vignetting, 200.0));
                Assert.Equal(0.7, (double)ProgramWindow.Call(window, "Interpolate", vignetting, 48.0));
                Assert.Equal(5.5, (double)ProgramWindow.Call(window, "Interpolate", vignetting, 7.0), 9);
                Assert.Equal(0.525, (double)ProgramWindow.Call(window, "Interpolate", ProgramWindow.Field("keyFramesBrightness").GetValue(window), 7.5), 9);
            }
        }

        [Fact]
        public void InitKeysInsertsTheBoxHeightPulses()
        {
            {
                MainWindow window = Constructed();
                window.initKeys();
                var keys = (List<Tuple<double, double>>)ProgramWindow.Field("keyFramesBoxHeight").GetValue(window);
                // Three leading keys, 64 pulse keys and three trailing keys; there is no key at
                // 138 s, since the pulses end at 138.6 s.
                Assert.Equal(3 + 64 + 3, keys.Count);
                Assert.Equal(new[] { 0.0, 55.0, 60.0 }, keys.Take(3).Select(k => k.Item1));
                Assert.Equal(new[] { 141.0, 150.0, 150.1 }, keys.Skip(67).Select(k => k.Item1));
                Assert.DoesNotContain(keys, k => k.Item1 == 138.0);
                for (int i = 1; i < keys.Count; i++)
                    Assert.True(keys[i - 1].Item1 < keys[i].Item1);
                // The pulse times fit a 0.225 s step: 124.425 + 63 × 0.225 = 138.6.
                Assert.Equal(124.2 + 0.225, keys[3].Item1, 9);
                Assert.Equal(138.6, keys[66].Item1, 9);
                Assert.Equal(new[] { 5.0, 5.5, 5.0, 5.5 }, keys.Skip(3).Take(4).Select(k => k.Item2));
                Assert.Equal(5.0, keys[3 + 15].Item2);
                Assert.Equal(5.0, keys[66].Item2);
            }
        }

        [Theory]
        [InlineData(520, 520, 513)]
        [InlineData(1025, 2000, 513)]
        [InlineData(1100, 1026, 1025)]
        public void FindPo2MakesBothSizesAPowerOfTwoPlusOne(int x, int y, int size)
        {
            {
                MainWindow window = Constructed();
                // Both sizes are set directly, and FindPo2 rewrites them in place to one common
                // size.
                ProgramWindow.Field("_hfSizeX").SetValue(window, x);
                ProgramWindow.Field("_hfSizeY").SetValue(window, y);
                ProgramWindow.Call(window, "FindPo2");
                Assert.Equal(size, (int)ProgramWindow.Field("_hfSizeX").GetValue(window));
                Assert.Equal(size, (int)ProgramWindow.Field("_hfSizeY").GetValue(window));
            }
            // NextLowestPowerOf2 is strictly lower, so 512 gives 256 and 1 gives 0. The rows fit
            // this with the smaller side deciding: 1025 - 1 = 1024 drops to 512, giving 513, while
            // 1026 - 1 = 1025 drops to 1024, giving 1025.
            Assert.Equal(512, 519.NextLowestPowerOf2());
            Assert.Equal(256, 512.NextLowestPowerOf2());
            Assert.Equal(0, 1.NextLowestPowerOf2());
        }

        [Theory]
        [InlineData(30, 45, 10)]
        [InlineData(180, 0, 0)]
        [InlineData(0, 180, 0)]
        [InlineData(0, 0, 180)]
        public void QuaternionsRoundTripEveryBranch(float x, float y, float z)
        {
            // The matrix is rebuilt from the quaternion and compared entry by entry to 5 decimals,
            // which also holds if the quaternion comes back negated.
            Matrixf m = Matrixf.RotationZYX(x, y, z);
            Vector4f q = MainWindow.MatrixToQuaternion(m);
            Assert.Equal(1.0, Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w), 5);
            Matrixf back = MainWindow.QuaternionToMatrix(q);
            float[] a = { m.m11, m.m12, m.m13, m.m21, m.m22, m.m23, m.m31, m.m32, m.m33 };
            float[] b = { back.m11, back.m12, back.m13, back.m21, back.m22, back.m23, back.m31, back.m32, back.m33 };
            for (int i = 0; i < 9; i++)
                Assert.Equal(a[i], b[i], 5);
        }

        [Fact]
        public void SlerpSharesTheAngleAndKeepsEqualOrOppositeQuaternions()
        {
            {
                MainWindow window = Constructed();
                Vector4f identity = new Vector4f(0, 0, 0, 1);
                Vector4f quarter = new Vector4f(0, 0, (float)Math.Sin(Math.PI / 4), (float)Math.Cos(Math.PI / 4));
                // quarter has half-angle π/4, a 90° turn about z, so halfway is a 45° turn with
                // half-angle π/8.
                Vector4f half = window.Slerp(identity, quarter, 0.5f);
                Assert.Equal(Math.Sin(Math.PI / 8), half.z, 5);
                Assert.Equal(Math.Cos(Math.PI / 8), half.w, 5);
                Assert.Equal(quarter.z, window.Slerp(identity, quarter, 1f).z, 5);
                Assert.Equal(0f, window.Slerp(identity, quarter, 0f).z, 5);
                // Equal inputs come back unchanged, and (0, 0, 0, -1), the same rotation as
                // identity, gives identity.
                Assert.Equal(quarter, window.Slerp(quarter, quarter, 0.3f));
                Assert.Equal(identity, window.Slerp(identity, new Vector4f(0, 0, 0, -1), 0.3f));
                // -quarter is the same rotation as quarter, and a nearly opposite quaternion is nearly identity.
                Assert.Equal(Math.Sin(Math.PI / 8), window.Slerp(identity, new Vector4f(0, 0, -quarter.z, -quarter.w), 0.5f).z, 5);
                Assert.Equal(1.0, window.Slerp(identity, new Vector4f(0, 0, (float)Math.Sin(0.0005), -(float)Math.Cos(0.0005)), 0.5f).w, 5);
            }
        }

        [Fact]
        public void CameraPathIsReadAndFollowsTheBezierSegments()
        {
            // readCameraPath reads campath.xml from the current directory, so the test moves into
            // a fresh folder and writes a three-key path there.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "campath-" + Guid.NewGuid().ToString("N"))).FullName;
            Directory.SetCurrentDirectory(dir);
            File.WriteAllText("campath.xml", "<path><k><spline_keyframe_key_position x='1' y='2' z='3'/><spline_keyframe_tangent_position a='2' b='2' c='3'/></k>"
                + "<k><spline_keyframe_key_position x='5' y='2' z='3'/><spline_keyframe_tangent_position x='6' y='3' z='3'/></k>"
                + "<k><spline_keyframe_key_position x='5' y='6' z='7'/><spline_keyframe_tangent_position x='5' y='6' z='8'/></k></path>");
            {
                MainWindow window = Constructed();
                // The window is only constructed, so the lists that readCameraPath fills are put
                // into its fields here.
                ProgramWindow.Field("_camPathControlPoints").SetValue(window, new List<Vector3f>());
                ProgramWindow.Field("_camPathTangents").SetValue(window, new List<Vector3f>());
                ProgramWindow.Call(window, "readCameraPath");
                Assert.Equal(3, (int)ProgramWindow.Field("_camPathKeyframes").GetValue(window));
                // The first tangent uses attributes a, b and c instead of x, y and z, and still
                // reads as (2, 2, 3).
                Assert.Equal(new Vector3f(2, 2, 3), ((List<Vector3f>)ProgramWindow.Field("_camPathTangents").GetValue(window))[0]);

                // 147 s over two segments, shifted by 0.5 s: 0.5 s is the first key, 37.25 s the
                // middle of the first segment, 74 s the second key; beyond the end the last key.
                Assert.Equal(new Vector3f(2, 4, 6), (Vector3f)ProgramWindow.Call(window, "interpolateCameraPath", 0.5));
                // Inner points (2, 2, 3) and 2 * (5, 2, 3) - (6, 3, 3) = (4, 1, 3).
                Vector3f middle = (Vector3f)ProgramWindow.Call(window, "interpolateCameraPath", 37.25);
                // At the midpoint the cubic Bezier weights are 1, 3, 3, 1 over 8, and the path is
                // doubled: x = 2 × (1 + 6 + 12 + 5) / 8 = 6, y = 2 × (2 + 6 + 3 + 2) / 8 = 3.25.
                Assert.Equal(2 * (1 + 3 * 2 + 3 * 4 + 5) / 8.0, middle.x, 4);
                Assert.Equal(2 * (2 + 3 * 2 + 3 * 1 + 2) / 8.0, middle.y, 4);
                // The second key (5, 2, 3) doubled; past the end, the last key (5, 6, 7) doubled.
                Assert.Equal(new Vector3f(10, 4, 6), (Vector3f)ProgramWindow.Call(window, "interpolateCameraPath", 74.0));
                Assert.Equal(new Vector3f(10, 12, 14), (Vector3f)ProgramWindow.Call(window, "interpolateCameraPath", 200.0));
            }
        }

        [Fact]
        public void GaussianTapsFallOffAndSurviveAZeroSigma()
        {
            // GetUninitializedObject runs no constructor, so Gaussian is checked on its own.
            var blur = (GaussianBlurProgram)FormatterServices.GetUninitializedObject(typeof(GaussianBlurProgram));
            Assert.Equal(1f, blur.Gaussian(0, 3));
            // The taps follow exp(-x² / (2σ²)) without normalizing: x = 3, σ = 3 gives exp(-0.5),
            // and x = -6 gives 36 / 18 = 2, so exp(-2).
            Assert.Equal(Math.Exp(-0.5), blur.Gaussian(3, 3), 6);
            Assert.Equal(Math.Exp(-2), blur.Gaussian(-6, 3), 6);
            // A zero sigma gives 1 at the centre and 0 elsewhere.
            Assert.Equal(1f, blur.Gaussian(0, 0));
            Assert.Equal(0f, blur.Gaussian(2, 0));
        }

        /// <summary>
        /// Imported straight from libGL so the test can ask whether a program name still exists
        /// after Delete.
        /// </summary>
        [DllImport("libGL.so.1")] static extern bool glIsProgram(uint program);

        [Fact]
        public void ShaderProgramsReportCompileErrorsAndAreDeleted()
        {
            using (ProgramWindow window = ProgramWindow.Start())
            {
                // GL calls run on the window's thread, where the program does its own GL work, so
                // the whole block goes through Do.
                window.Do(() => {
                    ShaderProgram broken = new ShaderProgram("Broken", "#version 420 core\nvoid main() { gl_Position = missing; }", File.ReadAllText("Skybox.frag"));
                    // state is a set of flags, so the ERROR bit is masked out before it is
                    // compared.
                    Assert.Equal(ShaderState.ERROR, broken.state & ShaderState.ERROR);
                    Assert.StartsWith("PROGRAM Broken: ERROR", broken.log);

                    HeightfieldRaytraceProgram program = window.Raytrace;
                    Assert.True(glIsProgram(program.id));
                    program.Delete();
                    Assert.False(glIsProgram(program.id));
                });
                // The compile log also reaches the captured console, naming the stage and the
                // undefined identifier.
                Assert.Contains("SHADER Vertex: ERROR", window.Output);
                Assert.Contains("missing", window.Output);
            }
        }

        [Fact]
        public void AMissingVideoIsReportedAndTheClockRunsOn()
        {
            using (ProgramWindow window = ProgramWindow.Start("color=s=320x240:d=5"))
            {
                // A frame smaller than the heightfield is logged and dropped.
                window.Frames(0.5);
                Assert.Contains("ArgumentException", window.Output);
            }
            string dir = ProgramWindow.MakeWorkingFolder(null);
            // With demoFinal.avi deleted, the video source logs an error, yet 0.3 s of waiting
            // must still move the clock by 0.25 to 0.5 s.
            File.Delete(Path.Combine(dir, "demoFinal.avi"));
            using (ProgramWindow window = ProgramWindow.Start(null, dir))
            {
                Assert.Contains("VideoSourceError", window.Output);
                Assert.False(window.Video.IsRunning);
                double t = window.Time;
                window.Frames(0.3);
                Assert.InRange(window.Time - t, 0.25, 0.5);
            }
        }
    }
}
