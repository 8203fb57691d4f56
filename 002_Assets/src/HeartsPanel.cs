/*
 * Tracks hearts through a single recovery time, stored under the "HeartRecovery" key through the
 * project's PlayerPrefs wrapper and compared with UnbiasedTime. Revive pushes that time later by
 * one _recoveryTime period per call. The count is _maxHeart minus the number of periods still left
 * before the stored time. Awake publishes the panel through the static Instance.
 */
using System;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeartsPanel : MonoBehaviour
{
    public static HeartsPanel Instance;
    [SerializeField] private GameObject     _back;
    [SerializeField] private GameObject     _heart;
    [SerializeField] private TextMeshProUGUI _count;
    [SerializeField] private TextMeshProUGUI _timer;
    /// <summary>
    /// Seconds per heart, used with AddSeconds and TotalSeconds.
    /// </summary>
    [SerializeField] private int            _recoveryTime;
    [SerializeField] private string         _format;
    public int CurHearts;
    [SerializeField] private int            _maxHeart;
    private bool                            _isShown;
    [SerializeField] private GameObject     _buyHeartsConfirmationDialog;
    [SerializeField] private GameObject _plusHearts;

    private void Awake()
    {
        Instance =this;
    }

    private void Update()
    {
    }
    
    public void Show()
    {

    }
    
    public void Hide()
    {
    }

    /// <summary>
    /// With no key the count is 5; once the stored time has passed it is _maxHeart. Otherwise, say
    /// _maxHeart 5, _recoveryTime 600 and 1500 seconds left: ceil(2.5) = 3 periods, so 2 hearts.
    /// </summary>
    public int RequestHearts()
    {
        //Restore calculated hearts
        if (UnityEngine.PlayerPrefs.HasKey("HeartRecovery"))
        {
            DateTime restoreTime = Assets.Scripts.Services.PlayerPrefs.GetDateTime("HeartRecovery", new DateTime());
            if (restoreTime < UnbiasedTime.Instance.Now())
            {
                CurHearts = _maxHeart;
                return CurHearts;
            }
            TimeSpan timeLeft = restoreTime - UnbiasedTime.Instance.Now();
            CurHearts = _maxHeart - (int)Math.Ceiling((float)timeLeft.TotalSeconds / _recoveryTime);
            return CurHearts;
        }
        CurHearts = 5;
        return CurHearts;
    }
    
    /// <summary>
    /// With no stored time, or one already in the past, recovery restarts at now plus one period.
    /// Otherwise the existing time is extended by one period, so each call removes one heart from
    /// the next RequestHearts result.
    /// </summary>
    public void Revive()
    {
        if (!UnityEngine.PlayerPrefs.HasKey("HeartRecovery"))
        {
            Assets.Scripts.Services.PlayerPrefs.SetDateTime("HeartRecovery", UnbiasedTime.Instance.Now().AddSeconds(_recoveryTime));
        }
        else
        {
            if (Assets.Scripts.Services.PlayerPrefs.GetDateTime("HeartRecovery", new DateTime()) < UnbiasedTime.Instance.Now())
                Assets.Scripts.Services.PlayerPrefs.SetDateTime("HeartRecovery", UnbiasedTime.Instance.Now().AddSeconds(_recoveryTime));
            else
                Assets.Scripts.Services.PlayerPrefs.SetDateTime("HeartRecovery", Assets.Scripts.Services.PlayerPrefs.GetDateTime("HeartRecovery", new DateTime()).AddSeconds(_recoveryTime));
        }
        Hide();
    }

    /// <summary>
    /// Computes the count with the same formula as RequestHearts and opens the confirmation dialog
    /// only when it is exactly 0.
    /// </summary>
    public void BuyHearts()
    {
        DateTime restoreTime = Assets.Scripts.Services.PlayerPrefs.GetDateTime("HeartRecovery", new DateTime());
        TimeSpan timeLeft = restoreTime - UnbiasedTime.Instance.Now();
        CurHearts = _maxHeart - (int)Math.Ceiling((float)timeLeft.TotalSeconds / _recoveryTime);
        if (CurHearts == 0)
        {
            _buyHeartsConfirmationDialog.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the recovery time to now, so later RequestHearts calls see it as passed and return
    /// _maxHeart.
    /// </summary>
    public void RestoreHearts()
    {
        Assets.Scripts.Services.PlayerPrefs.SetDateTime("HeartRecovery", UnbiasedTime.Instance.Now());
        Show();
    }
}
