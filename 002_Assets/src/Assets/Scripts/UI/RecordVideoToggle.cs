/*
 * A toggle that starts video recording and, when switched off, stops the recording and shares the
 * clip.
 */
using Assets.Scripts.Services;
using Assets.Scripts.Services.ContentSharing.Video;
using Assets.Scripts.Extentions;
using UnityEngine;
using Assets.Scripts.UI.Components;

namespace Assets.Scripts.UI
{
    public class RecordVideoToggle : ToggleComponent
    {
        private IVideoRecorder _videoRecorder;

        public IVideoRecorder VideoRecorder
        {
            get
            {
                // Resolved on first access and cached, using the AndroidVideoRecorder singleton.
                return _videoRecorder ?? (_videoRecorder = MonoSingleton<AndroidVideoRecorder>.Instance);
            }
        }

        private void FinishVideoRecording()
        {
            VideoRecorder.StopRecording();
            VideoRecorder.Share();
        }

        protected override void SwitchState()
        {
            if (State.Value)
            {
                base.SwitchState();
                FinishVideoRecording();
            }
            else
            {
                // The toggle flips only after the recorder reports success, so a failed start
                // leaves it off.
                VideoRecorder.StartRecording(result =>
                {
                    if (result)
                    {
                        base.SwitchState();
                    }
                });
            }
        }

        public override void Show()
        {
            // Stays hidden until the session count reaches the unlock round (for example, 2
            // sessions against an unlock round of 3 keeps it hidden) and while the recorder's
            // native UI is active.
            if (GameSettings.GameSessionsAmount < GameSettings.RecordButtonUnlockRound || VideoRecorder.IsNativeUIActive)
            {
                return;
            }

            base.Show();
        }
    }
}
