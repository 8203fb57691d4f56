/*
 * Base class for animated windows with a close button. Show activates the object, cancels any
 * pending hide coroutine and plays the Show animation. Hide either deactivates the object at once,
 * or plays Hide and deactivates it when that animation completes. Closed is raised on every Hide
 * call, even while an animated hide is still running. Subclasses reach the animator and close
 * button through protected properties, and a close click starts an animated hide.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public abstract class Window : MonoBehaviour
    {
        #region Events

        public event System.Action<Window> Closed;

        #endregion

        #region Fields

        [SerializeField]
        private ButtonComponent _closeButton;

        [SerializeField]
        private Animator _windowAnimator;

        /// <summary>
        /// Holds the deactivate-after-animation coroutine so Show can stop it; otherwise a Show
        /// right after Hide would be undone when the old hide finished.
        /// </summary>
        private IEnumerator _hideWindowCoroutinePointer;

        #endregion

        #region Public properties

        protected Animator Animator
        {
            get { return _windowAnimator; }
        }

        protected ButtonComponent CloseButton
        {
            get { return _closeButton; }
        }

        #endregion

        #region Unity messages

        protected virtual void Awake()
        {
            // _closeButton must be assigned in the inspector, because Awake subscribes to it
            // without a check.
            _closeButton.Click += OnCloseClick;
        }

        protected virtual void OnDestroy()
        {
            _closeButton.Click -= OnCloseClick;
        }

        #endregion

        #region Public methods

        public virtual void Show()
        {
            gameObject.SetActive(true);

            CoroutinesHolder.Stop(ref _hideWindowCoroutinePointer);

            if (_windowAnimator != null) _windowAnimator.Play("Show");
        }

        public virtual void Hide(bool immediately = false)
        {
            // Without an animator there is nothing to wait for, so the hide becomes immediate.
            immediately = immediately || _windowAnimator == null;

            if (immediately)
            {
                gameObject.SetActive(false);
            }
            else
            {
                _windowAnimator.Play("Hide");
                CoroutinesHolder.AfterNewAnimationComplete(ref _hideWindowCoroutinePointer, _windowAnimator, () =>
                {
                    gameObject.SetActive(false);
                });
            }

            Closed.SafeInvoke(this);
        }

        #endregion

        #region Event handlers

        protected virtual void OnCloseClick(ButtonComponent buttonComponent)
        {
            Hide(false);
        }

        #endregion

    }
}
