/*
 * Clickable on/off toggle whose state lives in an observable bool, seeded from the serialized
 * _isOn value. Each pointer click flips the state and plays the UI click sound. Every state
 * change, and every enable, copies the value into the animator's IsOn parameter.
 */
using Assets.Scripts.Extentions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Components
{
    [RequireComponent(typeof(Animator))]
    public class ToggleComponent : DisplayableComponent, IPointerClickHandler
    {
        #region Fields

        [SerializeField]
        private bool _isOn;

        private Animator _animator;

        private Observable<bool> _state;

        #endregion

        #region Public properties

        public Observable<bool> State
        {
            // Lazy creation lets other code read or subscribe to State before Awake runs, and the
            // first value still comes from the inspector field.
            get { return _state ?? (_state = new Observable<bool>(_isOn)); }
        }

        #endregion

        #region Unity messages

        protected virtual void Awake()
        {
            _animator = GetComponent<Animator>();
            State.Changed += StateOnChanged;
        }

        private void StateOnChanged(bool flag)
        {
            _animator.SetBool("IsOn", flag);
        }

        private void OnEnable()
        {
            // The parameter is reapplied on enable so the animation matches State after the object
            // is reactivated.
            _animator.SetBool("IsOn", State.Value);
        }

        #endregion

        #region Private methods

        protected virtual void SwitchState()
        {
            State.Value = !State.Value;
            UiAudioManager.Instance.PlayButtonClick();
        }

        #endregion

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            SwitchState();
        }
    }
}
