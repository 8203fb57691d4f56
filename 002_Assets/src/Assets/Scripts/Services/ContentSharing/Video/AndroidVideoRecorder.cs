/*
 * Implements IVideoRecorder through the AndroidDevice ScreenRecorder and ShareSheet, recording to
 * one fixed file in persistent data and sharing that same file. IsNativeUIActive is raised before
 * each native call and lowered in its callback, so callers can tell while a system dialog may be
 * showing.
 */
using System;
using System.IO;
using AndroidDevice;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Services.ContentSharing.Video
{
    public class AndroidVideoRecorder : MonoSingleton<AndroidVideoRecorder>, IVideoRecorder
    {
        public bool IsRecording
        {
            get { return ScreenRecorder.IsRecording; }
        }

        public bool IsNativeUIActive { get; private set; }

        private static string VideoPath
        {
            // One fixed path, so Share sends whatever file the last recording left there.
            get { return Path.Combine(Application.persistentDataPath, "gameplay.mp4"); }
        }

        public void StartRecording(Action<bool> started)
        {
            IsNativeUIActive = true;
            ScreenRecorder.StartRecording(VideoPath, result =>
            {
                IsNativeUIActive = false;
                // started receives the recorder's result only after the flag has been lowered.
                started.SafeInvoke(result);
            });
        }

        public void StopRecording()
        {
            ScreenRecorder.StopRecording();
        }

        public void Share()
        {
            IsNativeUIActive = true;
            ShareSheet.ShareFile(VideoPath, "video/mp4", () => IsNativeUIActive = false);
        }
    }
}
