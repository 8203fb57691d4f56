/*
 * Shows a bar object, plays its "Fill" animation and hides it again after a timeout set in the
 * inspector. Start copies the inspector values into statics, so other code can call Activation and
 * Deactivation without a reference, but only after Start has run.
 */
using UnityEngine;

public class TeleportActivationBar : MonoBehaviour
{
    [SerializeField]
    private GameObject _bar = null;
    [SerializeField]
    private static GameObject _barStatic = null;

    [SerializeField]
    private static bool _isActive = false;
    [SerializeField]
    private float _hideTimeout = 0;
    private static float _hideTimeoutStatic = 0;
    [SerializeField]
    private static float _hideTimer = 0;

    void Start()
    {
        _barStatic = _bar;
        _hideTimer = _hideTimeout;
        _hideTimeoutStatic = _hideTimeout;
    }

    private void Update()
    {
        if(_isActive)
        {
            // Counts down only while active, so a 2-second timeout hides the bar about 2 seconds
            // after activation.
            _hideTimer -= Time.deltaTime;
            if(_hideTimer <= 0)
            {
                Deactivation();
            }
        }
    }

    public static void Activation()
    {
        _barStatic.gameObject.SetActive(true);
        _barStatic.GetComponent<Animator>().Play("Fill");
        _isActive = true;
        // Resetting the timer here means activating the bar while it is already shown restarts the
        // full countdown.
        _hideTimer = _hideTimeoutStatic;
    }

    public static void Deactivation()
    {
        _isActive = false;
        _barStatic.gameObject.SetActive(false);
    }
}
