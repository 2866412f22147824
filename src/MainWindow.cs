/*
 * Plays a timed demo that raytraces a heightfield box in OpenGL, fed by video frames, a scrolling
 * credits bitmap or a computed sphere. Init creates the 4.2 core context, the shader programs, the
 * textures, the framebuffers, the video source and the camera path. Window message 0x0F runs
 * Render, which reads the time from the video position or the wall clock. UpdateParams then sets
 * the shader parameters from keyframe tables. The heightfield is refilled, and PrepareHeightfield
 * rebuilds the normals and the max-mip pyramid. Render then draws the skybox and the raytraced box
 * and applies film grain and vignetting. The video thread hands frames to Render through
 * _videoSourceNewBitmap under _frameLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using OpenGL4NET;
using LORRARO.Properties;
using System.Windows.Forms;
using Bitmap = System.Drawing.Bitmap;
using System.ComponentModel;

using AForge.Video.DirectShow;
using AForge.Video;
using System.IO;

namespace LORRARO {
    public partial class MainWindow : Form {
        /// <summary>
        /// Base time for animation in seconds.
        /// </summary>
        private const double _startTime = 2;
        /// <summary>
        /// Heightfield size in texels; FindPo2 makes both values equal to a power of two plus one,
        /// which is 513 for the sizes set in Init.
        /// </summary>
        private int _hfSizeX, _hfSizeY;
        /// <summary>
        /// Rendering context
        /// </summary>
        private RenderingContext _rc;

        // various shaders
        private HeightfieldRaytraceProgram _progHFRT;
        private MaxMipMapProgram _progMaxMipMap;
        private HeightfieldNormalsProgram _progHeightfieldNormals;
        private GaussianBlurProgram _progGaussianBlur;
        private SkyboxProgram _progSkybox;
        private FilmGrainProgram _progFilmGrain;
        private VignettingProgram _progVignetting;

        /// <summary>
        /// Passed to the raytracer: -1 by default, set to 0 when the credits start, back to -1 at
        /// 178 s, and stepped by the +/- keys between -1 and _maxMipLevel.
        /// </summary>
        private int _minLevel = -1;
        /// <summary>
        /// When true, the scene is rendered into _textureRenderToFilmGrain and goes through grain
        /// and vignetting; when false, it goes straight to the default framebuffer.
        /// </summary>
        private bool _postFXActivated = true;
        /// <summary>
        /// Base of the wall-clock time that GetTime uses whenever the video source is not running.
        /// </summary>
        private DateTime _videoStartTime = DateTime.Now;
        private Matrixf _projection, _modelMatrix;
        /// <summary>
        /// Eye position in the heightfield's model space, with x and y in texels and z left in box
        /// units; Render recomputes it each frame.
        /// </summary>
        private Vector3f _eyePosMs;
        private Matrixf _cameraMatrix;
        private float _movementSpeed, _rotationSpeed;
        private AABox _aabox;
        private SSQuad _ssquad;
        private AABox _skybox;
        private uint _textureSkybox;
        private uint _textureHeightField, _textureMaxMipMap,
            _textureHeightfieldNormals, _textureHeightfieldTmp;
        private uint _maxMipMapFramebuffer,
            _heightfieldNormalsFramebuffer, _gaussianBlur1Framebuffer, _gaussianBlur2Framebuffer;
        /// <summary>
        /// One less than the number of halving passes in CreateMaxMipMap; it also caps _minLevel.
        /// </summary>
        private byte _maxMipLevel;
        private uint _grainFramebuffer;
        /// <summary>
        /// The grain framebuffer writes the scene into _textureRenderToFilmGrain, and the film
        /// grain pass writes into _textureVignetting through the vignetting framebuffer.
        /// </summary>
        private uint _textureRenderToFilmGrain, _textureFilmGrain, _vignettingFramebuffer, _textureVignetting;

        // values for cameraPath
        private List<Vector3f> _camPathControlPoints, _camPathTangents;
        /// <summary>
        /// Number of control points read from the camera path; interpolateCameraPath spreads them
        /// evenly over _demoTotalTime.
        /// </summary>
        private int _camPathKeyframes;

        private Bitmap _creditsBmp;

        /// <summary>
        /// Length in ms over which the camera path runs; only interpolateCameraPath uses it.
        /// </summary>
        private int _demoTotalTime = 147000; //ms

        private FileVideoSource _videoSource;
        private Bitmap _videoSourceNewBitmap;
        /// <summary>
        /// Guards _videoSourceNewBitmap, which the video thread writes and CopyVideoFrame takes.
        /// </summary>
        private object _frameLock = new object();

        /// <summary>
        /// _exiting makes Render return at once; _ignoreFrames makes a waiting NewFrame handler
        /// give up its frame.
        /// </summary>
        private bool _exiting, _ignoreFrames;

        /// <summary>
        /// Every table holds (time in seconds, value) pairs that Interpolate searches by time and
        /// blends linearly. Close pairs such as 150.0 and 150.1 give near-instant jumps. This table
        /// scales the brightness flicker noiseVar in UpdateParams.
        /// </summary>
        private Tuple<double, double>[] keyFramesBrightnessVar = {
            Tuple.Create(4.5, 1.0),
            Tuple.Create(40.0, 1.0),
            Tuple.Create(48.0, 0.2),
            Tuple.Create(55.0, 0.2),
            Tuple.Create(56.0, 2.0),
            Tuple.Create(58.0, 2.0),
            Tuple.Create(60.0, 0.2),
            Tuple.Create(138.0, 0.2),
            Tuple.Create(144.0, 1.0),
            Tuple.Create(150.0, 1.0),
            Tuple.Create(150.1, 0.2),
            Tuple.Create(177.99, 1.0),
            Tuple.Create(178.0, 0.0),
        };
        /// <summary>
        /// Base brightness handed to the film grain program after the flicker is applied; 0 fades
        /// to black, as around 147.7 to 150 s.
        /// </summary>
        private Tuple<double, double>[] keyFramesBrightness = {
            Tuple.Create(4.5, 0.0),
            Tuple.Create(5.5, 0.05),
            Tuple.Create(9.5, 1.0),
            Tuple.Create(55.0, 1.0),
            Tuple.Create(56.0, 2.0),
            Tuple.Create(58.0, 2.0),
            Tuple.Create(60.0, 1.0),
            Tuple.Create(146.0, 1.0),
            Tuple.Create(147.7, 0.0),
            Tuple.Create(150.0, 0.0),
            Tuple.Create(152.0, 1.0),
            Tuple.Create(174.5, 1.0),
            Tuple.Create(176.5, 0.0),
            Tuple.Create(178.0, 0.0),
            Tuple.Create(181.5, 0.9)
        };
        /// <summary>
        /// Vignetting scale handed to HScale after the flicker; the large values near 150 s go with
        /// the cut into the credits.
        /// </summary>
        private Tuple<double, double>[] keyFramesVignetting = {
            Tuple.Create(4.5, 10.0),
            Tuple.Create(9.5, 1.0),
            Tuple.Create(40.0, 1.0),
            Tuple.Create(48.0, 0.7),
            Tuple.Create(55.0, 0.7),
            Tuple.Create(56.0, 1.0),
            Tuple.Create(58.0, 1.0),
            Tuple.Create(60.0, 0.7),
            Tuple.Create(143.0, 0.7),
            Tuple.Create(147.0, 10.0),
            Tuple.Create(147.7, 20.0),
            Tuple.Create(150.0, 1000.0),
            Tuple.Create(150.1, 0.6)
        };
        /// <summary>
        /// Film grain saturation: 0 until 40 s, rising to 0.9 by 48 s, and 1.0 from 150.1 s.
        /// </summary>
        private Tuple<double, double>[] keyFramesSaturation = {
            Tuple.Create(4.5, 0.0),
            Tuple.Create(40.0, 0.0),
            Tuple.Create(48.0, 0.9),
            Tuple.Create(138.0, 0.9),
            Tuple.Create(144.0, 0.0),
            Tuple.Create(150.0, 0.0),
            Tuple.Create(150.1, 1.0),
        };
        /// <summary>
        /// Film grain strength, with short peaks of 2.0 between 56 and 58 s, as in the brightness
        /// table.
        /// </summary>
        private Tuple<double, double>[] keyFramesGrain = {
            Tuple.Create(4.5, 1.0),
            Tuple.Create(40.0, 1.0),
            Tuple.Create(48.0, 0.1),
            Tuple.Create(55.0, 0.1),
            Tuple.Create(56.0, 2.0),
            Tuple.Create(58.0, 2.0),
            Tuple.Create(60.0, 0.1),
            Tuple.Create(138.0, 0.1),
            Tuple.Create(144.0, 1.0),
            Tuple.Create(150.0, 1.0),
            Tuple.Create(150.1, 0.1),
        };
        /// <summary>
        /// Ambient colour factor, multiplied by (1.1, 1, 1) for a slightly red tint.
        /// </summary>
        private Tuple<double, double>[] keyFramesAmbient = {
            Tuple.Create(55.0, 0.0),
            Tuple.Create(56.0, 1.0),
            Tuple.Create(58.0, 1.0),
            Tuple.Create(60.0, 0.1),
            Tuple.Create(150.0, 0.1),
            Tuple.Create(150.1, 0.5),
            Tuple.Create(178.0, 0.5),
            Tuple.Create(178.01, 0.2),
        };
        /// <summary>
        /// Weight of the height-based colouring in the raytracer; it switches to 1.0 for the
        /// credits and 0.3 at the sphere.
        /// </summary>
        private Tuple<double, double>[] keyFramesColorFromHeight = {
            Tuple.Create(53.0, 0.0),
            Tuple.Create(55.0, 2.5),
            Tuple.Create(150.0, 2.5),
            Tuple.Create(150.1, 1.0),
            Tuple.Create(178.0, 1.0),
            Tuple.Create(178.01, 0.3),
        };
        /// <summary>
        /// Grey level of the base colour, applied equally to all three channels.
        /// </summary>
        private Tuple<double, double>[] keyFramesColorBase = {
            Tuple.Create(53.0, 1.0),
            Tuple.Create(55.0, 0.5),
            Tuple.Create(150.0, 0.5),
            Tuple.Create(150.1, 0.0),
            Tuple.Create(178.0, 0.0),
            Tuple.Create(178.01, 0.5),
        };
        /// <summary>
        /// Diffuse and specular strength of the first light; the two tables move against each other
        /// as the scene changes.
        /// </summary>
        private Tuple<double, double>[] keyFramesDiffuse = {
            Tuple.Create(55.0, 0.1),
            Tuple.Create(60.0, 0.4),
            Tuple.Create(150.0, 0.4),
            Tuple.Create(150.1, 1.0),
            Tuple.Create(178.0, 1.0),
            Tuple.Create(178.01, 0.6),
        };
        private Tuple<double, double>[] keyFramesSpecular = {
            Tuple.Create(55.0, 0.6),
            Tuple.Create(60.0, 0.3),
            Tuple.Create(150.0, 0.3),
            Tuple.Create(150.1, 0.0),
            Tuple.Create(178.0, 0.0),
            Tuple.Create(178.01, 0.2),
        };
        /// <summary>
        /// Reflection strength, kept at 0 outside the 92 to 140 s stretch except for a small value
        /// at the sphere.
        /// </summary>
        private Tuple<double, double>[] keyFramesReflect = {
            Tuple.Create(92.0, 0.0),
            Tuple.Create(97.0, 0.5),
            Tuple.Create(121.5, 0.5),
            Tuple.Create(125.0, 0.3),
            Tuple.Create(138.0, 0.3),
            Tuple.Create(140.0, 0.0),
            Tuple.Create(150.0, 0.0),
            Tuple.Create(150.1, 0.0),
            Tuple.Create(178.0, 0.0),
            Tuple.Create(178.01, 0.1),
        };
        /// <summary>
        /// Blur of the reflections, at 3.0 from 125 s until the credits.
        /// </summary>
        private Tuple<double, double>[] keyFramesReflectBlur = {
            Tuple.Create(121.5, 0.0),
            Tuple.Create(125.0, 3.0),
            Tuple.Create(150.0, 3.0),
            Tuple.Create(150.1, 0.0),
            Tuple.Create(178.0, 0.0),
            Tuple.Create(178.01, 0.0),
        };
        /// <summary>
        /// Scroll offset of the credits in bitmap rows, rising from 0 to 1687 between 150 and
        /// 177.98 s. Render treats any nonzero value as credits mode.
        /// </summary>
        private Tuple<double, double>[] keyFramesCredits = {
            Tuple.Create(150.0, 0.0),
            Tuple.Create(177.98, 1687.0),
            Tuple.Create(177.99, 0.0),
        };
        /// <summary>
        /// Both are recomputed every frame as t &lt; 148, so seeking back before 148 s turns the
        /// video and the skybox on again.
        /// </summary>
        bool _doVideo = true;
        bool _doSkybox = true;
        /// <summary>
        /// Source for keyFramesBoxHeight: initKeys keeps only the entries before 124.2 s and after
        /// 138.6 s.
        /// </summary>
        private Tuple<double, double>[] keyFramesBoxHeightBase = {
			Tuple.Create(  0.0, 9.0),
            Tuple.Create( 55.0, 9.0),
            Tuple.Create( 60.0, 5.0),
            Tuple.Create(138.0, 5.0),
            Tuple.Create(141.0, 9.0),
            Tuple.Create(150.0, 9.0),
            Tuple.Create(150.1, 4.0),
        };
        /// <summary>
        /// Height offset and scale passed to the raytracer, with a dip between 80 and 90 s and
        /// different values for the credits.
        /// </summary>
        private Tuple<double, double>[] keyFramesHeightfieldOffset = {
            Tuple.Create(  0.0, 0.25),
            Tuple.Create( 80.0, 0.25),
            Tuple.Create( 80.1, 0.25),
            Tuple.Create( 85.0, 0.25),
            Tuple.Create(150.0, 0.25),
            Tuple.Create(150.1, 0.98),
            Tuple.Create(178.0, 0.98),
            Tuple.Create(178.01, 0.25),
            Tuple.Create(178.0, 0.25),
            Tuple.Create(178.01, 0.5),
        };
        private Tuple<double, double>[] keyFramesHeightfieldScale = {
            Tuple.Create(  0.0, 0.75),
            Tuple.Create( 80.0, 0.75),
            Tuple.Create( 80.1, 0.4),
            Tuple.Create( 85.0, 0.4),
            Tuple.Create( 90.0, 0.75),
            Tuple.Create(150.0, 0.75),
            Tuple.Create(150.1, 0.02),
            Tuple.Create(178.0, 0.02),
            Tuple.Create(178.01, 0.75),
            Tuple.Create(178.0, 0.75),
            Tuple.Create(178.01, 0.5),
        };

        /// <summary>
        /// The list with the keyframes for the height of the heightfield box.
        /// (Tuples of time and height-level)
        /// </summary>
        List<Tuple<double, double>> keyFramesBoxHeight;
        /// <summary>
        /// Time of the previous frame. UpdateParams checks oldT &lt;= x &lt; t so that each event
        /// at 150 s and 178 s runs once, when time passes it going forward, including by a seek.
        /// </summary>
        double oldT;

        /// <summary>
        /// True once the credits part of the demo has started
        /// </summary>
        bool _creditsSet;
        /// <summary>
        /// Y-position of credits
        /// </summary>
        float _creditsPos;
        bool _sphereSet;
        /// <summary>
        /// Time of the last frame, used to clamp the step that drives the camera's return slerp.
        /// </summary>
        double _lastRenderTime;

        /// <summary>
        /// Example: 520 × 520 gives 519, NextLowestPowerOf2(519) is 512, and the size becomes 513,
        /// so the max-mip base of size − 1 is 512. If the minimum minus one is already a power of
        /// two, the size halves: 513 gives 512, then 256, then 257.
        /// </summary>
        void FindPo2() {
            int size = Math.Min(_hfSizeX, _hfSizeY) - 1; //-1 to avoid cases like 1025 which have too less space for maxmip-calculation...
            size = size.NextLowestPowerOf2();
            _hfSizeX = _hfSizeY = size + 1;
        }

        /// <summary>
        /// Creates the GL context before any gl call, so every other step here depends on it. It
        /// returns true in every case shown, and Main only runs the message loop after it.
        /// </summary>
        public bool Init() {
            ClientSize = new System.Drawing.Size(640, 480);
            Icon = Resources.TU_Signet;
            this.Name = "MainWindow";
            this.Text = "LU Echtzeitgraphik 2014 - Relief  (Alt-Enter=Fullscreen, Esc=Exit, Space=Pause, (Ctrl) Left/Right=Seek, Mouse-Drag=View, +/-/B = view MaxMipMap)";
            StartPosition = FormStartPosition.CenterScreen;

            // keyFramesBoxHeight must exist before the first UpdateParams reads it.
            initKeys();
            OrbitCamReset();

            _cameraMatrix = Matrixf.Identity;
            _cameraMatrix.Translate(0f, 0f, -2f);
            _movementSpeed = 0.5f;
            _rotationSpeed = 10f;

            DoubleBuffered = true;

            Resize += new EventHandler(WindowResize);

            // create rendering context from form-handle
            _rc = RenderingContext.CreateContext(this, new RenderingContextSetting { majorVersion = 4, minorVersion = 2, profile = RenderingContextSetting.ProfileEnum.Core, context = RenderingContextSetting.ContextEnum.ForwardCompatible });
            // Clears any error flag left pending by context creation, so later error checks start
            // clean.
            gl.GetError();
            string versionstring = Marshal.PtrToStringAnsi(gl.GetString(gl.VERSION));
            string vendorstring = Marshal.PtrToStringAnsi(gl.GetString(gl.VENDOR));
            string rendererstring = Marshal.PtrToStringAnsi(gl.GetString(gl.RENDERER));
            Console.WriteLine(versionstring + " - " + vendorstring + " - " + rendererstring);

            // The programs are built only after the context exists, since they need a current GL
            // context.
            _progHFRT = new HeightfieldRaytraceProgram();
            _progMaxMipMap = new MaxMipMapProgram();
            _progHeightfieldNormals = new HeightfieldNormalsProgram();
            _progGaussianBlur = new GaussianBlurProgram();
            _progSkybox = new SkyboxProgram();
            _progFilmGrain = new FilmGrainProgram();
            _progVignetting = new VignettingProgram();

            // The unit box is the proxy geometry the raytracer draws. The skybox reaches ±500,
            // inside the 2000 far plane set in WindowResize.
            _aabox = new AABox(new Vector3f(0, 0, 0), new Vector3f(1, 1, 1));
            _ssquad = new SSQuad();
            _skybox = new AABox(new Vector3f(-500, -500, -500), new Vector3f(500, 500, 500));

            // Kept for the process lifetime; Render locks windows of it while in credits mode.
            _creditsBmp = new Bitmap("credits.tif");

            _textureHeightField = gl.GenTexture();
            gl.BindTexture(gl.TEXTURE_2D, _textureHeightField);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, gl.CLAMP_TO_EDGE);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, gl.CLAMP_TO_EDGE);

            //video from file
            _videoSource = new FileVideoSource("demoFinal.avi");
            _videoSource.NewFrame += new NewFrameEventHandler(videoSource_NewFrame);
            _videoSource.PlayingFinished += new PlayingFinishedEventHandler(_videoSource_PlayingFinished);
            _videoSource.VideoSourceError += new VideoSourceErrorEventHandler(_videoSource_VideoSourceError);
            _videoSource.PreventFreezing = true;
            _videoSource.StartTime = (long)(_startTime * 1000 * 1000 * 10); //In 100ns

            // FindPo2 reduces these to 513.
            _hfSizeX = 520;
            _hfSizeY = 520;

            FindPo2();
            // Storage only, with no data; CopyVideoFrame, the credits upload and SetSphere fill it
            // with TexSubImage2D.
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGB32F, _hfSizeX, _hfSizeY, 0, gl.RGB, gl.UNSIGNED_BYTE, IntPtr.Zero);

            _textureMaxMipMap = gl.GenTexture();
            gl.BindTexture(gl.TEXTURE_2D, _textureMaxMipMap);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.NEAREST); //nearest for preattentive space-leap during traversal
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.NEAREST);
            // One texel smaller than the heightfield, so for 513 the base is 512 × 512.
            // GenerateMipmap only allocates the levels that CreateMaxMipMap later renders into.
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.R32F, _hfSizeX - 1, _hfSizeY - 1, 0, gl.RED, gl.FLOAT, IntPtr.Zero);
            //1. texel in texture is accumulated max of first 3x3 block of source heightfield, ancestor of 2.texel is max of next 3x3 block, etc.
            //border: use hfSize-1 * hfSize-1 to avoid underlappend blocks like last 2x2 in 6x6 field --> ugly...
            gl.GenerateMipmap(gl.TEXTURE_2D);


            // The normals texture is also the output of the blur in PrepareHeightfield, so it must
            // match the heightfield size.
            _textureHeightfieldNormals = gl.GenTexture();
            gl.BindTexture(gl.TEXTURE_2D, _textureHeightfieldNormals);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, gl.CLAMP_TO_EDGE);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, gl.CLAMP_TO_EDGE);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGBA32F, _hfSizeX, _hfSizeY, 0, gl.RGBA, gl.FLOAT, IntPtr.Zero);

            // Holds the horizontal blur pass between GaussianBlur's two passes.
            _textureHeightfieldTmp = gl.GenTexture();
            gl.BindTexture(gl.TEXTURE_2D, _textureHeightfieldTmp);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, gl.CLAMP_TO_EDGE);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, gl.CLAMP_TO_EDGE);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGBA32F, _hfSizeX, _hfSizeY, 0, gl.RGBA, gl.FLOAT, IntPtr.Zero);


            // Mipmaps are generated after all six faces are loaded, so LINEAR_MIPMAP_LINEAR has
            // complete levels to sample.
            _textureSkybox = gl.GenTexture();
            gl.BindTexture(gl.TEXTURE_CUBE_MAP, _textureSkybox);
            gl.TexImage2D(gl.TEXTURE_CUBE_MAP_POSITIVE_X, 0, "sb_right.png");
            gl.TexImage2D(gl.TEXTURE_CUBE_MAP_NEGATIVE_X, 0, "sb_left.png");
            gl.TexImage2D(gl.TEXTURE_CUBE_MAP_POSITIVE_Y, 0, "sb_top.png");
            gl.TexImage2D(gl.TEXTURE_CUBE_MAP_NEGATIVE_Y, 0, "sb_bottom.png");
            gl.TexImage2D(gl.TEXTURE_CUBE_MAP_POSITIVE_Z, 0, "sb_front.png");
            gl.TexImage2D(gl.TEXTURE_CUBE_MAP_NEGATIVE_Z, 0, "sb_back.png");
            gl.TexParameteri(gl.TEXTURE_CUBE_MAP, gl.TEXTURE_MIN_FILTER, gl.LINEAR_MIPMAP_LINEAR);
            gl.TexParameteri(gl.TEXTURE_CUBE_MAP, gl.TEXTURE_MAG_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_CUBE_MAP, gl.TEXTURE_WRAP_S, gl.MIRRORED_REPEAT);
            gl.TexParameteri(gl.TEXTURE_CUBE_MAP, gl.TEXTURE_WRAP_T, gl.MIRRORED_REPEAT);
            gl.GenerateMipmap(gl.TEXTURE_CUBE_MAP);

            _textureFilmGrain = gl.GenTexture();
            gl.BindTexture(gl.TEXTURE_2D, _textureFilmGrain);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, gl.REPEAT);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, gl.REPEAT);
            string textureFilename = "grain.png";
            using (Bitmap bmpImage = new Bitmap(textureFilename)) {
                int width = bmpImage.Width;
                int height = bmpImage.Height;
                // The upload that follows, from the bits locked as 24-bit RGB, is the last one, so
                // it defines level 0. GDI+ pads those rows to a multiple of 4 bytes, which matches
                // GL's default unpack alignment of 4.
                gl.TexImage2D(gl.TEXTURE_2D, 0, bmpImage);
                System.Drawing.Imaging.BitmapData bitmapdata = bmpImage.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGB, width, height, 0, gl.RGB, gl.UNSIGNED_BYTE, bitmapdata.Scan0);
                bmpImage.UnlockBits(bitmapdata);
            }

            // Window-sized target for the scene; WindowResize reallocates it at each size change.
            _textureRenderToFilmGrain = gl.GenTexture();
            gl.BindTexture(gl.TEXTURE_2D, _textureRenderToFilmGrain);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.LINEAR);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGB, ClientSize.Width, ClientSize.Height, 0, gl.RGB, gl.FLOAT, IntPtr.Zero);

            _textureVignetting = gl.GenTexture();
            gl.BindTexture(gl.TEXTURE_2D, _textureVignetting);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.LINEAR);
            gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.LINEAR);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGB, ClientSize.Width, ClientSize.Height, 0, gl.RGB, gl.FLOAT, IntPtr.Zero);


            // Only names are created here; each pass attaches its texture just before drawing.
            _maxMipMapFramebuffer = gl.GenFramebuffer();
            _heightfieldNormalsFramebuffer = gl.GenFramebuffer();
            _gaussianBlur1Framebuffer = gl.GenFramebuffer();
            _gaussianBlur2Framebuffer = gl.GenFramebuffer();
            _grainFramebuffer = gl.GenFramebuffer();
            _vignettingFramebuffer = gl.GenFramebuffer();

            gl.ClearColor(0f, 0f, 0f, 0f);
            gl.ClearDepth(1.0);
            // Depth testing and culling are on by default; the offscreen passes disable culling,
            // and Render sets it again before the raytrace.
            gl.Enable(gl.DEPTH_TEST);
            gl.Enable(gl.CULL_FACE);

            // values for cameraPath
            _camPathControlPoints = new List<Vector3f>();
            _camPathTangents = new List<Vector3f>();

            readCameraPath();

            // Called directly so that the viewport, the projection and the post-effect textures
            // are set before any Resize event.
            WindowResize(null, null);
            return true;
        }

        /// <summary>
        /// Writes a hemisphere: height = sqrt(max(0, power − xp² − yp²)) with xp and yp in [−1, 1).
        /// For 513, power = 509/513 ≈ 0.992, so the centre height is about 0.996 and the border
        /// outside the circle is 0. The circle is symmetric, so swapping x and y in the index
        /// leaves it unchanged.
        /// </summary>
        protected void SetSphere() {
            double power = (_hfSizeX - 4.0) / _hfSizeX; // border
            var heights = new float[_hfSizeX * _hfSizeY];
            for(int x = 0; x < _hfSizeX; ++x) {
                for(int y = 0; y < _hfSizeY; ++y) {
                    double xp = (2.0 * x / _hfSizeX) - 1.0, yp = (2.0 * y / _hfSizeY) - 1.0;
                    heights[x * _hfSizeX + y] = (float)Math.Sqrt(Math.Max(0.0, power - xp * xp - yp * yp));
                }
            }
            gl.BindTexture(gl.TEXTURE_2D, _textureHeightField);
            gl.TexSubImage2D(gl.TEXTURE_2D, 0, 0, 0, _hfSizeX, _hfSizeY, gl.RED, gl.FLOAT, heights);
        }

        /// <summary>
        /// Each key position element gives a control point from its first three attributes, taken
        /// as x, y and z in that order. The next tangent element gives the matching tangent, so the
        /// two lists stay the same length.
        /// </summary>
        private void readCameraPath() {
            string data = "";

            // read xml file
            try {
                using (StreamReader sr = new StreamReader("campath.xml")) {
                    data = sr.ReadToEnd();
                }
            } catch (Exception e) {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);
            }

            using (XmlReader reader = XmlReader.Create(new StringReader(data))) {
                while (!reader.EOF && reader.ReadToFollowing("spline_keyframe_key_position")) {
                    reader.MoveToFirstAttribute();
                    float px = reader.ReadContentAsFloat();
                    reader.MoveToNextAttribute();
                    float py = reader.ReadContentAsFloat();
                    reader.MoveToNextAttribute();
                    float pz = reader.ReadContentAsFloat();
                    _camPathControlPoints.Add(new Vector3f(px, py, pz));

                    reader.ReadToFollowing("spline_keyframe_tangent_position");
                    reader.MoveToFirstAttribute();
                    float tx = reader.ReadContentAsFloat();
                    reader.MoveToNextAttribute();
                    float ty = reader.ReadContentAsFloat();
                    reader.MoveToNextAttribute();
                    float tz = reader.ReadContentAsFloat();
                    _camPathTangents.Add(new Vector3f(tx, ty, tz));
                }
            }
            _camPathKeyframes = _camPathControlPoints.Count;
        }

        /// <summary>
        /// Sets _exiting after disposing, so any later Render call returns, then ends the process.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);

            Dispose(true);

            this._exiting = true;

            Environment.Exit(0);
        }

        private void _videoSource_VideoSourceError(object sender, VideoSourceErrorEventArgs eventArgs) {
            Console.WriteLine("VideoSourceError");
        }

        private void _videoSource_PlayingFinished(object sender, ReasonToFinishPlaying reason) {
            Console.WriteLine("Finished");
        }

        /// <summary>
        /// Called for each decoded frame. It polls every 10 ms until the clock reaches the frame's
        /// sample time, so the video is not played faster than real time. Frames more than 0.5 s
        /// behind are dropped.
        /// </summary>
        private void videoSource_NewFrame(object sender, AForge.Video.NewFrameEventArgs eventArgs) {
            while (_videoSource.SampleTime > GetTime()) { //To avoid frame rate drop (video played as fast as possible instead of at fixed FPS)
                if (_ignoreFrames) //except you want to skip frames...
                    return;
                Thread.Sleep(10);
            }

            if (_videoSource.SampleTime < GetTime() - 0.500) { //skip frames when too much behind
                Console.WriteLine("Frame " + _videoSource.SampleTime + " skipped");
                return;
            }
            Console.WriteLine("Frame " + _videoSource.SampleTime);

            // A frame not yet taken by CopyVideoFrame is replaced and disposed; only the newest
            // frame is kept. The source disposes its frame after this returns, so a copy is kept.
            lock (_frameLock) {
                if (_videoSourceNewBitmap != null)
                    _videoSourceNewBitmap.Dispose();
                _videoSourceNewBitmap = (Bitmap)eventArgs.Frame.Clone();
            }
        }

        /// <summary>
        /// Resets the viewport and the 40-degree projection to the new aspect and resizes the two
        /// window-sized post-effect textures.
        /// </summary>
        private void WindowResize(object sender, EventArgs e) {
            gl.Viewport(0, 0, ClientSize.Width, ClientSize.Height);
            _projection = Matrixf.Perspective(40f, (float)ClientSize.Width / ClientSize.Height, 0.1f, 2000f);

            gl.BindTexture(gl.TEXTURE_2D, _textureRenderToFilmGrain);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGB, ClientSize.Width, ClientSize.Height, 0, gl.RGB, gl.FLOAT, IntPtr.Zero);
            gl.BindTexture(gl.TEXTURE_2D, _textureVignetting);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGB, ClientSize.Width, ClientSize.Height, 0, gl.RGB, gl.FLOAT, IntPtr.Zero);
        }

        /// <summary>
        /// Takes the pending frame under the lock and leaves null behind, so each frame is uploaded
        /// at most once. Only its top-left _hfSizeX × _hfSizeY block is used.
        /// </summary>
        private void CopyVideoFrame() {
            Bitmap frame;
            lock (_frameLock) {
                frame = _videoSourceNewBitmap;
                _videoSourceNewBitmap = null;
            }
            if (frame == null)
                return;
            try {
                System.Drawing.Imaging.BitmapData bitmapdata = frame.LockBits(new Rectangle(0, 0, _hfSizeX, _hfSizeY), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                // The row length is the stride in pixels, so GL steps over whole bitmap rows: a
                // 640-pixel-wide 24-bit frame has a stride of 1920 and a row length of 640. It is
                // reset to 0 afterwards so later uploads are unaffected.
                gl.PixelStorei(gl.UNPACK_ROW_LENGTH, bitmapdata.Stride / 3);
                gl.BindTexture(gl.TEXTURE_2D, _textureHeightField);
                gl.TexSubImage2D(gl.TEXTURE_2D, 0, 0, 0, _hfSizeX, _hfSizeY, gl.RGB, gl.UNSIGNED_BYTE, bitmapdata.Scan0);
                gl.PixelStorei(gl.UNPACK_ROW_LENGTH, 0);
                frame.UnlockBits(bitmapdata);
                Console.WriteLine("Copy Frame");

                // If LockBits or the upload throws, the exception is logged and PrepareHeightfield
                // is skipped; the frame is disposed in both cases.
                PrepareHeightfield(true);
            } catch (Exception ex) {
                Console.WriteLine(ex);
            }
            frame.Dispose();
        }


        /// <summary>
        /// Maps time to the path: ps = t·1000 − 500 ms, then pRel = ps / 147000, which is scaled by
        /// keyframes − 1 into a segment index p and a remainder. Example with 11 points: t = 74 s
        /// gives ps = 73500, pRel = 0.5, p = 5 and a remainder of 0. With an empty path, Last()
        /// throws, the exception is caught and the zero vector is returned.
        /// </summary>
        private Vector3f interpolateCameraPath(double time) {
            Vector3f interpolatedPos = new Vector3f();

            try {
                double ps = (time) * 1000.0;
                //// somewhere there is shift between video and time...
                ps = ps - 500;

                double pRel = (ps / _demoTotalTime);
                int p = (int)(pRel * (_camPathKeyframes - 1));

                float bounds = 2;

                if (p >= _camPathControlPoints.Count - 1) { //use final positions
                    interpolatedPos = _camPathControlPoints.Last() * bounds;
                } else if (p < 0) {
                    interpolatedPos = _camPathControlPoints.First() * bounds;
                } else {
                    Vector3f p0 = _camPathControlPoints[p];
                    Vector3f p1 = _camPathControlPoints[p + 1];
                    Vector3f t0 = _camPathTangents[p];
                    // The incoming control point of the segment is the stored tangent point of p1
                    // mirrored through p1: 2·p1 − tangent.
                    Vector3f t1 = p1 + p1;
                    t1 -= _camPathTangents[p + 1];

                    float rem = (float)(pRel * (_camPathKeyframes - 1)) - p;
                    float remInv = 1.0f - rem;

                    // Cubic Bernstein weights that sum to 1: a remainder of 0 gives p0 and a
                    // remainder of 1 gives p1. Every result is then doubled by bounds.
                    float x = remInv * remInv * remInv * p0.x + 3.0f * (remInv * remInv) * rem * t0.x + 3.0f * remInv * rem * rem * t1.x + rem * rem * rem * p1.x;
                    float y = remInv * remInv * remInv * p0.y + 3.0f * (remInv * remInv) * rem * t0.y + 3.0f * remInv * rem * rem * t1.y + rem * rem * rem * p1.y;
                    float z = remInv * remInv * remInv * p0.z + 3.0f * (remInv * remInv) * rem * t0.z + 3.0f * remInv * rem * rem * t1.z + rem * rem * rem * p1.z;

                    interpolatedPos = new Vector3f(x * bounds, y * bounds, z * bounds);
                }
            } catch (Exception e) {
                Console.WriteLine(e);
            }
            return interpolatedPos;
        }

        /// <summary>
        /// prepare heightfield texture from hf and calculate normals.
        /// textureMaxMipMap is calculated from the heightfield.
        /// if from video, blur normals also.
        /// </summary>
        private void PrepareHeightfield(bool fromVideo = false) {
            CreateHeightFieldNormals(); //need normals in any case

            // The normals texture is both input and output; this is allowed because the horizontal
            // pass writes into the tmp texture before the vertical pass writes back.
            if (fromVideo)
                GaussianBlur(_textureHeightfieldNormals, _textureHeightfieldTmp, _textureHeightfieldNormals, 10f, 2f);

            // Built from _textureHeightField, so it runs after the heightfield is uploaded and
            // does not depend on the normals.
            CreateMaxMipMap();
        }

        /// <summary>
        /// Separable blur: the horizontal pass, direction (1,0), writes into texTmp, and the
        /// vertical pass, direction (0,1), writes texTmp into texOut. All three textures must have
        /// the heightfield size, because that is the viewport.
        /// </summary>
        private void GaussianBlur(uint texIn, uint texTmp, uint texOut, float sigma, float support = 1.0f) {
            Trace.Assert(texIn != texTmp && texTmp != texOut);
            int outX = _hfSizeX;
            int outY = _hfSizeY;
            gl.Disable(gl.CULL_FACE);

            //render horizontal blurring to texTmp
            gl.BindFramebuffer(gl.FRAMEBUFFER, _gaussianBlur1Framebuffer);
            gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, texTmp, 0);
            gl.DrawBuffers(1, new int[] { gl.COLOR_ATTACHMENT0 });
            Trace.Assert(gl.CheckFramebufferStatus(gl.FRAMEBUFFER) == gl.FRAMEBUFFER_COMPLETE, "Something with framebuffer setup went wrong.");

            gl.Viewport(0, 0, outX, outY);
            gl.Clear(gl.COLOR_BUFFER_BIT | gl.DEPTH_BUFFER_BIT);
            _progGaussianBlur.UseProgram(0, outX, outY, texIn, new Vector2f(1, 0), false, sigma, support);
            _ssquad.Draw(_progHeightfieldNormals.vertexLoc);
            _progGaussianBlur.UnUseProgram();

            //render vertical blurring from texTmp to texOut
            gl.BindFramebuffer(gl.FRAMEBUFFER, _gaussianBlur2Framebuffer);
            gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, texOut, 0);
            gl.DrawBuffers(1, new int[] { gl.COLOR_ATTACHMENT0 });
            Trace.Assert(gl.CheckFramebufferStatus(gl.FRAMEBUFFER) == gl.FRAMEBUFFER_COMPLETE, "Something with framebuffer setup went wrong.");

            gl.Viewport(0, 0, outX, outY);
            gl.Clear(gl.COLOR_BUFFER_BIT | gl.DEPTH_BUFFER_BIT);
            _progGaussianBlur.UseProgram(0, outX, outY, texTmp, new Vector2f(0, 1), true, sigma, support);
            _ssquad.Draw(_progHeightfieldNormals.vertexLoc);
            _progGaussianBlur.UnUseProgram();

            // The texture is detached and the default framebuffer restored, so that later passes
            // and Render start from framebuffer 0.
            gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, 0, 0);
            gl.BindFramebuffer(gl.FRAMEBUFFER, 0);
        }

        /// <summary>
        /// Draws a screen quad into _textureHeightfieldNormals at heightfield size, sampling
        /// _textureHeightField.
        /// </summary>
        private void CreateHeightFieldNormals() {
            int outX = _hfSizeX;
            int outY = _hfSizeY;
            gl.Disable(gl.CULL_FACE);
            gl.BindFramebuffer(gl.FRAMEBUFFER, _heightfieldNormalsFramebuffer);
            gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, _textureHeightfieldNormals, 0);
            gl.DrawBuffers(1, new int[] { gl.COLOR_ATTACHMENT0 });
            Trace.Assert(gl.CheckFramebufferStatus(gl.FRAMEBUFFER) == gl.FRAMEBUFFER_COMPLETE, "Something with framebuffer setup went wrong.");
            gl.Viewport(0, 0, outX, outY);
            _progHeightfieldNormals.UseProgram(0, outX, outY, _textureHeightField);
            _ssquad.Draw(_progHeightfieldNormals.vertexLoc);
            _progHeightfieldNormals.UnUseProgram();
            gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, 0, 0);
            gl.BindFramebuffer(gl.FRAMEBUFFER, 0);
        }

        /// <summary>
        /// Each pass draws the texture four times, shifted by ±½ texel in x and y, with alpha 1,
        /// 1/2, 1/3 and 1/4. With SRC_ALPHA blending this keeps a running mean, so the four shifts
        /// end up equally weighted. The result is copied back into the texture for the next pass.
        /// </summary>
        private void blur_tex(uint tex, int passes) {
            gl.Enable(gl.BLEND);
            gl.BlendFunc(gl.SRC_ALPHA, gl.ONE_MINUS_SRC_ALPHA);
            gl.BindTexture(gl.TEXTURE_2D, tex);
            while (passes > 0) {
                passes--;
                int i = 0;
                for (int dx = 0; dx < 2; dx++) {
                    int dy = 0;
                    while (dy < 2) {
                        gl.Color4f(1, 1, 1, 1.0f / (i + 1));
                        gl.Begin(gl.TRIANGLE_STRIP);
                        gl.TexCoord2f(0.0f + (dx - 0.5f) / _hfSizeX, 1.0f + (dy - 0.5f) / _hfSizeY);
                        gl.Vertex2f(0.0f, 0.0f);
                        gl.TexCoord2f(0.0f + (dx - 0.5f) / _hfSizeX, 0.0f + (dy - 0.5f) / _hfSizeY);
                        gl.Vertex2f(0.0f, _hfSizeY);
                        gl.TexCoord2f(1.0f + (dx - 0.5f) / _hfSizeX, 1.0f + (dy - 0.5f) / _hfSizeY);
                        gl.Vertex2f(_hfSizeX, 0.0f);
                        gl.TexCoord2f(1.0f + (dx - 0.5f) / _hfSizeX, 0.0f + (dy - 0.5f) / _hfSizeY);
                        gl.Vertex2f(_hfSizeX, _hfSizeY);
                        gl.End();
                        dy++;
                        i++;
                    }
                }
                gl.CopyTexImage2D(gl.TEXTURE_2D, 0, gl.RGBA, 0, 0, _hfSizeX, _hfSizeY, 0);
            }
            gl.Disable(gl.BLEND);
        }

        /// <summary>
        /// Level 0 is rendered from the heightfield. Each following pass halves the size, rounding
        /// up, and renders level k+1 while sampling level k of the same texture. For a 512 base
        /// there are 9 passes, down to 1 × 1, and _maxMipLevel becomes 8.
        /// </summary>
        private void CreateMaxMipMap() {
            int outX = _hfSizeX - 1;
            int outY = _hfSizeY - 1;
            int k = 0;

            gl.Disable(gl.CULL_FACE);

            gl.BindFramebuffer(gl.FRAMEBUFFER, _maxMipMapFramebuffer);
            gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, _textureMaxMipMap, 0);
            gl.Viewport(0, 0, outX, outY);
            _progMaxMipMap.UseProgram(0, 1, 1, 0, _textureHeightField);
            _ssquad.Draw(_progMaxMipMap.vertexLoc);
            _progMaxMipMap.UnUseProgram();
            gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, 0, 0);
            gl.BindFramebuffer(gl.FRAMEBUFFER, 0);

            while ((outX > 1) || (outY > 1)) {
                outX = (outX + 1) / 2;
                outY = (outY + 1) / 2;

                gl.BindFramebuffer(gl.FRAMEBUFFER, _maxMipMapFramebuffer);
                gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, _textureMaxMipMap, k + 1);
                gl.Viewport(0, 0, outX, outY);
                _progMaxMipMap.UseProgram(0, 2, 2, k, _textureMaxMipMap);
                _ssquad.Draw(_progMaxMipMap.vertexLoc);
                _progMaxMipMap.UnUseProgram();
                k++;
                gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, 0, 0);
                gl.BindFramebuffer(gl.FRAMEBUFFER, 0);
            }
            _maxMipLevel = (byte)(k - 1);
        }

        /// <summary>
        /// Use the comparer function for comparing two items
        /// and find the specified value using binary search algorithm.
        /// </summary>        
        /// <param name="list">The list to be searched</param>
        /// <param name="value">The value to search</param>
        /// <param name="comparer">A function comparing the searched value with a list item.</param>               
        public static int BinarySearch<TItem, TSearch>(IList<TItem> list, TSearch value,
            Func<TSearch, TItem, int> comparer) {
            // A null list or comparer throws at once; an empty list skips the loop and returns ~0
            // = −1.
            if (list == null)
                throw new ArgumentNullException("list");
            if (comparer == null)
                throw new ArgumentNullException("comparer");

            int lower = 0;
            int upper = list.Count - 1;

            while (lower <= upper) {
                // Computed as an offset from lower, so lower + upper is never formed and cannot
                // overflow.
                int middle = lower + (upper - lower) / 2;
                int comparisonResult = comparer(value, list[middle]);
                if (comparisonResult < 0)
                    upper = middle - 1;
                else if (comparisonResult > 0)
                    lower = middle + 1;
                else
                    return middle;
            }

            // Not found returns the complement of the insertion index, which is always negative.
            // Example: searching 50 among the times 40, 48 and 55 ends with lower = 2 and returns
            // −3. The list must be sorted by the comparer.
            return ~lower;
        }

        /// <summary>
        /// An exact time returns its value, a time before the first key or after the last returns
        /// that end's value, and anything else blends the two neighbouring keys linearly. Example
        /// for keyFramesBrightness at t = 7.5: the neighbours are (5.5, 0.05) and (9.5, 1.0), the
        /// weight is 0.5, and the result is 0.525.
        /// </summary>
        private double Interpolate(IList<Tuple<double, double>> keyFrames, double t) {
            int index = BinarySearch(keyFrames, Tuple.Create(t, 0.0), (a, b) => a.Item1.CompareTo(b.Item1));
            if (index >= 0)
                return keyFrames[index].Item2;
            index = ~index;

            if (index == 0)
                return keyFrames[0].Item2;
            else if (index == keyFrames.Count)
                return keyFrames[keyFrames.Count - 1].Item2;
            else {
                var a = keyFrames[index - 1];
                var b = keyFrames[index];
                double rem = (t - a.Item1) / (b.Item1 - a.Item1);
                return (1 - rem) * a.Item2 + rem * b.Item2;
            }
        }

        private float Interpolatef(IList<Tuple<double, double>> keyFrames, double t) {
            return (float)Interpolate(keyFrames, t);
        }

        /// <summary>
        /// Scales mul by the interpolated scalar, so a single table drives all three colour
        /// channels.
        /// </summary>
        private Vector3f Interpolatef(IList<Tuple<double, double>> keyFrames, double t, Vector3f mul) {
            float value = Interpolatef(keyFrames, t);
            return new Vector3f(mul.x * value, mul.y * value, mul.z * value);
        }

        /// <summary>
        /// Builds the keyframes for the box height: the base keyframes
        /// with a pulsing sequence inserted between two points in time.
        /// </summary>
        public void initKeys() {
            keyFramesBoxHeight = new List<Tuple<double, double>>();
            double t1 = 124.2;
            double t2 = 138.6;
            keyFramesBoxHeight.AddRange(keyFramesBoxHeightBase.Where(tu => tu.Item1 < t1));
            // 64 steps over 14.4 s, one every 0.225 s. Odd i gives 5.0 and even i gives 5.5,
            // except multiples of 16, which give 5.0. The last step lands on t2 at 5.0. Base
            // entries exactly at t1 or t2 are dropped by the strict comparisons.
            for (int i = 1; i <= 64; i++) {
                keyFramesBoxHeight.Add(Tuple.Create(t1 + i * (t2 - t1) / 64.0, 5.0 + (i % 16 == 0 ? 0.0 : 0.5 * (1 - (i % 2)))));
            }
            keyFramesBoxHeight.AddRange(keyFramesBoxHeightBase.Where(tu => tu.Item1 > t2));
        }

        private void UpdateParams(double t) {
            // The sum of sines lies between −0.10 and 0.14. It is scaled by keyFramesBrightnessVar
            // and then shifts the brightness by up to 0.9 × that amount and the vignetting by up
            // to 0.3 × that amount.
            float noiseVar = (float)(0.02 * Math.Sin(t * 6.3 / 0.29872314) + 0.04 * Math.Sin(t * 6.3 / 1.2562341) + 0.04 * (Math.Abs(Math.Sin(t * 6.3 / 8.1954233)) + Math.Sin(t * 6.3 / 8.02541)));
            noiseVar *= Interpolatef(keyFramesBrightnessVar, t);
            float brightness = Interpolatef(keyFramesBrightness, t);
            float vignetting = Interpolatef(keyFramesVignetting, t);
            _progFilmGrain.GrainScale = Interpolatef(keyFramesGrain, t);
            _progFilmGrain.Saturation = Interpolatef(keyFramesSaturation, t);
            _progHFRT.ColorFromHeight = Interpolatef(keyFramesColorFromHeight, t);
            _progHFRT.ColorBase = Interpolatef(keyFramesColorBase, t, new Vector3f(1, 1, 1));
            _progHFRT.AmbientCol = Interpolatef(keyFramesAmbient, t, new Vector3f(1.1f, 1, 1));
            _progHFRT.LightPos[0] = new Vector3f(-100, -200, -300);
            _progHFRT.LightDiffuseCol[0] = Interpolatef(keyFramesDiffuse, t, new Vector3f(1, 1, 1));
            _progHFRT.LightSpecularCol[0] = Interpolatef(keyFramesSpecular, t, new Vector3f(1, 1, 1));
            _progHFRT.ReflectionCol = Interpolatef(keyFramesReflect, t, new Vector3f(1, 1, 1));
            _progHFRT.ReflectionBlurryness = Interpolatef(keyFramesReflectBlur, t);
            _progHFRT.HeightfieldOffset = Interpolatef(keyFramesHeightfieldOffset, t);
            _progHFRT.HeightfieldScale = Interpolatef(keyFramesHeightfieldScale, t);
            _progHFRT.LightCount = 1;
            float boxHeight = Interpolatef(keyFramesBoxHeight, t);
            _doVideo = t < 148;
            _doSkybox = t < 148;
            _creditsPos = Interpolatef(keyFramesCredits, t);

            //End of video: change into credits-mode with additional dynamic lighting
            if (oldT <= 150f && 150f < t) {
                _creditsSet = true;
                _minLevel = 0;
                _progHFRT.VisBorders = true;
            }

            // Diameter-sphere heightfield calculation
            if (oldT <= 178f && 178f < t) {
                _ignoreFrames = true;
                _videoSource.Stop();
                _videoSource.WaitForStop();
                _ignoreFrames = false;
                SetSphere();
                _OrbitCamDist = 10;
                _videoStartTime = DateTime.Now - new TimeSpan(1782 * 1000000L);
                _minLevel = -1; // disable borders
            }

            if (t > 178) {
                _progHFRT.LightCount = 2;
                // A second light circles at radius 6, 3 units below, at 0.63 rad/s, so one circle
                // takes about 10 s.
                _progHFRT.LightPos[1] = new Vector3f(6f * (float)Math.Sin(0.63 * t), -3.0f, 6f * (float)Math.Cos(0.63 * t));
                _progHFRT.LightDiffuseCol[1] = new Vector3f(0.8f, 0.1f, 0.3f) * 0.4f;
                _progHFRT.LightSpecularCol[1] = _progHFRT.LightDiffuseCol[1];
                // These two overrides apply only after the user has raised _minLevel to 0 or
                // above.
                if (_minLevel >= 0) {
                    _progHFRT.ColorFromHeight = 1.0f;
                    _progHFRT.ReflectionCol = new Vector3f(0, 0, 0);
                }
            }

            _progVignetting.HScale = vignetting * (1 + 0.3f * noiseVar);
            _progFilmGrain.Brightness = brightness * (1 + 0.9f * noiseVar);
            _progHFRT.Shininess = 20.0f;

            int max = Math.Max(_hfSizeX, _hfSizeY);
            // Scaling by the heightfield's aspect, with x and z at 4 and y at the keyframed box
            // height, combined by Mult with a −0.5 translation on each axis.
            _modelMatrix = Matrixf.Scaling(4f * _hfSizeX / max, boxHeight * _hfSizeY / max, 4f);
            Matrixf m2 = Matrixf.Translation(-0.5f, -0.5f, -0.5f);
            _modelMatrix.Mult(ref m2);
            // Stored last, so that the crossing tests above compare with the previous frame's
            // time.
            oldT = t;
        }

        /// <summary>
        /// Reallocates the heightfield-sized textures with no contents for the current _hfSizeX and
        /// _hfSizeY.
        /// </summary>
        private void ResizeTextures() {
            gl.BindTexture(gl.TEXTURE_2D, _textureHeightField);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGB32F, _hfSizeX, _hfSizeY, 0, gl.RGB, gl.UNSIGNED_BYTE, IntPtr.Zero);

            gl.BindTexture(gl.TEXTURE_2D, _textureMaxMipMap);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.R32F, _hfSizeX - 1, _hfSizeY - 1, 0, gl.RED, gl.FLOAT, IntPtr.Zero);

            gl.BindTexture(gl.TEXTURE_2D, _textureHeightfieldNormals);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGBA32F, _hfSizeX, _hfSizeY, 0, gl.RGBA, gl.FLOAT, IntPtr.Zero);

            gl.BindTexture(gl.TEXTURE_2D, _textureHeightfieldTmp);
            gl.TexImage2D(gl.TEXTURE_2D, 0, gl.RGBA32F, _hfSizeX, _hfSizeY, 0, gl.RGBA, gl.FLOAT, IntPtr.Zero);
        }

        /// <summary>
        /// While the video runs, its position in 100 ns ticks divided by 10^7 gives seconds;
        /// otherwise the time comes from the wall clock since _videoStartTime.
        /// </summary>
        private double GetTime() {
            if (_videoSource != null && _videoSource.IsRunning) {
                return _videoSource.currentPosition() / 10000000.0;
            }
            return (DateTime.Now - _videoStartTime).TotalSeconds;
        }

        private void Render() {
            try {
                if (_exiting)
                    return;

                double t = GetTime();
                Console.WriteLine(t);
                // Clamped to [0, 1] s, so a backward seek gives 0 and a long stall gives at most
                // 1.
                double timeStep = Math.Min(1.0, Math.Max(0.0, t - _lastRenderTime));
                _lastRenderTime = t;

                UpdateParams(t);
                // The heightfield source depends on the time. Before 148 s it is a fresh video
                // frame. During the credits it is a window of the credits bitmap. Otherwise the
                // current contents are kept, such as the sphere, with normals and max-mips still
                // rebuilt each frame.
                if (_videoSource != null && _doVideo) {
                    CopyVideoFrame();
                } else if (_creditsPos != 0) {
                    gl.BindTexture(gl.TEXTURE_2D, _textureHeightField);
                    try {
                        // The window starts at row Height − _hfSizeY − _creditsPos, so it moves up
                        // the bitmap by 1687 rows as the credits scroll. If the rectangle falls
                        // outside the bitmap, the exception is logged and the previous contents
                        // are prepared again.
                        var bitmapdata = _creditsBmp.LockBits(new Rectangle(0, (int)(_creditsBmp.Height - _hfSizeY - _creditsPos), _hfSizeX, _hfSizeY), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        gl.PixelStorei(gl.UNPACK_ROW_LENGTH, bitmapdata.Stride / 3);
                        gl.BindTexture(gl.TEXTURE_2D, _textureHeightField);
                        gl.TexSubImage2D(gl.TEXTURE_2D, 0, 0, 0, _hfSizeX, _hfSizeY, gl.RGB, gl.UNSIGNED_BYTE, bitmapdata.Scan0);
                        gl.PixelStorei(gl.UNPACK_ROW_LENGTH, 0);
                        _creditsBmp.UnlockBits(bitmapdata);
                    } catch (Exception e) {
                        Console.WriteLine(e);
                    }
                    PrepareHeightfield();
                } else {
                    PrepareHeightfield();
                }

                Matrixf camMat;
                if (_doVideo) {
                    // During the video the camera follows the path, looking at the origin, and a
                    // user drag adds _OrbitCamRot on top of that view.
                    Vector3f particlePos = interpolateCameraPath(t);
                    Vector3f up = new Vector3f(0, 1, 0);

                    Vector3f camTarget = Vector3f.Zero;

                    camMat = Matrixf.LookAt(ref particlePos, ref camTarget, ref up);

                    if (!_dragging) {
                        float timeStepRot = (float)(4.0 * timeStep);
                        // When the user is not dragging, the rotation slerps back toward the
                        // identity quaternion (0,0,0,1) with weight 4·timeStep. At 60 fps that is
                        // about 0.067 of the remaining angle per frame, and a step of 0.25 s or
                        // more snaps it straight back.
                        _OrbitCamRot = QuaternionToMatrix(Slerp(MatrixToQuaternion(_OrbitCamRot), new Vector4f(0, 0, 0, 1), timeStepRot));
                    }

                    var tmp = _OrbitCamRot;
                    tmp.Mult(ref camMat);
                    camMat = tmp;
                } else {
                    // In credits mode the orbit is overwritten every frame with distance 5.8 and a
                    // −15 tilt about x, so mouse input has no lasting effect.
                    if (_creditsPos != 0) {
                        _OrbitCamDist = 5.8f;
                        _OrbitCamRot.SetIdentity();
                        _OrbitCamRot.Rotate(-15, 1, 0, 0);
                    }

                    camMat = Matrixf.Translation(0, 0, -_OrbitCamDist);
                    camMat.Mult(ref _OrbitCamRot);
                }

                Matrixf viewMatrix = camMat;
                viewMatrix.Mult(ref _modelMatrix);
                Matrixf invMatrix = viewMatrix;
                try {
                    // The translation row of the inverted view·model matrix, divided by m44, is
                    // the eye in box units. x and y are scaled to texels (size − 1) to match the
                    // raytracer. If Invert throws, the exception is logged and the previous eye
                    // position stays.
                    invMatrix.Invert();
                    _eyePosMs.x = invMatrix.m41 / invMatrix.m44 * (_hfSizeX - 1);
                    _eyePosMs.y = invMatrix.m42 / invMatrix.m44 * (_hfSizeY - 1);
                    _eyePosMs.z = invMatrix.m43 / invMatrix.m44;
                } catch (Exception e) {
                    Console.WriteLine(e);
                }

                if (_postFXActivated) {
                    gl.BindFramebuffer(gl.FRAMEBUFFER, _grainFramebuffer);
                    gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, _textureRenderToFilmGrain, 0);
                } else {
                    gl.BindFramebuffer(gl.FRAMEBUFFER, 0);
                }

                gl.Clear(gl.COLOR_BUFFER_BIT | gl.DEPTH_BUFFER_BIT);
                gl.Viewport(0, 0, ClientSize.Width, ClientSize.Height);

                if (_doSkybox) {
                    gl.Disable(gl.CULL_FACE);
                    //render skybox
                    _progSkybox.UseProgram(0, ref _projection, ref camMat, _textureSkybox);
                    _skybox.Render(_progSkybox.vertexLoc);
                }

                //do raytrace step for transformed aabox-faces...
                gl.Enable(gl.CULL_FACE);
                gl.CullFace(gl.FRONT);
                _progHFRT.UseProgram(0, ref _projection, ref camMat, ref _modelMatrix, _eyePosMs,
                    _textureHeightField, _textureMaxMipMap, _textureHeightfieldNormals, _hfSizeX - 1, _hfSizeY - 1, _maxMipLevel,
                    _minLevel, _textureSkybox);
                _aabox.Render(_progHFRT.vertexLoc);
                _progHFRT.UnUseProgram();

                gl.Disable(gl.CULL_FACE);

                // Film grain reads the scene and the grain texture and writes into
                // _textureVignetting. Vignetting then draws that texture to the default
                // framebuffer.
                if (_postFXActivated) {
                    gl.BindFramebuffer(gl.FRAMEBUFFER, _vignettingFramebuffer);
                    gl.FramebufferTexture(gl.FRAMEBUFFER, gl.COLOR_ATTACHMENT0, _textureVignetting, 0);
                    _progFilmGrain.UseProgram(0, _textureRenderToFilmGrain, _textureFilmGrain, (long)(t * 1000.0), ClientSize.Width, ClientSize.Height);
                    _ssquad.Draw(_progFilmGrain.vertexLoc);
                    _progFilmGrain.UnUseProgram();
                    gl.BindFramebuffer(gl.FRAMEBUFFER, 0);
                    gl.Clear(gl.COLOR_BUFFER_BIT | gl.DEPTH_BUFFER_BIT);

                    _progVignetting.UseProgram(0, _textureVignetting, ClientSize.Width, ClientSize.Height);
                    _ssquad.Draw(_progFilmGrain.vertexLoc);
                    _progVignetting.UnUseProgram();
                }


                _rc.SwapBuffers();
            } catch (Exception e) {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Stops the video only by signalling it, without waiting, and drops the reference to any
        /// pending frame.
        /// </summary>
        protected override void Dispose(bool disposing) {
            _progHFRT.Delete();
            _progMaxMipMap.Delete();
            if (_videoSource != null && _videoSource.IsRunning)
                _videoSource.SignalToStop();
            _videoSourceNewBitmap = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Message 0x0F runs Render and is not passed on to the base class; every other message
        /// goes to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m) {
            switch (m.Msg) {
                case 0x0F:
                    Render();
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            // The video starts only once the window is first shown; until then GetTime reads the
            // wall clock.
            _videoSource.Start();
        }

        [STAThread]
        static void Main(string[] args) {
            MainWindow mainWindow = new MainWindow();
            // Init must succeed before the message loop starts, because the loop's 0x0F messages
            // call Render.
            if (mainWindow.Init()) {
                Application.Run(mainWindow);
            }
            mainWindow.Dispose();
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainWindow));
            this.SuspendLayout();

            this.ResumeLayout(false);
        }
    }
}
