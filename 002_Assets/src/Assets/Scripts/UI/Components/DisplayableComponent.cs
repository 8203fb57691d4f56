/*
 * Shows and hides its GameObject, playing Appearance and Disappearance animations on an optional
 * Animator. _hideButtonCoroutinePointer is non-null only while an animated hide is pending. Show
 * uses it to cancel that hide, and Hide uses it to avoid starting a second one.
 */
using System.Collections;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public class DisplayableComponent : MonoBehaviour
    {
        [SerializeField]
        private Animator _showHideAnimator;

        private IEnumerator _hideButtonCoroutinePointer = null;

        public Animator Animator { get { return _showHideAnimator; } }

        public virtual void Show()
        {
            // An active object with no pending hide is already shown. An active object in the
            // middle of a hide is shown again and its hide coroutine stopped.
            if(gameObject.activeSelf && _hideButtonCoroutinePointer == null)
            {
                return;
            }

            gameObject.SetActive(true);

            if(_showHideAnimator != null)
            {
                _showHideAnimator.Play("Appearance");
            }

            CoroutinesHolder.Stop(ref _hideButtonCoroutinePointer);
        }

        public virtual void Hide(bool immediate = false)
        {
            if(!gameObject.activeSelf)
            {
                return;
            }

            if(immediate)
            {
                gameObject.SetActive(false);
                CoroutinesHolder.Stop(ref _hideButtonCoroutinePointer);
            }
            else
            {
                // Without an animator the hide cannot animate, so it logs and deactivates at once.
                // A hide that is already pending is left to finish.
                if(_showHideAnimator == null)
                {
                    Debug.LogError("Unable to play disappear animation on object: " + gameObject.name);
                    gameObject.SetActive(false);
                }
                else if(_hideButtonCoroutinePointer == null)
                {
                    _showHideAnimator.Play("Disappearance");
                    CoroutinesHolder.AfterNewAnimationComplete(ref _hideButtonCoroutinePointer, _showHideAnimator,
                        () =>
                        {
                            gameObject.SetActive(false);
                            _hideButtonCoroutinePointer = null;
                        });
                }
            }
        }
    }
}
