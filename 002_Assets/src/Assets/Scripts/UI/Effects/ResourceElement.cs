/*
 * Flying resource icon that moves across the UI toward a target and credits its amount on arrival.
 * After Awake it stays disabled until Initialize supplies the type, target and amount and turns
 * Update on. Each frame it steps toward the target by the value that _speedCurve gives for the
 * time since Initialize. Within 25 units of the target, it adds the amount to the matching
 * GameData resource, raises Arrived and destroys itself. A light haptic impact plays when the
 * element is created and when it arrives.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI.Effects
{
    [RequireComponent(typeof(RectTransform))]
    public class ResourceElement : MonoBehaviour
    {
        #region Events

        public event Action<ResourceElement, int> Arrived;

        #endregion

        #region Fields

        [SerializeField]
        private AnimationCurve _speedCurve;

        private RectTransform _targetRectTransform;
        private RectTransform _rectTransform;
        private float _startTimestamp;
        private int _actualResourceValue;
        private ResourceType _resourceType;

        #endregion

        #region Public properties

        public RectTransform RectTransform
        {
            get { return _rectTransform; }
        }

        public ResourceType ResourceType
        {
            get { return _resourceType; }
        }

        public int ResourceAmount
        {
            get { return _actualResourceValue; }
        }

        #endregion

        #region Public methods

        public void Initialize(ResourceType resourceType, RectTransform traget, int actualResourceValue)
        {
            _actualResourceValue = actualResourceValue;
            _targetRectTransform = traget;
            // Unscaled time keeps the flight going at the same pace when Time.timeScale is
            // changed, for example during a pause.
            _startTimestamp = Time.unscaledTime;
            _resourceType = resourceType;

            enabled = true;
        }

        #endregion

        #region Unity messages

        private void Awake()
        {
            // Disabled here so Update cannot run before Initialize has set a target.
            enabled = false;
            _rectTransform = GetComponent<RectTransform>();

            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
        }

        private void Update()
        {
            Vector3 diff = _targetRectTransform.position - _rectTransform.position;
            // The step is capped at the remaining distance, so the element never overshoots: 40
            // units away with a curve value of 60, it moves exactly 40. Curve values act as units
            // per frame, since no delta time is applied.
            _rectTransform.position += diff.normalized * Mathf.Min(diff.magnitude, _speedCurve.Evaluate(Time.unscaledTime - _startTimestamp));

            // Arrival is checked after the move, so crediting happens on the same frame the
            // element comes within 25 units.
            if ((_rectTransform.position - _targetRectTransform.position).magnitude < 25)
            {
                switch (_resourceType)
                {
                    case ResourceType.Coins:
                        // Coins are also reported to UIController.AddCoin, which is called before
                        // the stored coin total changes.
                        UIController.AddCoin(_actualResourceValue);
                        GameData.Resources.Coins.Value += _actualResourceValue;
                        break;
                    case ResourceType.Crowns:
                        GameData.Resources.Crowns.Value += _actualResourceValue;
                        break;
                    case ResourceType.Stars:
                        GameData.Resources.Stars.Value += _actualResourceValue;
                        break;

                    // An unknown type is logged, and the element is destroyed without crediting
                    // anything or raising Arrived.
                    default:
                        Debug.LogError("Unexpected resource type: " + _resourceType);
                        Destroy(gameObject);
                        return;
                }

                Arrived.SafeInvoke(this, _actualResourceValue);
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
                Destroy(gameObject);
            }
        }

        #endregion
    }
}
