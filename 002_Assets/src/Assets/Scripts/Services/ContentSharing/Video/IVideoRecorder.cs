/*
 * Contract for screen recording and for sharing the result. StartRecording reports success through
 * its callback.
 */
using System;

namespace Assets.Scripts.Services.ContentSharing.Video
{
    public interface IVideoRecorder
    {
        bool IsRecording { get; }
        bool IsNativeUIActive { get; }

        void StartRecording(Action<bool> started);
        void StopRecording();
        void Share();
    }
}
