/*
 * Plays one-shot UI sound effects through the AudioSource on its own GameObject and hands out the
 * hero jump and dash clip lists. Other code reaches it through the static Instance set in Awake,
 * so Awake must run before any call. Each Play method checks Settings.IsSoundsTurnedOff at the
 * moment it is called and plays nothing while sounds are off. UpdateState applies the same setting
 * to the source volume, muting it and later restoring the last nonzero volume.
 */
using System.Collections.Generic;
using static Assets.Scripts.Services.GameData;
using UnityEngine;

public class UiAudioManager : MonoBehaviour
{

    [SerializeField] private AudioClip _kingChestOpenSound;
    [SerializeField] private AudioClip _newScreenAppearSound;
    [SerializeField] private AudioClip _buttonClick;
    [SerializeField] private AudioClip _purchaseWindow1;
    [SerializeField] private AudioClip _purchaseWindow2;
    [SerializeField] private AudioClip _windowDisappear;
    [SerializeField] private AudioClip _windowAppear;
    [SerializeField] private AudioClip _collectCurrency;
    [SerializeField] private AudioClip _openChestSound;
    [SerializeField] private AudioClip _newHelmSound;
    [SerializeField] private AudioClip _dragonSound;
    [SerializeField] private AudioClip _thunderSound;
    [SerializeField] private AudioClip _buttonAppearanceSound;

    /// <summary>
    /// Holds whichever instance ran Awake last. A later instance replaces an earlier one.
    /// </summary>
    [SerializeField]
    public static UiAudioManager Instance;
    private AudioSource _audioSource;
    /// <summary>
    /// Last nonzero volume of the source, restored by UpdateState when sounds are turned back on.
    /// </summary>
    private float _previousVolume;

  
    public List<AudioClip> _heroJumpSounds;
    public List<AudioClip> _heroDashSounds;
    



    private void Awake()
    {
        Instance = this;
        // The AudioSource must be on the same GameObject. Without it, reading the volume on the
        // next line throws.
        _audioSource = GetComponent<AudioSource>();
        _previousVolume = _audioSource.volume;
        
    }

    public void PlayKingChest()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_kingChestOpenSound);
    }

    public void PlayNewScreenAppear()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_newScreenAppearSound);
    }

    public void PlayButtonClick()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_buttonClick);
    }

    public void PlayPurchaseWindow1()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_purchaseWindow1);
    }

    public void PlayPurchaseWindow2()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_purchaseWindow2);
    }

    public void PlayWindowDisappear()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_windowDisappear);
    }

    public void PlayWindowAppear()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_windowAppear);
    }

    /// <summary>
    /// Example: with volume 0.8 and sounds off, 0.8 is saved and the volume is set to 0. A second
    /// call while sounds are still off sees volume 0 and keeps 0.8. Turning sounds back on then
    /// restores 0.8.
    /// </summary>
    public void UpdateState()
    {
        if (Settings.IsSoundsTurnedOff)
        {
            // Without this guard, repeated calls while muted would overwrite the saved volume with
            // 0.
            if (_audioSource.volume > 0)
                _previousVolume = _audioSource.volume;
            _audioSource.volume = 0;
        }
        else
        {
            _audioSource.volume = _previousVolume;
        }
    }

    public void PlayCollectCurrency()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_collectCurrency);
    }

    public void PlayOpenChestSound()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_openChestSound);
    }

    public void PlayNewHelmSound()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_newHelmSound);
    }

    public void PlayDragonSound()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_dragonSound);
    }

    public void PlayButtonAppearanceSound()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_buttonAppearanceSound);
    }

    public void PlayThunderSound()
    {
        if (!Settings.IsSoundsTurnedOff)
            _audioSource.PlayOneShot(_thunderSound);
    }

    /// <summary>
    /// Returns the stored list itself, so a caller's changes alter the list used by every other
    /// caller.
    /// </summary>
    public List<AudioClip> GetHeroJumpSounds()
    {
        return _heroJumpSounds;
    }


    public List<AudioClip> GetHeroDashSounds()
    {
        return _heroDashSounds;
    }
    
  
}
