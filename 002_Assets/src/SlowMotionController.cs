/*
 * Eases Time.timeScale down to a target and then back to 1 over several frames. DecreaseTimeScale
 * and RestoreTimeScale set the mode and starting values, Update applies one curve-weighted step
 * per frame, and Instance gives other code access once Start has run.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class SlowMotionController : MonoBehaviour
{
    public static SlowMotionController Instance = null;
    [SerializeField]
    AnimationCurve _curve;
    float _targetScale = 0;

    bool _scalingDown = false;
    bool _restoring = false;
    [SerializeField]
    float _scalingTime = 0;
    float _scalingTimer = 0;

    float _timeScale = 0;
    float _scaleDelta = 0;

    [SerializeField]
    float _restoringTime = 0;

    void Start()
    {
        Instance = this;
    }

    void Update()
    {
        if (_scalingDown)
        {
            // Time.deltaTime is itself scaled, so this timer slows down as the slowdown deepens.
            _scalingTimer += Time.deltaTime;

            // Each step removes the whole delta times the curve value. Going from 1 toward 0.2 (a
            // delta of 0.8), a curve reading of 0.5 gives 0.6.
            _timeScale -= _scaleDelta*_curve.Evaluate(_scalingTimer / _scalingTime);
            Debug.Log("_timeScale " + _timeScale);
            Time.timeScale = _timeScale;

            if (_scalingTimer >= _scalingTime || _timeScale <= _targetScale)
            {
                _scalingDown = false;
                _scalingTimer = 0;
                Time.timeScale = _targetScale;
                // Returning here keeps the restore branch from running in the same frame.
                return;
            }

        }

        if (_restoring)
        {
            _scalingTimer += Time.deltaTime;

            _timeScale += _scaleDelta * _curve.Evaluate(_scalingTimer / _restoringTime);

            Time.timeScale = _timeScale;

            if (_scalingTimer >= _restoringTime || _timeScale >= _targetScale)
            {
                _restoring = false;
                _scalingTimer = 0;
                Time.timeScale = 1;
            }

        }
    }

    public void DecreaseTimeScale(float scale, bool isAutoStoped = false, float time = 0)
    {
        Debug.Log("DecreaseTimeScale");
        _restoring = false;
        _targetScale = scale;
        _scalingDown = true;

        _timeScale = Time.timeScale;
        _scaleDelta = _timeScale - _targetScale;

        _scalingTimer = 0;
        if (_timeScale < 1)
        {
            // When the game is already slowed, the timer starts partway along the curve. With a
            // scaling time of 1, a scale of 0.5 and a target of 0.2, it gives 1*0.3/0.8 = 0.375.
            _scalingTimer = (_scalingTime * _scaleDelta) / (1 - _targetScale);
        }

        if (isAutoStoped)
        {
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(time, ()=> 
            {
                RestoreTimeScale();
            });
        }
    }

    public void RestoreTimeScale()
    {
        Debug.Log("RestoreTimeScale");
        _restoring = true;
        _scalingDown = false;
        // Restoring counts toward _restoringTime. When that phase ends, Update snaps the scale to
        // exactly 1.
        _scalingTimer = 0;

        _timeScale = Time.timeScale;
        _scaleDelta = 1 - _timeScale;

        _targetScale = 1;

    }

}
