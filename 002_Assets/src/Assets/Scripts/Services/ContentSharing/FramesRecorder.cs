/*
 * Keeps a rolling set of scaled-down renders of the main camera during play, plus a last frame.
 * LateUpdate captures a frame every _frameTime seconds while the game is started. It creates
 * textures until _framesCount exist, then reuses the oldest. Every round start destroys the stored
 * textures and empties the list. TakeScreenshot renders one more frame at end of frame, keeps it
 * as LastFrame or destroys it, and then calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Services.ContentSharing
{
    public class FramesRecorder : MonoSingleton<FramesRecorder>
    {
        [SerializeField]
        private float _frameTime = 0.1f;
        [SerializeField]
        private int _framesCount = 30;
        /// <summary>
        /// Shrinks each frame; at 0.25, a 1080x1920 screen gives 270x480 textures.
        /// </summary>
        [SerializeField]
        private float _scale = 0.25f;

        private readonly List<RenderTexture> _frames = new List<RenderTexture>();
        private RenderTexture _lastFrame;
        private float _timestamp;

        public float FrameTime
        {
            get { return _frameTime; }
        }

        // A copy: the viewer clears the list it is given
        public List<RenderTexture> Frames
        {
            get { return new List<RenderTexture>(_frames); }
        }

        public RenderTexture LastFrame
        {
            get { return _lastFrame; }
        }

        protected override void Awake()
        {
            base.Awake();
            GameController.RoundStarted += GameControllerOnRoundStarted;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GameController.RoundStarted -= GameControllerOnRoundStarted;
        }

        private void GameControllerOnRoundStarted()
        {
            foreach (var frame in _frames)
            {
                Destroy(frame);
            }
            Destroy(_lastFrame);
            _frames.Clear();
        }

        private void LateUpdate()
        {
            if (GameController.isGameStarted && Time.time - _timestamp >= _frameTime)
            {
                _timestamp = Time.time;

                // When the list is full, the oldest texture at index 0 is taken out, rendered into
                // again and appended. The list therefore stays oldest first and never passes
                // _framesCount. With 0.1 s and 30 frames, it spans about the last 3 seconds.
                var frame = _frames.Count < _framesCount ? CreateFrame() : _frames[0];
                _frames.Remove(frame);
                _frames.Add(Capture(frame));
                _lastFrame = frame;
            }
        }

        public void TakeScreenshot(Action onDone, bool asLastFrame)
        {
            StartCoroutine(TakeScreenshotCoroutine(onDone, asLastFrame));
        }

        private IEnumerator TakeScreenshotCoroutine(Action onDone, bool asLastFrame)
        {
            yield return new WaitForEndOfFrame();

            // This texture is new and outside the rolling list; if asLastFrame is false it is
            // destroyed at once.
            var screenshot = Capture(CreateFrame());
            if (asLastFrame)
            {
                _lastFrame = screenshot;
            }
            else
            {
                Destroy(screenshot);
            }

            onDone.SafeInvoke();
        }

        private RenderTexture CreateFrame()
        {
            return new RenderTexture((int) (Screen.width * _scale), (int) (Screen.height * _scale), 24);
        }

        private static RenderTexture Capture(RenderTexture frame)
        {
            var camera = Camera.main;
            camera.targetTexture = frame;
            camera.Render();
            camera.targetTexture = null;
            return frame;
        }
    }
}
