/*
 * Plays a list of RenderTextures as a looping flipbook in a RawImage, first resizing the
 * RectTransform to match the first frame's aspect ratio. Initialize must run before Show, because
 * it captures the base width and height that SetSize scales from. Show stores the frames and shows
 * frame 0 at once. Update then advances one frame each time more than _frameTime seconds have
 * passed. Hide clears the list and deactivates the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class LastMoments : MonoBehaviour
    {
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private RawImage _rawImage;

        /// <summary>
        /// Base size read from the rect in Initialize; SetSize keeps one of these two values and
        /// scales the other.
        /// </summary>
        private float _width;
        private float _height;
        
        private float _timestamp;
        private List<RenderTexture> _frames;
        private int _currentIndex;
        private float _frameTime;

        public void Initialize()
        {
            _width = _rectTransform.sizeDelta.x;
            _height = _rectTransform.sizeDelta.y;
        }

        private void Update()
        {
            // Show resets _timestamp to 0, so the direct Update call there swaps in frame 0 unless
            // _frameTime is at least Time.time.
            if (Time.time - _timestamp > _frameTime)
            {
                // Post-increment shows the current frame and then moves on; the check below wraps
                // to 0 after the last frame.
                _rawImage.texture = _frames[_currentIndex++];
                _timestamp = Time.time;
                if (_currentIndex == _frames.Count)
                {
                    _currentIndex = 0;
                }
            }
        }

        private void SetSize(RenderTexture texture)
        {
            // Wide frames keep the base height: a 200x100 texture with base height 300 gives
            // 600x300. Tall or square frames keep the base width: 100x200 with base width 300
            // gives 300x600.
            if (texture.width > texture.height)
            {
                var ratio = texture.width/(float)texture.height;
                _rectTransform.sizeDelta = new Vector2(_height*ratio, _height);
            }
            else
            {
                var ratio = texture.height/(float)texture.width;
                _rectTransform.sizeDelta = new Vector2(_width, _width*ratio);
            }
        }

        public void Show(List<RenderTexture> frames, float frameTime)
        {
            if (frames.Count > 0)
            {
                SetSize(frames[0]);
                
                _frames = frames;
                _frameTime = frameTime;
                _timestamp = 0;
                _currentIndex = 0;
                // Frame 0 is shown right away; Update stays enabled only for two or more frames,
                // so a single frame stays still. An empty list changes nothing.
                Update();
                enabled = frames.Count > 1;
                
                gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            if (_frames != null)
            {
                // _frames is the same list instance passed to Show, so this also empties the
                // caller's list.
                _frames.Clear();
                _frames = null;
            }
            
            gameObject.SetActive(false);
        }
    }
}
