/*
 * Plays the saw's "Up" and "Down" animations in an endless loop, with each next step scheduled
 * through the shared CoroutinesHolder. Each pause is counted from the previous Play call, so it
 * includes the clip's length. For example, with a start delay of 1, a top pause of 2 and a bottom
 * pause of 3, "Up" plays at 1s, "Down" at 3s and "Up" again at 6s.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class SawController : MonoBehaviour
{
    private Animator _animator;
    [SerializeField]
    private float _pauseBot;
    [SerializeField]
    private float _pauseTop;
    [SerializeField]
    private float _startDelay;

    void Start()
    {
        _animator = GetComponent<Animator>();
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_startDelay, () => GoUp());
    }

    void Update()
    {
    }

    void GoUp()
    {
        _animator.Play("Up");
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_pauseTop, () => GoDown());
    }

    void GoDown()
    {
        _animator.Play("Down");
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_pauseBot, () => GoUp());
    }
}
