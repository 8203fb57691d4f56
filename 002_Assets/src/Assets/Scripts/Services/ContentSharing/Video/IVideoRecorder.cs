using System;

namespace Assets.Scripts.Services.ContentSharing.Video
{
    public interface IVideoRecorder
    {
        bool IsRecording { get; }
        // True while a system dialog of the recorder (consent, share chooser) is on screen
        bool IsNativeUIActive { get; }

        void StartRecording(Action<bool> started);
        void StopRecording();
        void Share();
    }
}
