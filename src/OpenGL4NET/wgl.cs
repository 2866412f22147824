/*
 * Exposes Windows OpenGL (WGL) context, pixel-format and extension functions to managed code in
 * two layers. Core functions bind directly to exports of OPENGL32.DLL through platform invoke.
 * Extension functions are held in public static delegate fields tagged with GLEntry names, and
 * those fields stay null until some code assigns them. Each such field has a same-named static
 * wrapper that calls it when it is set and otherwise returns false, IntPtr.Zero, 0, an empty
 * StringBuilder or nothing. The nested Extension struct turns the EXT extension string into
 * boolean flags once, the first time one of its fields is read, so that string's delegate must be
 * assigned before then.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;

namespace OpenGL4NET
{
    /// <summary>
    /// Declares only static members, so it is always used through the type name and never needs an
    /// instance. The extern methods are bound by the runtime at their first call. The
    /// underscore-prefixed delegate fields cover extension functions, which are reached through
    /// addresses looked up at run time rather than through named DLL exports, and each wrapper lets
    /// callers ignore whether its field was ever filled.
    /// </summary>
    public class wgl
    {
        /// <summary>
        /// Returns the one-based index of the driver's closest match to the descriptor, or 0 when
        /// nothing fits; that index is what SetPixelFormat takes. LPStruct marshaling hands the
        /// descriptor over by pointer. This overload coexists with the ARB ChoosePixelFormat
        /// wrapper because the parameter lists differ.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglChoosePixelFormat")]
        public static extern int ChoosePixelFormat(IntPtr hDc, [In, MarshalAs(UnmanagedType.LPStruct)]PixelFormatDescriptor pPfd);
        /// <summary>
        /// Copies the state groups selected by mask from the source context into the destination
        /// context.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglCopyContext")]
        public static extern bool CopyContext(IntPtr hglrcSrc, IntPtr hglrcDst, uint mask);
        /// <summary>
        /// Returns a context handle, or IntPtr.Zero on failure. Under WGL the device context needs
        /// a pixel format set through SetPixelFormat before this call can succeed.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglCreateContext")]
        public static extern IntPtr CreateContext(IntPtr hDc);
        /// <summary>
        /// Level 0 is the main plane, positive levels are overlays and negative levels are
        /// underlays; the returned handle is zero on failure, as with CreateContext.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglCreateLayerContext")]
        public static extern IntPtr CreateLayerContext(IntPtr hDc, Int32 level);
        /// <summary>
        /// Takes a handle from CreateContext, CreateLayerContext or the attribute-based creators;
        /// the handle must not be used after this returns true.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglDeleteContext")]
        public static extern bool DeleteContext(IntPtr oldContext);
        /// <summary>
        /// nBytes tells the native side how large the descriptor structure is, so it should be the
        /// marshaled size of LayerPlaneDescriptor.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglDescribeLayerPlane")]
        public static extern bool DescribeLayerPlane(IntPtr hDc, int pixelFormat, int layerPlane, uint nBytes, [In, MarshalAs(UnmanagedType.LPStruct)]LayerPlaneDescriptor plpd);
        /// <summary>
        /// Current-context state is per thread, so this returns the context made current on the
        /// calling thread, or zero when none is.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglGetCurrentContext")]
        public static extern IntPtr GetCurrentContext();
        /// <summary>
        /// Like GetCurrentContext, this is per thread and returns zero when no context is current
        /// on the calling thread.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglGetCurrentDC")]
        public static extern IntPtr GetCurrentDC();
        [DllImport("OPENGL32.DLL", EntryPoint = "wglGetDefaultProcAddress")]
        public static extern IntPtr GetDefaultProcAddress(string lpszProc);
        /// <summary>
        /// Reads cEntries colors starting at iStart into pcr, so pcr needs at least cEntries
        /// elements. The return value is the number of entries actually read.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglGetLayerPaletteEntries")]
        public static extern int GetLayerPaletteEntries(IntPtr hdc, int iLayerPlane, int iStart, int cEntries, uint[] pcr);
        /// <summary>
        /// Returns the pixel format index already set on the device context, or 0 when none has
        /// been set.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglGetPixelFormat")]
        public static extern int GetPixelFormat(IntPtr hdc);

        /// <summary>
        /// The name is marshaled with the default ANSI character set, which matches the
        /// narrow-character native parameter. The result is zero when the name is unknown, and
        /// under WGL an extension's address depends on the context that is current when the lookup
        /// runs.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglGetProcAddress")]
        public static extern IntPtr GetProcAddress(string lpszProc);
        /// <summary>
        /// Binds the context to the calling thread for that device context; passing IntPtr.Zero as
        /// the context releases the thread's current context. A context can be current on only one
        /// thread at a time.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglMakeCurrent")]
        public static extern bool MakeCurrent(IntPtr hDc, IntPtr newContext);
        /// <summary>
        /// bRealize true maps the layer's palette into the physical palette and false frees that
        /// mapping.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglRealizeLayerPalette")]
        public static extern bool RealizeLayerPalette(IntPtr hdc, int iLayerPlane, bool bRealize);
        /// <summary>
        /// Writes cEntries colors from pcr starting at iStart, so pcr must hold at least cEntries
        /// elements; the return value is the count actually set.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglSetLayerPaletteEntries")]
        public static extern int SetLayerPaletteEntries(IntPtr hdc, int iLayerPlane, int iStart, int cEntries, uint[] pcr);
        /// <summary>
        /// Under WGL a window's pixel format can be set only once, so a second call on the same
        /// window with a different index fails. The index usually comes from ChoosePixelFormat or
        /// from the ARB ChoosePixelFormat overload.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglSetPixelFormat")]
        public static extern bool SetPixelFormat(IntPtr hdc, Int32 ipfd, [In, MarshalAs(UnmanagedType.LPStruct)]PixelFormatDescriptor ppfd);
        /// <summary>
        /// The native call makes the second context use the display lists and objects of the first;
        /// the second context should not have created objects of its own yet.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglShareLists")]
        public static extern bool ShareLists(IntPtr hrcSrvShare, IntPtr hrcSrvSource);
        /// <summary>
        /// Presents the back buffer of the device context's current pixel format; a single-buffered
        /// format has nothing to swap.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglSwapBuffers")]
        public static extern bool SwapBuffers(IntPtr hdc);
        /// <summary>
        /// fuFlags holds one bit per plane, so several layer planes can be swapped in one call.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglSwapLayerBuffers")]
        public static extern bool SwapLayerBuffers(IntPtr hdc, uint fuFlags);
        /// <summary>
        /// Builds count display lists for glyph codes first through first + count - 1, starting at
        /// listBase. For example first 32, count 96 and listBase 1000 create lists 1000 through
        /// 1095, one for each code from 32 to 127.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglUseFontBitmapsA")]
        public static extern bool UseFontBitmapsA(IntPtr hDC, uint first, uint count, uint listBase);
        /// <summary>
        /// The managed signature matches the A form exactly; only the character set used by the
        /// native side for the glyph codes differs.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglUseFontBitmapsW")]
        public static extern bool UseFontBitmapsW(IntPtr hDC, uint first, uint count, uint listBase);
        /// <summary>
        /// Returns the highest valid pixel format index for the device context, so valid indices
        /// run from 1 to that value. cjpfd should be the descriptor's marshaled size. A loop can
        /// call this with ipfd 1 to get the count N and then visit 1 through N.
        /// </summary>
        [DllImport("OPENGL32.DLL", EntryPoint = "wglDescribePixelFormat")]
        public static extern int DescribePixelFormat(IntPtr hdc, int ipfd, uint cjpfd, [In, MarshalAs(UnmanagedType.LPStruct)]PixelFormatDescriptor ppfd);

        /// <summary>
        /// Delegate fields start null, and this class never assigns them itself; they are public so
        /// that any code may set them. GLEntry names leave out the wgl prefix that native names
        /// carry, as the EntryPoint values above show. Category groups fields by vendor suffix. The
        /// wrappers read these fields on every call, so an assignment made later takes effect at
        /// once.
        /// </summary>
        [GLEntry("BindTexImageARB", Category = "ARB")]
        public static WGLDelegate.BindTexImage _BindTexImage;
        /// <summary>
        /// Alias lists the EXT name tied to this same field alongside the ARB name.
        /// </summary>
        [GLEntry("ChoosePixelFormatARB", Category = "ARB", Alias = "ChoosePixelFormatEXT ")]
        public static WGLDelegate.ChoosePixelFormat _ChoosePixelFormat;
        [GLEntry("CreateBufferRegionARB", Category = "ARB")]
        public static WGLDelegate.CreateBufferRegion _CreateBufferRegion;
        /// <summary>
        /// This field drives CreateContextAttribs, the attribute-based creation path; while it is
        /// null, that wrapper returns IntPtr.Zero.
        /// </summary>
        [GLEntry("CreateContextAttribsARB", Category = "ARB")]
        public static WGLDelegate.CreateContextAttribs _CreateContextAttribs;
        [GLEntry("CreatePbufferARB", Category = "ARB", Alias = "CreatePbufferEXT ")]
        public static WGLDelegate.CreatePbuffer _CreatePbuffer;
        [GLEntry("DeleteBufferRegionARB", Category = "ARB")]
        public static WGLDelegate.DeleteBufferRegion _DeleteBufferRegion;
        [GLEntry("DestroyPbufferARB", Category = "ARB", Alias = "DestroyPbufferEXT ")]
        public static WGLDelegate.DestroyPbuffer _DestroyPbuffer;
        [GLEntry("GetCurrentReadDCARB", Category = "ARB", Alias = "GetCurrentReadDCEXT ")]
        public static WGLDelegate.GetCurrentReadDC _GetCurrentReadDC;
        /// <summary>
        /// The ARB form takes a device context, while the EXT form below takes none. Extension
        /// reads only the EXT form, so assigning just this field leaves every Extension flag false.
        /// </summary>
        [GLEntry("GetExtensionsStringARB", Category = "ARB")]
        public static WGLDelegate.GetExtensionsString _GetExtensionsString;
        [GLEntry("GetPbufferDCARB", Category = "ARB", Alias = "GetPbufferDCEXT ")]
        public static WGLDelegate.GetPbufferDC _GetPbufferDC;
        [GLEntry("GetPixelFormatAttribfvARB", Category = "ARB", Alias = "GetPixelFormatAttribfvEXT ")]
        public static WGLDelegate.GetPixelFormatAttribfv _GetPixelFormatAttribfv;
        [GLEntry("GetPixelFormatAttribivARB", Category = "ARB", Alias = "GetPixelFormatAttribivEXT ")]
        public static WGLDelegate.GetPixelFormatAttribiv _GetPixelFormatAttribiv;
        /// <summary>
        /// The ARB and EXT make-current-read functions share this field through Alias; it binds
        /// separate draw and read device contexts to one context.
        /// </summary>
        [GLEntry("MakeContextCurrentARB", Category = "ARB", Alias = "MakeContextCurrentEXT ")]
        public static WGLDelegate.MakeContextCurrent _MakeContextCurrent;
        [GLEntry("QueryPbufferARB", Category = "ARB", Alias = "QueryPbufferEXT ")]
        public static WGLDelegate.QueryPbuffer _QueryPbuffer;
        [GLEntry("ReleasePbufferDCARB", Category = "ARB", Alias = "ReleasePbufferDCEXT ")]
        public static WGLDelegate.ReleasePbufferDC _ReleasePbufferDC;
        [GLEntry("ReleaseTexImageARB", Category = "ARB")]
        public static WGLDelegate.ReleaseTexImage _ReleaseTexImage;
        [GLEntry("RestoreBufferRegionARB", Category = "ARB")]
        public static WGLDelegate.RestoreBufferRegion _RestoreBufferRegion;
        [GLEntry("SaveBufferRegionARB", Category = "ARB")]
        public static WGLDelegate.SaveBufferRegion _SaveBufferRegion;
        [GLEntry("SetPbufferAttribARB", Category = "ARB")]
        public static WGLDelegate.SetPbufferAttrib _SetPbufferAttrib;
        /// <summary>
        /// EXT-suffixed entries follow; GetExtensionsStringEXT and SwapInterval are among them.
        /// </summary>
        [GLEntry("BindDisplayColorTableEXT", Category = "EXT")]
        public static WGLDelegate.BindDisplayColorTable _BindDisplayColorTable;
        [GLEntry("CreateDisplayColorTableEXT", Category = "EXT")]
        public static WGLDelegate.CreateDisplayColorTable _CreateDisplayColorTable;
        [GLEntry("DestroyDisplayColorTableEXT", Category = "EXT")]
        public static WGLDelegate.DestroyDisplayColorTable _DestroyDisplayColorTable;
        /// <summary>
        /// Extension's static constructor reads the extension list through this field's wrapper, so
        /// this field must be set before any Extension flag is read.
        /// </summary>
        [GLEntry("GetExtensionsStringEXT", Category = "EXT")]
        public static WGLDelegate.GetExtensionsStringEXT _GetExtensionsStringEXT;
        [GLEntry("GetSwapIntervalEXT", Category = "EXT")]
        public static WGLDelegate.GetSwapInterval _GetSwapInterval;
        [GLEntry("LoadDisplayColorTableEXT", Category = "EXT")]
        public static WGLDelegate.LoadDisplayColorTable _LoadDisplayColorTable;
        /// <summary>
        /// Backs SwapInterval, which sets how many vertical retraces a buffer swap waits for;
        /// GetSwapInterval reads that value back.
        /// </summary>
        [GLEntry("SwapIntervalEXT", Category = "EXT")]
        public static WGLDelegate.SwapInterval _SwapInterval;
        /// <summary>
        /// NV-suffixed entries follow: memory allocation, swap groups, video output and capture,
        /// GPU affinity and Direct3D interop.
        /// </summary>
        [GLEntry("AllocateMemoryNV", Category = "NV")]
        public static WGLDelegate.AllocateMemory _AllocateMemory;
        [GLEntry("BindSwapBarrierNV", Category = "NV")]
        public static WGLDelegate.BindSwapBarrier _BindSwapBarrier;
        [GLEntry("BindVideoCaptureDeviceNV", Category = "NV")]
        public static WGLDelegate.BindVideoCaptureDevice _BindVideoCaptureDevice;
        [GLEntry("BindVideoDeviceNV", Category = "NV")]
        public static WGLDelegate.BindVideoDevice _BindVideoDevice;
        [GLEntry("BindVideoImageNV", Category = "NV")]
        public static WGLDelegate.BindVideoImage _BindVideoImage;
        [GLEntry("CopyImageSubDataNV", Category = "NV")]
        public static WGLDelegate.CopyImageSubData _CopyImageSubData;
        [GLEntry("CreateAffinityDCNV", Category = "NV")]
        public static WGLDelegate.CreateAffinityDC _CreateAffinityDC;
        [GLEntry("DeleteDCNV", Category = "NV")]
        public static WGLDelegate.DeleteDC _DeleteDC;
        /// <summary>
        /// The DX entries handle Direct3D interop, and each takes a handle produced by DXOpenDevice
        /// or DXRegisterObject.
        /// </summary>
        [GLEntry("DXCloseDeviceNV", Category = "NV")]
        public static WGLDelegate.DXCloseDevice _DXCloseDevice;
        [GLEntry("DXLockObjectsNV", Category = "NV")]
        public static WGLDelegate.DXLockObjects _DXLockObjects;
        [GLEntry("DXObjectAccessNV", Category = "NV")]
        public static WGLDelegate.DXObjectAccess _DXObjectAccess;
        [GLEntry("DXOpenDeviceNV", Category = "NV")]
        public static WGLDelegate.DXOpenDevice _DXOpenDevice;
        [GLEntry("DXRegisterObjectNV", Category = "NV")]
        public static WGLDelegate.DXRegisterObject _DXRegisterObject;
        [GLEntry("DXSetResourceShareHandleNV", Category = "NV")]
        public static WGLDelegate.DXSetResourceShareHandle _DXSetResourceShareHandle;
        [GLEntry("DXUnlockObjectsNV", Category = "NV")]
        public static WGLDelegate.DXUnlockObjects _DXUnlockObjects;
        [GLEntry("DXUnregisterObjectNV", Category = "NV")]
        public static WGLDelegate.DXUnregisterObject _DXUnregisterObject;
        [GLEntry("EnumerateVideoCaptureDevicesNV", Category = "NV")]
        public static WGLDelegate.EnumerateVideoCaptureDevices _EnumerateVideoCaptureDevices;
        [GLEntry("EnumerateVideoDevicesNV", Category = "NV")]
        public static WGLDelegate.EnumerateVideoDevices _EnumerateVideoDevices;
        [GLEntry("EnumGpuDevicesNV", Category = "NV")]
        public static WGLDelegate.EnumGpuDevices _EnumGpuDevices;
        [GLEntry("EnumGpusNV", Category = "NV")]
        public static WGLDelegate.EnumGpus _EnumGpus;
        [GLEntry("EnumGpusFromAffinityDCNV", Category = "NV")]
        public static WGLDelegate.EnumGpusFromAffinityDC _EnumGpusFromAffinityDC;
        [GLEntry("FreeMemoryNV", Category = "NV")]
        public static WGLDelegate.FreeMemory _FreeMemory;
        [GLEntry("GetVideoDeviceNV", Category = "NV")]
        public static WGLDelegate.GetVideoDevice _GetVideoDevice;
        [GLEntry("GetVideoInfoNV", Category = "NV")]
        public static WGLDelegate.GetVideoInfo _GetVideoInfo;
        [GLEntry("JoinSwapGroupNV", Category = "NV")]
        public static WGLDelegate.JoinSwapGroup _JoinSwapGroup;
        [GLEntry("LockVideoCaptureDeviceNV", Category = "NV")]
        public static WGLDelegate.LockVideoCaptureDevice _LockVideoCaptureDevice;
        [GLEntry("QueryCurrentContextNV", Category = "NV")]
        public static WGLDelegate.QueryCurrentContext _QueryCurrentContext;
        [GLEntry("QueryFrameCountNV", Category = "NV")]
        public static WGLDelegate.QueryFrameCount _QueryFrameCount;
        [GLEntry("QueryMaxSwapGroupsNV", Category = "NV")]
        public static WGLDelegate.QueryMaxSwapGroups _QueryMaxSwapGroups;
        [GLEntry("QuerySwapGroupNV", Category = "NV")]
        public static WGLDelegate.QuerySwapGroup _QuerySwapGroup;
        [GLEntry("QueryVideoCaptureDeviceNV", Category = "NV")]
        public static WGLDelegate.QueryVideoCaptureDevice _QueryVideoCaptureDevice;
        [GLEntry("ReleaseVideoCaptureDeviceNV", Category = "NV")]
        public static WGLDelegate.ReleaseVideoCaptureDevice _ReleaseVideoCaptureDevice;
        [GLEntry("ReleaseVideoDeviceNV", Category = "NV")]
        public static WGLDelegate.ReleaseVideoDevice _ReleaseVideoDevice;
        [GLEntry("ReleaseVideoImageNV", Category = "NV")]
        public static WGLDelegate.ReleaseVideoImage _ReleaseVideoImage;
        [GLEntry("ResetFrameCountNV", Category = "NV")]
        public static WGLDelegate.ResetFrameCount _ResetFrameCount;
        [GLEntry("SendPbufferToVideoNV", Category = "NV")]
        public static WGLDelegate.SendPbufferToVideo _SendPbufferToVideo;
        /// <summary>
        /// OML entries follow; they count screen refreshes (msc) and completed swaps (sbc)
        /// alongside a system time value (ust).
        /// </summary>
        [GLEntry("GetMscRateOML", Category = "OML")]
        public static WGLDelegate.GetMscRate _GetMscRate;
        [GLEntry("GetSyncValuesOML", Category = "OML")]
        public static WGLDelegate.GetSyncValues _GetSyncValues;
        [GLEntry("SwapBuffersMscOML", Category = "OML")]
        public static WGLDelegate.SwapBuffersMsc _SwapBuffersMsc;
        [GLEntry("SwapLayerBuffersMscOML", Category = "OML")]
        public static WGLDelegate.SwapLayerBuffersMsc _SwapLayerBuffersMsc;
        [GLEntry("WaitForMscOML", Category = "OML")]
        public static WGLDelegate.WaitForMsc _WaitForMsc;
        [GLEntry("WaitForSbcOML", Category = "OML")]
        public static WGLDelegate.WaitForSbc _WaitForSbc;
        /// <summary>
        /// I3D entries follow: image buffers, frame lock, genlock, gamma tables, digital video
        /// settings and frame usage tracking.
        /// </summary>
        [GLEntry("AssociateImageBufferEventsI3D", Category = "I3D")]
        public static WGLDelegate.AssociateImageBufferEvents _AssociateImageBufferEvents;
        [GLEntry("BeginFrameTrackingI3D", Category = "I3D")]
        public static WGLDelegate.BeginFrameTracking _BeginFrameTracking;
        [GLEntry("CreateImageBufferI3D", Category = "I3D")]
        public static WGLDelegate.CreateImageBuffer _CreateImageBuffer;
        [GLEntry("DestroyImageBufferI3D", Category = "I3D")]
        public static WGLDelegate.DestroyImageBuffer _DestroyImageBuffer;
        [GLEntry("DisableFrameLockI3D", Category = "I3D")]
        public static WGLDelegate.DisableFrameLock _DisableFrameLock;
        [GLEntry("DisableGenlockI3D", Category = "I3D")]
        public static WGLDelegate.DisableGenlock _DisableGenlock;
        [GLEntry("EnableFrameLockI3D", Category = "I3D")]
        public static WGLDelegate.EnableFrameLock _EnableFrameLock;
        [GLEntry("EnableGenlockI3D", Category = "I3D")]
        public static WGLDelegate.EnableGenlock _EnableGenlock;
        [GLEntry("EndFrameTrackingI3D", Category = "I3D")]
        public static WGLDelegate.EndFrameTracking _EndFrameTracking;
        [GLEntry("GenlockSampleRateI3D", Category = "I3D")]
        public static WGLDelegate.GenlockSampleRate _GenlockSampleRate;
        [GLEntry("GenlockSourceI3D", Category = "I3D")]
        public static WGLDelegate.GenlockSource _GenlockSource;
        [GLEntry("GenlockSourceDelayI3D", Category = "I3D")]
        public static WGLDelegate.GenlockSourceDelay _GenlockSourceDelay;
        [GLEntry("GenlockSourceEdgeI3D", Category = "I3D")]
        public static WGLDelegate.GenlockSourceEdge _GenlockSourceEdge;
        [GLEntry("GetDigitalVideoParametersI3D", Category = "I3D")]
        public static WGLDelegate.GetDigitalVideoParameters _GetDigitalVideoParameters;
        [GLEntry("GetFrameUsageI3D", Category = "I3D")]
        public static WGLDelegate.GetFrameUsage _GetFrameUsage;
        [GLEntry("GetGammaTableI3D", Category = "I3D")]
        public static WGLDelegate.GetGammaTable _GetGammaTable;
        [GLEntry("GetGammaTableParametersI3D", Category = "I3D")]
        public static WGLDelegate.GetGammaTableParameters _GetGammaTableParameters;
        [GLEntry("GetGenlockSampleRateI3D", Category = "I3D")]
        public static WGLDelegate.GetGenlockSampleRate _GetGenlockSampleRate;
        [GLEntry("GetGenlockSourceI3D", Category = "I3D")]
        public static WGLDelegate.GetGenlockSource _GetGenlockSource;
        [GLEntry("GetGenlockSourceDelayI3D", Category = "I3D")]
        public static WGLDelegate.GetGenlockSourceDelay _GetGenlockSourceDelay;
        [GLEntry("GetGenlockSourceEdgeI3D", Category = "I3D")]
        public static WGLDelegate.GetGenlockSourceEdge _GetGenlockSourceEdge;
        [GLEntry("IsEnabledFrameLockI3D", Category = "I3D")]
        public static WGLDelegate.IsEnabledFrameLock _IsEnabledFrameLock;
        [GLEntry("IsEnabledGenlockI3D", Category = "I3D")]
        public static WGLDelegate.IsEnabledGenlock _IsEnabledGenlock;
        [GLEntry("QueryFrameLockMasterI3D", Category = "I3D")]
        public static WGLDelegate.QueryFrameLockMaster _QueryFrameLockMaster;
        [GLEntry("QueryFrameTrackingI3D", Category = "I3D")]
        public static WGLDelegate.QueryFrameTracking _QueryFrameTracking;
        [GLEntry("QueryGenlockMaxSourceDelayI3D", Category = "I3D")]
        public static WGLDelegate.QueryGenlockMaxSourceDelay _QueryGenlockMaxSourceDelay;
        [GLEntry("ReleaseImageBufferEventsI3D", Category = "I3D")]
        public static WGLDelegate.ReleaseImageBufferEvents _ReleaseImageBufferEvents;
        [GLEntry("SetDigitalVideoParametersI3D", Category = "I3D")]
        public static WGLDelegate.SetDigitalVideoParameters _SetDigitalVideoParameters;
        [GLEntry("SetGammaTableI3D", Category = "I3D")]
        public static WGLDelegate.SetGammaTable _SetGammaTable;
        [GLEntry("SetGammaTableParametersI3D", Category = "I3D")]
        public static WGLDelegate.SetGammaTableParameters _SetGammaTableParameters;
        /// <summary>
        /// The only 3DL entry, which sets the state of a stereo emitter on the device context.
        /// </summary>
        [GLEntry("SetStereoEmitterState3DL", Category = "3DL")]
        public static WGLDelegate.SetStereoEmitterState _SetStereoEmitterState;
        /// <summary>
        /// AMD entries follow: they list GPUs by numeric id and create, switch and blit between
        /// contexts tied to those ids.
        /// </summary>
        [GLEntry("BlitContextFramebufferAMD", Category = "AMD")]
        public static WGLDelegate.BlitContextFramebuffer _BlitContextFramebuffer;
        [GLEntry("CreateAssociatedContextAMD", Category = "AMD")]
        public static WGLDelegate.CreateAssociatedContext _CreateAssociatedContext;
        [GLEntry("CreateAssociatedContextAttribsAMD", Category = "AMD")]
        public static WGLDelegate.CreateAssociatedContextAttribs _CreateAssociatedContextAttribs;
        [GLEntry("DeleteAssociatedContextAMD", Category = "AMD")]
        public static WGLDelegate.DeleteAssociatedContext _DeleteAssociatedContext;
        [GLEntry("GetContextGPUIDAMD", Category = "AMD")]
        public static WGLDelegate.GetContextGPUID _GetContextGPUID;
        [GLEntry("GetCurrentAssociatedContextAMD", Category = "AMD")]
        public static WGLDelegate.GetCurrentAssociatedContext _GetCurrentAssociatedContext;
        [GLEntry("GetGPUIDsAMD", Category = "AMD")]
        public static WGLDelegate.GetGPUIDs _GetGPUIDs;
        [GLEntry("GetGPUInfoAMD", Category = "AMD")]
        public static WGLDelegate.GetGPUInfo _GetGPUInfo;
        [GLEntry("MakeAssociatedContextCurrentAMD", Category = "AMD")]
        public static WGLDelegate.MakeAssociatedContextCurrent _MakeAssociatedContextCurrent;

        /// <summary>
        /// A struct used only as a holder of static flags; it has no instance fields, so creating
        /// an instance carries no data.
        /// </summary>
        public struct Extension
        {
            /// <summary>
            /// The runtime runs this once, just before the first read of any of the flags. It reads
            /// the list from GetExtensionsStringEXT at that moment. If that field is still null,
            /// the fallback builder holds no names and every flag stays false for good, because
            /// this constructor never runs again. If the native call throws, each later access to
            /// Extension throws TypeInitializationException.
            /// </summary>
            static Extension()
            {
                // Splitting on single spaces yields one token per extension name. Empty tokens
                // from doubled or trailing spaces match no field, so they change nothing.
                string[] _ext = wgl.GetExtensionsStringEXT().ToString().Split(' ');
                foreach (string ext_ in _ext)
                {
                    var ext = ext_;
                    // Stripping the prefix maps a native name onto a field name. For example,
                    // WGL_ARB_pbuffer becomes ARB_pbuffer and then isARB_pbuffer, which is set to
                    // true. Tokens without the prefix are looked up unchanged.
                    if (ext.StartsWith("WGL_"))
                        ext = ext.Substring(4);
                    // The lookup is by exact, case-sensitive public name, so extensions with no
                    // matching field are skipped without error. A flag whose name drifts from its
                    // extension name is never set.
                    var field = typeof(Extension).GetField("is" + ext);
                    // Passing null as the target sets the static field rather than a field of an
                    // instance.
                    if (field != null)
                        field.SetValue(null, true);
                }
            }

            /// <summary>
            /// Each flag defaults to false and turns true only when its name, minus the is prefix,
            /// appears in the EXT extension string. Because detection goes through reflection,
            /// adding a public static bool with the exact name is enough for a new extension to be
            /// detected, and renaming a flag silently stops its detection.
            /// </summary>
            public static bool isARB_buffer_region;
            public static bool isARB_multisample;
            public static bool isARB_extensions_string;
            public static bool isARB_pixel_format;
            public static bool isARB_make_current_read;
            public static bool isARB_pbuffer;
            public static bool isARB_render_texture;
            public static bool isARB_pixel_format_float;
            public static bool isARB_framebuffer_sRGB;
            public static bool isARB_create_context;
            public static bool isARB_create_context_profile;
            public static bool isARB_create_context_robustness;
            public static bool isEXT_display_color_table;
            public static bool isEXT_extensions_string;
            public static bool isEXT_make_current_read;
            public static bool isEXT_pbuffer;
            public static bool isEXT_pixel_format;
            public static bool isEXT_swap_control;
            public static bool isEXT_depth_float;
            public static bool isNV_vertex_array_range;
            public static bool is3DFX_multisample;
            public static bool isEXT_multisample;
            public static bool isOML_sync_control;
            public static bool isI3D_digital_video_control;
            public static bool isI3D_gamma;
            public static bool isI3D_genlock;
            public static bool isI3D_image_buffer;
            public static bool isI3D_swap_frame_lock;
            public static bool isI3D_swap_frame_usage;
            public static bool isATI_pixel_format_float;
            public static bool isNV_float_buffer;
            public static bool is3DL_stereo_control;
            public static bool isEXT_pixel_format_packed_float;
            public static bool isEXT_framebuffer_sRGB;
            public static bool isNV_present_video;
            public static bool isNV_video_output;
            public static bool isNV_swap_group;
            public static bool isNV_gpu_affinity;
            public static bool isAMD_gpu_association;
            public static bool isNV_video_capture;
            public static bool isNV_copy_image;
            public static bool isNV_multisample_coverage;
            public static bool isNV_DX_interop;
            public static bool isNV_DX_interop2;
            public static bool isEXT_swap_control_tear;
        }

        /// <summary>
        /// Delegate types whose parameter lists match the native extension functions. They carry no
        /// calling-convention attribute, so the platform default Winapi convention applies, and
        /// Boolean returns are marshaled as four-byte BOOL values. Array parameters are passed as
        /// pointers to their elements, so a caller wanting a single output value passes an array of
        /// length one.
        /// </summary>
        public class WGLDelegate
        {
            /// <summary>
            /// readfreq, writefreq and priority are passed straight to the native allocator, which
            /// uses them as hints when it picks the kind of memory to return.
            /// </summary>
            public delegate IntPtr AllocateMemory(Int32 size, float readfreq, float writefreq, float priority);
            /// <summary>
            /// The three arrays are read side by side, so each needs at least count elements.
            /// </summary>
            public delegate Boolean AssociateImageBufferEvents(IntPtr hDC, IntPtr[] pEvent, IntPtr[] pAddress, UInt32[] pSize, UInt32 count);
            public delegate Boolean BeginFrameTracking();
            public delegate Boolean BindDisplayColorTable(UInt16 id);
            public delegate Boolean BindSwapBarrier(UInt32 group, UInt32 barrier);
            public delegate Boolean BindTexImage(IntPtr hPbuffer, Int32 iBuffer);
            public delegate Boolean BindVideoCaptureDevice(UInt32 uVideoSlot, IntPtr hDevice);
            public delegate Boolean BindVideoDevice(IntPtr hDC, UInt32 uVideoSlot, IntPtr hVideoDevice, Int32[] piAttribList);
            public delegate Boolean BindVideoImage(IntPtr hVideoDevice, IntPtr hPbuffer, Int32 iVideoBuffer);
            public delegate void BlitContextFramebuffer(IntPtr dstCtx, Int32 srcX0, Int32 srcY0, Int32 srcX1, Int32 srcY1, Int32 dstX0, Int32 dstY0, Int32 dstX1, Int32 dstY1, Int32 mask, Int32 filter);
            /// <summary>
            /// The integer and float attribute lists are pairs of name and value ended by a zero,
            /// as WGL expects; three pairs take seven elements, with the last one zero. piFormats
            /// needs room for nMaxFormats indices, and element 0 of nNumFormats receives how many
            /// were written.
            /// </summary>
            public delegate Boolean ChoosePixelFormat(IntPtr hdc, Int32[] piAttribIList, float[] pfAttribFList, UInt32 nMaxFormats, Int32[] piFormats, UInt32[] nNumFormats);
            public delegate Boolean CopyImageSubData(IntPtr hSrcRC, UInt32 srcName, Int32 srcTarget, Int32 srcLevel, Int32 srcX, Int32 srcY, Int32 srcZ, IntPtr hDstRC, UInt32 dstName, Int32 dstTarget, Int32 dstLevel, Int32 dstX, Int32 dstY, Int32 dstZ, Int32 width, Int32 height, Int32 depth);
            public delegate IntPtr CreateAffinityDC(IntPtr[] phGpuList);
            public delegate IntPtr CreateAssociatedContext(UInt32 id);
            public delegate IntPtr CreateAssociatedContextAttribs(UInt32 id, IntPtr hShareContext, Int32[] attribList);
            public delegate IntPtr CreateBufferRegion(IntPtr hDC, Int32 iLayerPlane, UInt32 uType);
            /// <summary>
            /// attribList uses the same zero-terminated name and value pairs; asking for major
            /// version, minor version and profile takes seven ints. hShareContext may be
            /// IntPtr.Zero when no objects are to be shared.
            /// </summary>
            public delegate IntPtr CreateContextAttribs(IntPtr hDC, IntPtr hShareContext, Int32[] attribList);
            public delegate Boolean CreateDisplayColorTable(UInt16 id);
            public delegate IntPtr CreateImageBuffer(IntPtr hDC, UInt32 dwSize, UInt32 uFlags);
            /// <summary>
            /// piAttribList is a zero-terminated list of name and value pairs; iPixelFormat is an
            /// index from one of the pixel-format choosers.
            /// </summary>
            public delegate IntPtr CreatePbuffer(IntPtr hDC, Int32 iPixelFormat, Int32 iWidth, Int32 iHeight, Int32[] piAttribList);
            public delegate Boolean DXCloseDevice(IntPtr hDevice);
            /// <summary>
            /// count tells the native side how many handles to read from hObjects, so it must not
            /// exceed the array length.
            /// </summary>
            public delegate Boolean DXLockObjects(IntPtr hDevice, int count, IntPtr[] hObjects);
            public delegate Boolean DXObjectAccess(IntPtr hObject, int access);
            public delegate IntPtr DXOpenDevice(IntPtr dxDevice);
            public delegate IntPtr DXRegisterObject(IntPtr hDevice, IntPtr dxObject, UInt32 name, int type, int access);
            public delegate Boolean DXSetResourceShareHandle(IntPtr dxObject, IntPtr shareHandle);
            public delegate Boolean DXUnlockObjects(IntPtr hDevice, int count, IntPtr[] hObjects);
            public delegate Boolean DXUnregisterObject(IntPtr hDevice, IntPtr hObject);
            public delegate Boolean DeleteAssociatedContext(IntPtr hglrc);
            public delegate void DeleteBufferRegion(IntPtr hRegion);
            public delegate Boolean DeleteDC(IntPtr hdc);
            public delegate void DestroyDisplayColorTable(UInt16 id);
            public delegate Boolean DestroyImageBuffer(IntPtr hDC, IntPtr pAddress);
            public delegate Boolean DestroyPbuffer(IntPtr hPbuffer);
            public delegate Boolean DisableFrameLock();
            public delegate Boolean DisableGenlock(IntPtr hDC);
            public delegate Boolean EnableFrameLock();
            public delegate Boolean EnableGenlock(IntPtr hDC);
            public delegate Boolean EndFrameTracking();
            public delegate Boolean EnumGpuDevices(IntPtr hGpu, UInt32 iDeviceIndex, IntPtr lpGpuDevice);
            /// <summary>
            /// Fills element 0 of phGpu with the GPU handle at iGpuIndex.
            /// </summary>
            public delegate Boolean EnumGpus(UInt32 iGpuIndex, IntPtr[] phGpu);
            public delegate Boolean EnumGpusFromAffinityDC(IntPtr hAffinityDC, UInt32 iGpuIndex, IntPtr[] hGpu);
            public delegate UInt32 EnumerateVideoCaptureDevices(IntPtr hDc, IntPtr[] phDeviceList);
            public delegate Int32 EnumerateVideoDevices(IntPtr hDC, IntPtr[] phDeviceList);
            public delegate void FreeMemory(IntPtr pointer);
            public delegate Boolean GenlockSampleRate(IntPtr hDC, UInt32 uRate);
            public delegate Boolean GenlockSource(IntPtr hDC, UInt32 uSource);
            public delegate Boolean GenlockSourceDelay(IntPtr hDC, UInt32 uDelay);
            public delegate Boolean GenlockSourceEdge(IntPtr hDC, UInt32 uEdge);
            public delegate UInt32 GetContextGPUID(IntPtr hglrc);
            public delegate IntPtr GetCurrentAssociatedContext();
            public delegate IntPtr GetCurrentReadDC();
            public delegate Boolean GetDigitalVideoParameters(IntPtr hDC, Int32 iAttribute, Int32[] piValue);
            public delegate StringBuilder GetExtensionsString(IntPtr hdc);
            public delegate StringBuilder GetExtensionsStringEXT();
            public delegate Boolean GetFrameUsage(float[] pUsage);
            /// <summary>
            /// ids receives up to maxCount values, so it needs at least maxCount elements.
            /// </summary>
            public delegate UInt32 GetGPUIDs(UInt32 maxCount, UInt32[] ids);
            public delegate Int32 GetGPUInfo(UInt32 id, Int32 property, Int32 dataType, UInt32 size, IntPtr data);
            /// <summary>
            /// Each color array needs at least iEntries elements, because the native side reads or
            /// writes that many from each one.
            /// </summary>
            public delegate Boolean GetGammaTable(IntPtr hDC, Int32 iEntries, UInt16[] puRed, UInt16[] puGreen, UInt16[] puBlue);
            public delegate Boolean GetGammaTableParameters(IntPtr hDC, Int32 iAttribute, Int32[] piValue);
            public delegate Boolean GetGenlockSampleRate(IntPtr hDC, UInt32[] uRate);
            public delegate Boolean GetGenlockSource(IntPtr hDC, UInt32[] uSource);
            public delegate Boolean GetGenlockSourceDelay(IntPtr hDC, UInt32[] uDelay);
            public delegate Boolean GetGenlockSourceEdge(IntPtr hDC, UInt32[] uEdge);
            /// <summary>
            /// Element 0 of each array receives one half of the refresh rate as a fraction.
            /// </summary>
            public delegate Boolean GetMscRate(IntPtr hdc, Int32[] numerator, Int32[] denominator);
            public delegate IntPtr GetPbufferDC(IntPtr hPbuffer);
            public delegate Boolean GetPixelFormatAttribfv(IntPtr hdc, Int32 iPixelFormat, Int32 iLayerPlane, UInt32 nAttributes, Int32[] piAttributes, float[] pfValues);
            public delegate Boolean GetPixelFormatAttribiv(IntPtr hdc, Int32 iPixelFormat, Int32 iLayerPlane, UInt32 nAttributes, Int32[] piAttributes, Int32[] piValues);
            public delegate Int32 GetSwapInterval();
            /// <summary>
            /// Element 0 of each array receives one of the three counters.
            /// </summary>
            public delegate Boolean GetSyncValues(IntPtr hdc, Int64[] ust, Int64[] msc, Int64[] sbc);
            public delegate Boolean GetVideoDevice(IntPtr hDC, Int32 numDevices, IntPtr[] hVideoDevice);
            public delegate Boolean GetVideoInfo(IntPtr hpVideoDevice, UInt64[] pulCounterOutputPbuffer, UInt64[] pulCounterOutputVideo);
            public delegate Boolean IsEnabledFrameLock(Boolean[] pFlag);
            public delegate Boolean IsEnabledGenlock(IntPtr hDC, Boolean[] pFlag);
            public delegate Boolean JoinSwapGroup(IntPtr hDC, UInt32 group);
            public delegate Boolean LoadDisplayColorTable(UInt16[] table, UInt32 length);
            public delegate Boolean LockVideoCaptureDevice(IntPtr hDc, IntPtr hDevice);
            public delegate Boolean MakeAssociatedContextCurrent(IntPtr hglrc);
            public delegate Boolean MakeContextCurrent(IntPtr hDrawDC, IntPtr hReadDC, IntPtr hglrc);
            public delegate Boolean QueryCurrentContext(Int32 iAttribute, Int32[] piValue);
            public delegate Boolean QueryFrameCount(IntPtr hDC, UInt32[] count);
            public delegate Boolean QueryFrameLockMaster(Boolean[] pFlag);
            public delegate Boolean QueryFrameTracking(UInt32[] pFrameCount, UInt32[] pMissedFrames, float[] pLastMissedUsage);
            public delegate Boolean QueryGenlockMaxSourceDelay(IntPtr hDC, UInt32[] uMaxLineDelay, UInt32[] uMaxPixelDelay);
            public delegate Boolean QueryMaxSwapGroups(IntPtr hDC, UInt32[] maxGroups, UInt32[] maxBarriers);
            public delegate Boolean QueryPbuffer(IntPtr hPbuffer, Int32 iAttribute, Int32[] piValue);
            public delegate Boolean QuerySwapGroup(IntPtr hDC, UInt32[] group, UInt32[] barrier);
            public delegate Boolean QueryVideoCaptureDevice(IntPtr hDc, IntPtr hDevice, Int32 iAttribute, Int32[] piValue);
            public delegate Boolean ReleaseImageBufferEvents(IntPtr hDC, IntPtr[] pAddress, UInt32 count);
            public delegate Int32 ReleasePbufferDC(IntPtr hPbuffer, IntPtr hDC);
            public delegate Boolean ReleaseTexImage(IntPtr hPbuffer, Int32 iBuffer);
            public delegate Boolean ReleaseVideoCaptureDevice(IntPtr hDc, IntPtr hDevice);
            public delegate Boolean ReleaseVideoDevice(IntPtr hVideoDevice);
            public delegate Boolean ReleaseVideoImage(IntPtr hPbuffer, Int32 iVideoBuffer);
            public delegate Boolean ResetFrameCount(IntPtr hDC);
            public delegate Boolean RestoreBufferRegion(IntPtr hRegion, Int32 x, Int32 y, Int32 width, Int32 height, Int32 xSrc, Int32 ySrc);
            public delegate Boolean SaveBufferRegion(IntPtr hRegion, Int32 x, Int32 y, Int32 width, Int32 height);
            public delegate Boolean SendPbufferToVideo(IntPtr hPbuffer, Int32 iBufferType, UInt64[] pulCounterPbuffer, Boolean bBlock);
            public delegate Boolean SetDigitalVideoParameters(IntPtr hDC, Int32 iAttribute, Int32[] piValue);
            public delegate Boolean SetGammaTable(IntPtr hDC, Int32 iEntries, UInt16[] puRed, UInt16[] puGreen, UInt16[] puBlue);
            public delegate Boolean SetGammaTableParameters(IntPtr hDC, Int32 iAttribute, Int32[] piValue);
            public delegate Boolean SetPbufferAttrib(IntPtr hPbuffer, Int32[] piAttribList);
            public delegate Boolean SetStereoEmitterState(IntPtr hDC, UInt32 uState);
            /// <summary>
            /// The three Int64 arguments set when the swap should happen, and the Int64 return is
            /// the swap count the native side reports.
            /// </summary>
            public delegate Int64 SwapBuffersMsc(IntPtr hdc, Int64 target_msc, Int64 divisor, Int64 remainder);
            public delegate Boolean SwapInterval(Int32 interval);
            public delegate Int64 SwapLayerBuffersMsc(IntPtr hdc, Int32 fuPlanes, Int64 target_msc, Int64 divisor, Int64 remainder);
            /// <summary>
            /// The last three arrays receive ust, msc and sbc at the moment the wait ends, in
            /// element 0 of each.
            /// </summary>
            public delegate Boolean WaitForMsc(IntPtr hdc, Int64 target_msc, Int64 divisor, Int64 remainder, Int64[] ust, Int64[] msc, Int64[] sbc);
            public delegate Boolean WaitForSbc(IntPtr hdc, Int64 target_sbc, Int64[] ust, Int64[] msc, Int64[] sbc);
        }

        /// <summary>
        /// Every wrapper follows this pattern. A Boolean wrapper relies on &amp;&amp; stopping
        /// early, so a null field yields false without a call. That false cannot be told apart from
        /// a native failure.
        /// </summary>
        public static Boolean BindTexImage(IntPtr hPbuffer, Int32 iBuffer) {
            return _BindTexImage != null && _BindTexImage(hPbuffer, iBuffer);
        }

        /// <summary>
        /// Overloads the extern ChoosePixelFormat by parameter list. It returns false both when the
        /// ARB or EXT entry was never assigned and when the driver rejects the attributes, so
        /// callers that need the reason should check the field.
        /// </summary>
        public static Boolean ChoosePixelFormat(IntPtr hdc, Int32[] piAttribIList, float[] pfAttribFList, UInt32 nMaxFormats, Int32[] piFormats, UInt32[] nNumFormats) {
            return _ChoosePixelFormat != null && _ChoosePixelFormat(hdc, piAttribIList, pfAttribFList, nMaxFormats, piFormats, nNumFormats);
        }

        /// <summary>
        /// Handle-returning wrappers give IntPtr.Zero when the field is null, the same value the
        /// native functions return on failure.
        /// </summary>
        public static IntPtr CreateBufferRegion(IntPtr hDC, Int32 iLayerPlane, UInt32 uType) {
            return _CreateBufferRegion != null ? _CreateBufferRegion(hDC, iLayerPlane, uType) : IntPtr.Zero;
        }

        /// <summary>
        /// A zero result means either that the entry is unassigned or that creation failed. Either
        /// way, a caller can fall back to the extern CreateContext.
        /// </summary>
        public static IntPtr CreateContextAttribs(IntPtr hDC, IntPtr hShareContext, Int32[] attribList) {
            return _CreateContextAttribs != null ? _CreateContextAttribs(hDC, hShareContext, attribList) : IntPtr.Zero;
        }

        /// <summary>
        /// Returns a pbuffer handle. GetPbufferDC, QueryPbuffer, ReleasePbufferDC and
        /// DestroyPbuffer all take this handle.
        /// </summary>
        public static IntPtr CreatePbuffer(IntPtr hDC, Int32 iPixelFormat, Int32 iWidth, Int32 iHeight, Int32[] piAttribList) {
            return _CreatePbuffer != null ? _CreatePbuffer(hDC, iPixelFormat, iWidth, iHeight, piAttribList) : IntPtr.Zero;
        }

        /// <summary>
        /// Void wrappers just skip the call when the field is null, so nothing signals that the
        /// region was not deleted.
        /// </summary>
        public static void DeleteBufferRegion(IntPtr hRegion) {
            if(_DeleteBufferRegion != null) _DeleteBufferRegion(hRegion);
        }

        public static Boolean DestroyPbuffer(IntPtr hPbuffer) {
            return _DestroyPbuffer != null && _DestroyPbuffer(hPbuffer);
        }

        /// <summary>
        /// Returns IntPtr.Zero both when the entry is unassigned and when no read device context is
        /// current.
        /// </summary>
        public static IntPtr GetCurrentReadDC() {
            return _GetCurrentReadDC != null ? _GetCurrentReadDC() : IntPtr.Zero;
        }

        /// <summary>
        /// Returns a fresh empty builder when the field is null, so callers can always call
        /// ToString on the result.
        /// </summary>
        public static StringBuilder GetExtensionsString(IntPtr hdc) {
            return _GetExtensionsString != null ? _GetExtensionsString(hdc) : new StringBuilder();
        }

        /// <summary>
        /// The device context returned here should be given back through ReleasePbufferDC before
        /// DestroyPbuffer is called.
        /// </summary>
        public static IntPtr GetPbufferDC(IntPtr hPbuffer) {
            return _GetPbufferDC != null ? _GetPbufferDC(hPbuffer) : IntPtr.Zero;
        }

        public static Boolean GetPixelFormatAttribfv(IntPtr hdc, Int32 iPixelFormat, Int32 iLayerPlane, UInt32 nAttributes, Int32[] piAttributes, float[] pfValues) {
            return _GetPixelFormatAttribfv != null && _GetPixelFormatAttribfv(hdc, iPixelFormat, iLayerPlane, nAttributes, piAttributes, pfValues);
        }

        public static Boolean GetPixelFormatAttribiv(IntPtr hdc, Int32 iPixelFormat, Int32 iLayerPlane, UInt32 nAttributes, Int32[] piAttributes, Int32[] piValues) {
            return _GetPixelFormatAttribiv != null && _GetPixelFormatAttribiv(hdc, iPixelFormat, iLayerPlane, nAttributes, piAttributes, piValues);
        }

        /// <summary>
        /// hReadDC may differ from hDrawDC; with the field null this returns false and nothing
        /// becomes current.
        /// </summary>
        public static Boolean MakeContextCurrent(IntPtr hDrawDC, IntPtr hReadDC, IntPtr hglrc) {
            return _MakeContextCurrent != null && _MakeContextCurrent(hDrawDC, hReadDC, hglrc);
        }

        /// <summary>
        /// Element 0 of piValue receives the value of the queried attribute.
        /// </summary>
        public static Boolean QueryPbuffer(IntPtr hPbuffer, Int32 iAttribute, Int32[] piValue) {
            return _QueryPbuffer != null && _QueryPbuffer(hPbuffer, iAttribute, piValue);
        }

        /// <summary>
        /// Int-returning wrappers fall back to 0 when the field is null.
        /// </summary>
        public static Int32 ReleasePbufferDC(IntPtr hPbuffer, IntPtr hDC) {
            return _ReleasePbufferDC != null ? _ReleasePbufferDC(hPbuffer, hDC) : 0;
        }

        public static Boolean ReleaseTexImage(IntPtr hPbuffer, Int32 iBuffer) {
            return _ReleaseTexImage != null && _ReleaseTexImage(hPbuffer, iBuffer);
        }

        /// <summary>
        /// Copies a saved region back to the screen; width and height give the size, and xSrc and
        /// ySrc give the source position within the saved region.
        /// </summary>
        public static Boolean RestoreBufferRegion(IntPtr hRegion, Int32 x, Int32 y, Int32 width, Int32 height, Int32 xSrc, Int32 ySrc) {
            return _RestoreBufferRegion != null && _RestoreBufferRegion(hRegion, x, y, width, height, xSrc, ySrc);
        }

        /// <summary>
        /// Saves the rectangle at x and y with the given width and height into the region handle
        /// from CreateBufferRegion.
        /// </summary>
        public static Boolean SaveBufferRegion(IntPtr hRegion, Int32 x, Int32 y, Int32 width, Int32 height) {
            return _SaveBufferRegion != null && _SaveBufferRegion(hRegion, x, y, width, height);
        }

        /// <summary>
        /// piAttribList is a zero-terminated list of name and value pairs.
        /// </summary>
        public static Boolean SetPbufferAttrib(IntPtr hPbuffer, Int32[] piAttribList) {
            return _SetPbufferAttrib != null && _SetPbufferAttrib(hPbuffer, piAttribList);
        }

        public static Boolean BindDisplayColorTable(UInt16 id) {
            return _BindDisplayColorTable != null && _BindDisplayColorTable(id);
        }

        public static Boolean CreateDisplayColorTable(UInt16 id) {
            return _CreateDisplayColorTable != null && _CreateDisplayColorTable(id);
        }

        public static void DestroyDisplayColorTable(UInt16 id) {
            if(_DestroyDisplayColorTable != null) _DestroyDisplayColorTable(id);
        }

        /// <summary>
        /// Extension calls this inside its static constructor. When the field is null, the empty
        /// builder it returns leaves every flag false.
        /// </summary>
        public static StringBuilder GetExtensionsStringEXT() {
            return _GetExtensionsStringEXT != null ? _GetExtensionsStringEXT() : new StringBuilder();
        }

        /// <summary>
        /// A fallback of 0 looks the same as a real interval of 0, meaning swaps without waiting
        /// for retrace, so a zero result does not prove the entry exists.
        /// </summary>
        public static Int32 GetSwapInterval() {
            return _GetSwapInterval != null ? _GetSwapInterval() : 0;
        }

        /// <summary>
        /// length is passed unchanged, so the table array must hold at least length elements.
        /// </summary>
        public static Boolean LoadDisplayColorTable(UInt16[] table, UInt32 length) {
            return _LoadDisplayColorTable != null && _LoadDisplayColorTable(table, length);
        }

        /// <summary>
        /// The interval counts vertical retraces per buffer swap: 1 waits for one retrace, and 0
        /// does not wait. With the field null, the call returns false and the current setting stays
        /// as it was.
        /// </summary>
        public static Boolean SwapInterval(Int32 interval) {
            return _SwapInterval != null && _SwapInterval(interval);
        }

        /// <summary>
        /// A zero return means either that the entry is unassigned or that the allocation failed;
        /// memory from here is released with FreeMemory.
        /// </summary>
        public static IntPtr AllocateMemory(Int32 size, float readfreq, float writefreq, float priority) {
            return _AllocateMemory != null ? _AllocateMemory(size, readfreq, writefreq, priority) : IntPtr.Zero;
        }

        public static Boolean BindSwapBarrier(UInt32 group, UInt32 barrier) {
            return _BindSwapBarrier != null && _BindSwapBarrier(group, barrier);
        }

        public static Boolean BindVideoCaptureDevice(UInt32 uVideoSlot, IntPtr hDevice) {
            return _BindVideoCaptureDevice != null && _BindVideoCaptureDevice(uVideoSlot, hDevice);
        }

        public static Boolean BindVideoDevice(IntPtr hDC, UInt32 uVideoSlot, IntPtr hVideoDevice, Int32[] piAttribList) {
            return _BindVideoDevice != null && _BindVideoDevice(hDC, uVideoSlot, hVideoDevice, piAttribList);
        }

        public static Boolean BindVideoImage(IntPtr hVideoDevice, IntPtr hPbuffer, Int32 iVideoBuffer) {
            return _BindVideoImage != null && _BindVideoImage(hVideoDevice, hPbuffer, iVideoBuffer);
        }

        public static Boolean CopyImageSubData(IntPtr hSrcRC, UInt32 srcName, Int32 srcTarget, Int32 srcLevel, Int32 srcX, Int32 srcY, Int32 srcZ, IntPtr hDstRC, UInt32 dstName, Int32 dstTarget, Int32 dstLevel, Int32 dstX, Int32 dstY, Int32 dstZ, Int32 width, Int32 height, Int32 depth) {
            return _CopyImageSubData != null && _CopyImageSubData(hSrcRC, srcName, srcTarget, srcLevel, srcX, srcY, srcZ, hDstRC, dstName, dstTarget, dstLevel, dstX, dstY, dstZ, width, height, depth);
        }

        /// <summary>
        /// phGpuList is read as a list of GPU handles from EnumGpus; under WGL the list ends with a
        /// zero handle.
        /// </summary>
        public static IntPtr CreateAffinityDC(IntPtr[] phGpuList) {
            return _CreateAffinityDC != null ? _CreateAffinityDC(phGpuList) : IntPtr.Zero;
        }

        public static Boolean DeleteDC(IntPtr hdc) {
            return _DeleteDC != null && _DeleteDC(hdc);
        }

        public static Boolean DXCloseDevice(IntPtr hDevice) {
            return _DXCloseDevice != null && _DXCloseDevice(hDevice);
        }

        /// <summary>
        /// count must not exceed hObjects.Length; every lock should be matched by DXUnlockObjects
        /// with the same handles.
        /// </summary>
        public static Boolean DXLockObjects(IntPtr hDevice, int count, IntPtr[] hObjects) {
            return _DXLockObjects != null && _DXLockObjects(hDevice, count, hObjects);
        }

        public static Boolean DXObjectAccess(IntPtr hObject, int access) {
            return _DXObjectAccess != null && _DXObjectAccess(hObject, access);
        }

        /// <summary>
        /// The handle returned here is what DXRegisterObject, DXLockObjects and DXCloseDevice take.
        /// </summary>
        public static IntPtr DXOpenDevice(IntPtr dxDevice) {
            return _DXOpenDevice != null ? _DXOpenDevice(dxDevice) : IntPtr.Zero;
        }

        /// <summary>
        /// A zero return means either that the entry is unassigned or that registration failed; the
        /// handle is later released with DXUnregisterObject.
        /// </summary>
        public static IntPtr DXRegisterObject(IntPtr hDevice, IntPtr dxObject, UInt32 name, int type, int access) {
            return _DXRegisterObject != null ? _DXRegisterObject(hDevice, dxObject, name, type, access) : IntPtr.Zero;
        }

        public static Boolean DXSetResourceShareHandle(IntPtr dxObject, IntPtr shareHandle) {
            return _DXSetResourceShareHandle != null && _DXSetResourceShareHandle(dxObject, shareHandle);
        }

        public static Boolean DXUnlockObjects(IntPtr hDevice, int count, IntPtr[] hObjects) {
            return _DXUnlockObjects != null && _DXUnlockObjects(hDevice, count, hObjects);
        }

        public static Boolean DXUnregisterObject(IntPtr hDevice, IntPtr hObject) {
            return _DXUnregisterObject != null && _DXUnregisterObject(hDevice, hObject);
        }

        /// <summary>
        /// Returns the number of capture devices. The fallback 0 reads the same as finding no
        /// devices.
        /// </summary>
        public static UInt32 EnumerateVideoCaptureDevices(IntPtr hDc, IntPtr[] phDeviceList) {
            return _EnumerateVideoCaptureDevices != null ? _EnumerateVideoCaptureDevices(hDc, phDeviceList) : 0;
        }

        /// <summary>
        /// Returns a device count like the capture variant, and 0 likewise covers the unassigned
        /// case.
        /// </summary>
        public static Int32 EnumerateVideoDevices(IntPtr hDC, IntPtr[] phDeviceList) {
            return _EnumerateVideoDevices != null ? _EnumerateVideoDevices(hDC, phDeviceList) : 0;
        }

        public static Boolean EnumGpuDevices(IntPtr hGpu, UInt32 iDeviceIndex, IntPtr lpGpuDevice) {
            return _EnumGpuDevices != null && _EnumGpuDevices(hGpu, iDeviceIndex, lpGpuDevice);
        }

        /// <summary>
        /// GPUs are usually listed by calling with index 0, 1, 2 and so on until false comes back;
        /// with two GPUs, indices 0 and 1 succeed and index 2 fails. With the field null, index 0
        /// already fails, so such a loop finds no GPUs.
        /// </summary>
        public static Boolean EnumGpus(UInt32 iGpuIndex, IntPtr[] phGpu) {
            return _EnumGpus != null && _EnumGpus(iGpuIndex, phGpu);
        }

        /// <summary>
        /// Uses the same index-until-false walk as EnumGpus, limited to the GPUs tied to the
        /// affinity device context.
        /// </summary>
        public static Boolean EnumGpusFromAffinityDC(IntPtr hAffinityDC, UInt32 iGpuIndex, IntPtr[] hGpu) {
            return _EnumGpusFromAffinityDC != null && _EnumGpusFromAffinityDC(hAffinityDC, iGpuIndex, hGpu);
        }

        /// <summary>
        /// Releases memory obtained from AllocateMemory; with the field null, the call does
        /// nothing.
        /// </summary>
        public static void FreeMemory(IntPtr pointer) {
            if(_FreeMemory != null) _FreeMemory(pointer);
        }

        /// <summary>
        /// hVideoDevice receives up to numDevices handles, so it needs at least that many elements.
        /// </summary>
        public static Boolean GetVideoDevice(IntPtr hDC, Int32 numDevices, IntPtr[] hVideoDevice) {
            return _GetVideoDevice != null && _GetVideoDevice(hDC, numDevices, hVideoDevice);
        }

        public static Boolean GetVideoInfo(IntPtr hpVideoDevice, UInt64[] pulCounterOutputPbuffer, UInt64[] pulCounterOutputVideo) {
            return _GetVideoInfo != null && _GetVideoInfo(hpVideoDevice, pulCounterOutputPbuffer, pulCounterOutputVideo);
        }

        /// <summary>
        /// Joins the device context's swap chain to the given group.
        /// </summary>
        public static Boolean JoinSwapGroup(IntPtr hDC, UInt32 group) {
            return _JoinSwapGroup != null && _JoinSwapGroup(hDC, group);
        }

        public static Boolean LockVideoCaptureDevice(IntPtr hDc, IntPtr hDevice) {
            return _LockVideoCaptureDevice != null && _LockVideoCaptureDevice(hDc, hDevice);
        }

        public static Boolean QueryCurrentContext(Int32 iAttribute, Int32[] piValue) {
            return _QueryCurrentContext != null && _QueryCurrentContext(iAttribute, piValue);
        }

        /// <summary>
        /// Element 0 of count receives the current frame counter.
        /// </summary>
        public static Boolean QueryFrameCount(IntPtr hDC, UInt32[] count) {
            return _QueryFrameCount != null && _QueryFrameCount(hDC, count);
        }

        /// <summary>
        /// Element 0 of each array receives one of the two limits.
        /// </summary>
        public static Boolean QueryMaxSwapGroups(IntPtr hDC, UInt32[] maxGroups, UInt32[] maxBarriers) {
            return _QueryMaxSwapGroups != null && _QueryMaxSwapGroups(hDC, maxGroups, maxBarriers);
        }

        public static Boolean QuerySwapGroup(IntPtr hDC, UInt32[] group, UInt32[] barrier) {
            return _QuerySwapGroup != null && _QuerySwapGroup(hDC, group, barrier);
        }

        public static Boolean QueryVideoCaptureDevice(IntPtr hDc, IntPtr hDevice, Int32 iAttribute, Int32[] piValue) {
            return _QueryVideoCaptureDevice != null && _QueryVideoCaptureDevice(hDc, hDevice, iAttribute, piValue);
        }

        public static Boolean ReleaseVideoCaptureDevice(IntPtr hDc, IntPtr hDevice) {
            return _ReleaseVideoCaptureDevice != null && _ReleaseVideoCaptureDevice(hDc, hDevice);
        }

        public static Boolean ReleaseVideoDevice(IntPtr hVideoDevice) {
            return _ReleaseVideoDevice != null && _ReleaseVideoDevice(hVideoDevice);
        }

        public static Boolean ReleaseVideoImage(IntPtr hPbuffer, Int32 iVideoBuffer) {
            return _ReleaseVideoImage != null && _ReleaseVideoImage(hPbuffer, iVideoBuffer);
        }

        public static Boolean ResetFrameCount(IntPtr hDC) {
            return _ResetFrameCount != null && _ResetFrameCount(hDC);
        }

        /// <summary>
        /// bBlock chooses whether the call waits until the transfer finishes; element 0 of the
        /// counter array receives the pbuffer count.
        /// </summary>
        public static Boolean SendPbufferToVideo(IntPtr hPbuffer, Int32 iBufferType, UInt64[] pulCounterPbuffer, Boolean bBlock) {
            return _SendPbufferToVideo != null && _SendPbufferToVideo(hPbuffer, iBufferType, pulCounterPbuffer, bBlock);
        }

        /// <summary>
        /// The refresh rate is numerator divided by denominator, each read from element 0; for
        /// example 60000 and 1001 give about 59.94 refreshes per second.
        /// </summary>
        public static Boolean GetMscRate(IntPtr hdc, Int32[] numerator, Int32[] denominator) {
            return _GetMscRate != null && _GetMscRate(hdc, numerator, denominator);
        }

        /// <summary>
        /// Each array receives its counter in element 0; with the field null, all three stay
        /// untouched and the wrapper returns false.
        /// </summary>
        public static Boolean GetSyncValues(IntPtr hdc, Int64[] ust, Int64[] msc, Int64[] sbc) {
            return _GetSyncValues != null && _GetSyncValues(hdc, ust, msc, sbc);
        }

        /// <summary>
        /// The fallback 0 comes back without any swap happening, so a caller cannot tell from 0
        /// alone whether a swap was scheduled.
        /// </summary>
        public static Int64 SwapBuffersMsc(IntPtr hdc, Int64 target_msc, Int64 divisor, Int64 remainder) {
            return _SwapBuffersMsc != null ? _SwapBuffersMsc(hdc, target_msc, divisor, remainder) : 0;
        }

        /// <summary>
        /// fuPlanes holds one bit per layer plane, as in the extern SwapLayerBuffers.
        /// </summary>
        public static Int64 SwapLayerBuffersMsc(IntPtr hdc, Int32 fuPlanes, Int64 target_msc, Int64 divisor, Int64 remainder) {
            return _SwapLayerBuffersMsc != null ? _SwapLayerBuffersMsc(hdc, fuPlanes, target_msc, divisor, remainder) : 0;
        }

        /// <summary>
        /// Blocks inside the native call; with the field null, it returns false at once and the
        /// output arrays keep their old contents.
        /// </summary>
        public static Boolean WaitForMsc(IntPtr hdc, Int64 target_msc, Int64 divisor, Int64 remainder, Int64[] ust, Int64[] msc, Int64[] sbc) {
            return _WaitForMsc != null && _WaitForMsc(hdc, target_msc, divisor, remainder, ust, msc, sbc);
        }

        /// <summary>
        /// Waits until the swap counter reaches target_sbc, then fills element 0 of each array.
        /// </summary>
        public static Boolean WaitForSbc(IntPtr hdc, Int64 target_sbc, Int64[] ust, Int64[] msc, Int64[] sbc) {
            return _WaitForSbc != null && _WaitForSbc(hdc, target_sbc, ust, msc, sbc);
        }

        /// <summary>
        /// The three arrays are read side by side, so each needs at least count elements.
        /// </summary>
        public static Boolean AssociateImageBufferEvents(IntPtr hDC, IntPtr[] pEvent, IntPtr[] pAddress, UInt32[] pSize, UInt32 count) {
            return _AssociateImageBufferEvents != null && _AssociateImageBufferEvents(hDC, pEvent, pAddress, pSize, count);
        }

        /// <summary>
        /// Frame tracking is stopped with EndFrameTracking, and its counters are read in between
        /// with QueryFrameTracking.
        /// </summary>
        public static Boolean BeginFrameTracking() {
            return _BeginFrameTracking != null && _BeginFrameTracking();
        }

        /// <summary>
        /// The returned address is what DestroyImageBuffer and the image-buffer event functions
        /// take.
        /// </summary>
        public static IntPtr CreateImageBuffer(IntPtr hDC, UInt32 dwSize, UInt32 uFlags) {
            return _CreateImageBuffer != null ? _CreateImageBuffer(hDC, dwSize, uFlags) : IntPtr.Zero;
        }

        public static Boolean DestroyImageBuffer(IntPtr hDC, IntPtr pAddress) {
            return _DestroyImageBuffer != null && _DestroyImageBuffer(hDC, pAddress);
        }

        public static Boolean DisableFrameLock() {
            return _DisableFrameLock != null && _DisableFrameLock();
        }

        public static Boolean DisableGenlock(IntPtr hDC) {
            return _DisableGenlock != null && _DisableGenlock(hDC);
        }

        public static Boolean EnableFrameLock() {
            return _EnableFrameLock != null && _EnableFrameLock();
        }

        public static Boolean EnableGenlock(IntPtr hDC) {
            return _EnableGenlock != null && _EnableGenlock(hDC);
        }

        public static Boolean EndFrameTracking() {
            return _EndFrameTracking != null && _EndFrameTracking();
        }

        public static Boolean GenlockSampleRate(IntPtr hDC, UInt32 uRate) {
            return _GenlockSampleRate != null && _GenlockSampleRate(hDC, uRate);
        }

        public static Boolean GenlockSource(IntPtr hDC, UInt32 uSource) {
            return _GenlockSource != null && _GenlockSource(hDC, uSource);
        }

        public static Boolean GenlockSourceDelay(IntPtr hDC, UInt32 uDelay) {
            return _GenlockSourceDelay != null && _GenlockSourceDelay(hDC, uDelay);
        }

        public static Boolean GenlockSourceEdge(IntPtr hDC, UInt32 uEdge) {
            return _GenlockSourceEdge != null && _GenlockSourceEdge(hDC, uEdge);
        }

        public static Boolean GetDigitalVideoParameters(IntPtr hDC, Int32 iAttribute, Int32[] piValue) {
            return _GetDigitalVideoParameters != null && _GetDigitalVideoParameters(hDC, iAttribute, piValue);
        }

        public static Boolean GetFrameUsage(float[] pUsage) {
            return _GetFrameUsage != null && _GetFrameUsage(pUsage);
        }

        /// <summary>
        /// Each of the three arrays must hold at least iEntries elements, because the native side
        /// writes that many into each.
        /// </summary>
        public static Boolean GetGammaTable(IntPtr hDC, Int32 iEntries, UInt16[] puRed, UInt16[] puGreen, UInt16[] puBlue) {
            return _GetGammaTable != null && _GetGammaTable(hDC, iEntries, puRed, puGreen, puBlue);
        }

        public static Boolean GetGammaTableParameters(IntPtr hDC, Int32 iAttribute, Int32[] piValue) {
            return _GetGammaTableParameters != null && _GetGammaTableParameters(hDC, iAttribute, piValue);
        }

        /// <summary>
        /// Each genlock getter writes its value into element 0 of the array passed in.
        /// </summary>
        public static Boolean GetGenlockSampleRate(IntPtr hDC, UInt32[] uRate) {
            return _GetGenlockSampleRate != null && _GetGenlockSampleRate(hDC, uRate);
        }

        public static Boolean GetGenlockSource(IntPtr hDC, UInt32[] uSource) {
            return _GetGenlockSource != null && _GetGenlockSource(hDC, uSource);
        }

        public static Boolean GetGenlockSourceDelay(IntPtr hDC, UInt32[] uDelay) {
            return _GetGenlockSourceDelay != null && _GetGenlockSourceDelay(hDC, uDelay);
        }

        public static Boolean GetGenlockSourceEdge(IntPtr hDC, UInt32[] uEdge) {
            return _GetGenlockSourceEdge != null && _GetGenlockSourceEdge(hDC, uEdge);
        }

        /// <summary>
        /// The flag is written to element 0 of pFlag.
        /// </summary>
        public static Boolean IsEnabledFrameLock(Boolean[] pFlag) {
            return _IsEnabledFrameLock != null && _IsEnabledFrameLock(pFlag);
        }

        public static Boolean IsEnabledGenlock(IntPtr hDC, Boolean[] pFlag) {
            return _IsEnabledGenlock != null && _IsEnabledGenlock(hDC, pFlag);
        }

        public static Boolean QueryFrameLockMaster(Boolean[] pFlag) {
            return _QueryFrameLockMaster != null && _QueryFrameLockMaster(pFlag);
        }

        /// <summary>
        /// Element 0 of each array receives its value.
        /// </summary>
        public static Boolean QueryFrameTracking(UInt32[] pFrameCount, UInt32[] pMissedFrames, float[] pLastMissedUsage) {
            return _QueryFrameTracking != null && _QueryFrameTracking(pFrameCount, pMissedFrames, pLastMissedUsage);
        }

        public static Boolean QueryGenlockMaxSourceDelay(IntPtr hDC, UInt32[] uMaxLineDelay, UInt32[] uMaxPixelDelay) {
            return _QueryGenlockMaxSourceDelay != null && _QueryGenlockMaxSourceDelay(hDC, uMaxLineDelay, uMaxPixelDelay);
        }

        /// <summary>
        /// count entries are read from pAddress, so the array must hold at least that many.
        /// </summary>
        public static Boolean ReleaseImageBufferEvents(IntPtr hDC, IntPtr[] pAddress, UInt32 count) {
            return _ReleaseImageBufferEvents != null && _ReleaseImageBufferEvents(hDC, pAddress, count);
        }

        public static Boolean SetDigitalVideoParameters(IntPtr hDC, Int32 iAttribute, Int32[] piValue) {
            return _SetDigitalVideoParameters != null && _SetDigitalVideoParameters(hDC, iAttribute, piValue);
        }

        /// <summary>
        /// Each color array must hold at least iEntries elements, which the native side reads.
        /// </summary>
        public static Boolean SetGammaTable(IntPtr hDC, Int32 iEntries, UInt16[] puRed, UInt16[] puGreen, UInt16[] puBlue) {
            return _SetGammaTable != null && _SetGammaTable(hDC, iEntries, puRed, puGreen, puBlue);
        }

        public static Boolean SetGammaTableParameters(IntPtr hDC, Int32 iAttribute, Int32[] piValue) {
            return _SetGammaTableParameters != null && _SetGammaTableParameters(hDC, iAttribute, piValue);
        }

        public static Boolean SetStereoEmitterState(IntPtr hDC, UInt32 uState) {
            return _SetStereoEmitterState != null && _SetStereoEmitterState(hDC, uState);
        }

        /// <summary>
        /// Copies a rectangle from the current context's framebuffer into dstCtx; with the field
        /// null, nothing is copied and nothing signals it.
        /// </summary>
        public static void BlitContextFramebuffer(IntPtr dstCtx, Int32 srcX0, Int32 srcY0, Int32 srcX1, Int32 srcY1, Int32 dstX0, Int32 dstY0, Int32 dstX1, Int32 dstY1, Int32 mask, Int32 filter) {
            if(_BlitContextFramebuffer != null) _BlitContextFramebuffer(dstCtx, srcX0, srcY0, srcX1, srcY1, dstX0, dstY0, dstX1, dstY1, mask, filter);
        }

        /// <summary>
        /// id comes from GetGPUIDs; the result is zero either when the entry is unassigned or when
        /// creation failed.
        /// </summary>
        public static IntPtr CreateAssociatedContext(UInt32 id) {
            return _CreateAssociatedContext != null ? _CreateAssociatedContext(id) : IntPtr.Zero;
        }

        /// <summary>
        /// attribList is a zero-terminated list of name and value pairs, and hShareContext may be
        /// IntPtr.Zero to share nothing.
        /// </summary>
        public static IntPtr CreateAssociatedContextAttribs(UInt32 id, IntPtr hShareContext, Int32[] attribList) {
            return _CreateAssociatedContextAttribs != null ? _CreateAssociatedContextAttribs(id, hShareContext, attribList) : IntPtr.Zero;
        }

        public static Boolean DeleteAssociatedContext(IntPtr hglrc) {
            return _DeleteAssociatedContext != null && _DeleteAssociatedContext(hglrc);
        }

        /// <summary>
        /// The fallback 0 is returned for an unassigned entry.
        /// </summary>
        public static UInt32 GetContextGPUID(IntPtr hglrc) {
            return _GetContextGPUID != null ? _GetContextGPUID(hglrc) : 0;
        }

        public static IntPtr GetCurrentAssociatedContext() {
            return _GetCurrentAssociatedContext != null ? _GetCurrentAssociatedContext() : IntPtr.Zero;
        }

        /// <summary>
        /// Returns the number of ids written, at most maxCount, so ids needs maxCount elements; 0
        /// covers both an unassigned entry and no GPUs.
        /// </summary>
        public static UInt32 GetGPUIDs(UInt32 maxCount, UInt32[] ids) {
            return _GetGPUIDs != null ? _GetGPUIDs(maxCount, ids) : 0;
        }

        /// <summary>
        /// data must point to at least size bytes, which the native side may fill; the return value
        /// comes straight from the native function, or 0 when unassigned.
        /// </summary>
        public static Int32 GetGPUInfo(UInt32 id, Int32 property, Int32 dataType, UInt32 size, IntPtr data) {
            return _GetGPUInfo != null ? _GetGPUInfo(id, property, dataType, size, data) : 0;
        }

        /// <summary>
        /// Passing IntPtr.Zero as hglrc releases the current associated context; with the field
        /// null, this returns false and nothing changes.
        /// </summary>
        public static Boolean MakeAssociatedContextCurrent(IntPtr hglrc) {
            return _MakeAssociatedContextCurrent != null && _MakeAssociatedContextCurrent(hglrc);
        }
    }
}
