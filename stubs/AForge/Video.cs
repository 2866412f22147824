// Replacement for the AForge video library (AForge.Video): the event types of the
// stand-in for the DirectShow file source, which decodes through ffmpeg.
using System;
using System.Drawing;

namespace AForge.Video {
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public delegate void PlayingFinishedEventHandler(object sender, ReasonToFinishPlaying reason);

    public delegate void VideoSourceErrorEventHandler(object sender, VideoSourceErrorEventArgs eventArgs);

    public enum ReasonToFinishPlaying {
        EndOfStreamReached
    }

    public class NewFrameEventArgs : EventArgs {
        public NewFrameEventArgs(Bitmap frame) {
            Frame = frame;
        }

        // A new bitmap for every frame, disposed by the source once the handlers return.
        public Bitmap Frame { get; }
    }

    public class VideoSourceErrorEventArgs : EventArgs {
        public VideoSourceErrorEventArgs(string description) {
            Description = description;
        }

        public string Description { get; }
    }
}
