/*
 * Turns mouse and keyboard input into the camera and playback state that Render reads. A
 * left-button drag rotates _OrbitCamRot, and a right-button drag or the wheel scales _OrbitCamDist
 * exponentially. Keys seek or pause the video, exit, toggle fullscreen, step _minLevel and toggle
 * raytracer borders. Dragging follows mouse capture: OnMouseDown sets _dragging and takes capture,
 * OnMouseUp releases it, and OnMouseCaptureChanged clears _dragging once capture is gone, so any
 * loss of capture ends the drag.
 */
using System;
using OpenGL4NET;
using System.Windows.Forms;

namespace LORRARO {
    public partial class MainWindow {

        /// <summary>
        /// The distance is multiplied by this base raised to the pixel count, so a 100-pixel
        /// right-drag gives 1.001^100 ≈ 1.105, about 10% farther.
        /// </summary>
        protected float _OrbitCamDistSpeed = 1.001f;
        /// <summary>
        /// The negative sign makes a positive wheel Delta move closer: a Delta of 120 gives
        /// 1.001^-120 ≈ 0.887.
        /// </summary>
        protected float _OrbitCamDistWheelFactor = -1.0f;
        /// <summary>
        /// The angle passed to RotationZYX grows by this much per pixel of mouse movement.
        /// </summary>
        protected float _OrbitCamRotSpeed = 0.2f;
        protected bool _dragging;
        protected int _oldMouseX;
        protected int _oldMouseY;
        protected float _OrbitCamDist;
        protected Matrixf _OrbitCamRot;

        /// <summary>
        /// Init calls this before the first frame, so the orbit state starts at distance 10 with no
        /// extra rotation.
        /// </summary>
        public void OrbitCamReset() {
            _OrbitCamDist = 10.0f;
            _OrbitCamRot = Matrixf.Identity;
        }


        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);

            _dragging = true;
            // Capture keeps mouse events coming while the pointer is outside the window during a
            // drag.
            Capture = true;

            _oldMouseX = e.X;
            _oldMouseY = e.Y;
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);

            // Releasing capture raises OnMouseCaptureChanged, which is where the drag actually
            // ends.
            Capture = false;
        }

        protected override void OnMouseCaptureChanged(EventArgs e) {
            base.OnMouseCaptureChanged(e);

            if (!Capture)
                _dragging = false;
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            if (_dragging) {
                int dx = e.X - _oldMouseX;
                int dy = e.Y - _oldMouseY;

                // The match is exact, so holding both buttons falls to default and changes
                // nothing.
                switch (MouseButtons) {
                    case MouseButtons.Left:
                        // Each move builds only the small increment for this event, and tmp.Mult
                        // combines it with the accumulated rotation before the product replaces
                        // it.
                        Matrixf tmp = Matrixf.RotationZYX(_OrbitCamRotSpeed * dy, _OrbitCamRotSpeed * dx, 0);
                        tmp.Mult(ref _OrbitCamRot);
                        _OrbitCamRot = tmp;
                        break;
                    case MouseButtons.Right:
                        // dx + dy is used, so moving right or down moves the camera away and
                        // moving left or up brings it closer.
                        _OrbitCamDist *= (float)Math.Pow(_OrbitCamDistSpeed, dx + dy);
                        break;
                    default:
                        break;
                }

                // The reference point moves with every event, so dx and dy are per event and not
                // totals since the press.
                _oldMouseX = e.X;
                _oldMouseY = e.Y;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e) {
            base.OnMouseWheel(e);

            _OrbitCamDist *= (float)Math.Pow(_OrbitCamDistSpeed, _OrbitCamDistWheelFactor * e.Delta);
        }
        bool paused = false;
        /// <summary>
        /// t is in seconds and the video clock counts 100 ns ticks: t = -5 moves StartTime to the
        /// current position minus 50,000,000. _ignoreFrames makes a frame handler that is waiting
        /// on the clock return, so the stop can finish. Playback restarts unpaused.
        /// </summary>
        protected void SkipAnimation(double t) {
            if (_videoSource != null) {
                _videoSource.StartTime = _videoSource.currentPosition() + (long)(t * 10000000L);
                _ignoreFrames = true;
                _videoSource.Stop();
                _videoSource.WaitForStop();
                _ignoreFrames = false;
                _videoSource.Start();
                paused = false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            switch (e.KeyCode) {
                case Keys.Left:
                    SkipAnimation(e.Control ? -30 : -5);
                    break;
                case Keys.Right:
                    SkipAnimation(e.Control ? 30 : 5);
                    break;
                case Keys.Space:
                    paused = !paused;
                    if (_videoSource != null)
                        _videoSource.Pause(paused);
                    break;
                case Keys.Escape:
                    Environment.Exit(0);
                    break;
                case Keys.Return:
                    if (e.Alt)
                        ToggleFullScreen();
                    break;
                case Keys.OemMinus:
                case Keys.Subtract:
                    // -1 is the floor; Render passes _minLevel to the raytracer.
                    _minLevel = Math.Max(-1, _minLevel - 1);
                    Console.WriteLine("minLevel = " + _minLevel);
                    break;
                case Keys.Oemplus:
                case Keys.Add:
                    // The ceiling _maxMipLevel is set by CreateMaxMipMap.
                    _minLevel = Math.Min(_maxMipLevel, _minLevel + 1);
                    Console.WriteLine("minLevel = " + _minLevel);
                    break;
                case Keys.B:
                    _progHFRT.VisBorders = !_progHFRT.VisBorders;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Toggles fullscreen.
        /// </summary>
        private void ToggleFullScreen() {
            // A borderless window means fullscreen is active, so the current state is inverted.
            ToggleFullScreen(FormBorderStyle != FormBorderStyle.None);
        }

        private FormWindowState _windowState;

        /// <summary>
        /// Toggles fullscreen.
        /// </summary>
        /// <param name="fullScreen">if set to <c>true</c> toggles to fullscreen.</param>
        private void ToggleFullScreen(bool fullScreen) {
            if (fullScreen) {
                TopMost = true;
                FormBorderStyle = FormBorderStyle.None;
                // The state is saved before maximizing so that leaving fullscreen can restore it,
                // for example to Normal.
                _windowState = WindowState;
                WindowState = FormWindowState.Maximized;
            } else {
                TopMost = false;
                FormBorderStyle = FormBorderStyle.Sizable;
                WindowState = _windowState;
            }
        }
    }
}
