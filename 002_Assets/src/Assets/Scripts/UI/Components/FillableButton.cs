/*
 * Base for buttons with a fill bar: a float progress observable drives the fill image. A bool
 * observable, set once progress reaches 1, drives interactability, the State parameter of the
 * button animator, the icon animator and the extra button. Initialize must be called to connect
 * these handlers, and OnDestroy disconnects them. OnEnable replays both handlers with the current
 * values so visuals match state after activation, then runs the derived Update.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components
{
    public abstract class FillableButton : ButtonComponent
    {
        [SerializeField]
        private Image _fillImage;

        [SerializeField]
        private Animator _iconAnimator;
        [SerializeField]
        private Animator _buttonAnimator;

        [SerializeField]
        private Button _additionalButton;
        private IEnumerator _animationReseter;

        protected abstract void Update();

        private readonly Observable<bool> _isFilled = new Observable<bool>(false);
        private readonly ObservableSingle _progress = new ObservableSingle(0);

        /// <summary>
        /// Calls the derived Update first, so the fill state reflects the latest data before it is
        /// read.
        /// </summary>
        public bool IsFull { get
            {
                Update();
                return _isFilled.Value;
            }
        }

        protected Observable<float> Progress { get { return _progress; } }
        protected Animator ButtonAnimator { get { return _buttonAnimator; } }
        public Button AdditionalButton { get { return _additionalButton; } }

        public virtual void Initialize()
        {
            _isFilled.Changed += IsFilledOnChanged;
            _progress.Changed += ProgressOnChanged;
        }

        protected virtual void OnEnable()
        {
            ProgressOnChanged(_progress.Value);
            IsFilledOnChanged(_isFilled.Value);

            // State 0 means filled and 1 means not filled, matching IsFilledOnChanged.
            ButtonAnimator.SetInteger("State", _isFilled.Value ? 0 : 1);

            Update();

            if(_additionalButton != null)
            {
                // The extra button's listener is added on each enable and removed on each disable,
                // so repeated enable cycles do not stack listeners.
                _additionalButton.onClick.AddListener(OnAdditionalButtonClick);
            }
        }

        protected virtual void OnDisable()
        {
            if(_additionalButton != null)
            {
                _additionalButton.onClick.RemoveListener(OnAdditionalButtonClick);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            _isFilled.Changed -= IsFilledOnChanged;
            _progress.Changed -= ProgressOnChanged;
        }

        protected virtual void OnAdditionalButtonClick()
        {
            OnButtonClick();
        }

        protected virtual void IsFilledOnChanged(bool flag)
        {
            if(flag)
            {
                IsInteractable = true;

                if(_iconAnimator)
                {
                    _iconAnimator.enabled = true;
                }

                CoroutinesHolder.Stop(ref _animationReseter);
                // The animator parameter is only set while the object is active in the hierarchy;
                // OnEnable sets State again on activation.
                if(gameObject.activeInHierarchy)
                {
                    ButtonAnimator.SetInteger("State", 0);
                }

                if(_additionalButton)
                {
                    _additionalButton.gameObject.SetActive(true);
                }
            }
            else
            {
                if(gameObject.activeInHierarchy)
                {
                    ButtonAnimator.SetInteger("State", 1);
                }

                IsInteractable = false;

                if(_iconAnimator)
                {
                    _iconAnimator.enabled = true;
                    // An unfilled icon is restarted at the start of its current state, and its
                    // animator is disabled on the next frame, which leaves it still on that first
                    // frame. Filling again cancels the pending disable.
                    _iconAnimator.Play(_iconAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0);
                    CoroutinesHolder.NextFrame(ref _animationReseter, () =>
                    {
                        _iconAnimator.enabled = false;
                    });
                }

                if(_additionalButton)
                {
                    _additionalButton.gameObject.SetActive(false);
                }
            }
        }

        protected virtual void ProgressOnChanged(float value)
        {
            _fillImage.fillAmount = value;

            // Any value of 1 or more counts as filled, so 0.99 is not filled and 1.2 is.
            _isFilled.Value = value >= 1;
        }
    }
}
