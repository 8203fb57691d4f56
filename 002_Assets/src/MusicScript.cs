/*
 * Fades four music layers toward per-layer target volumes. The public game-flow methods only
 * change the target fields, and Update moves each AudioSource's volume toward its target every
 * frame. UpdateState ties the component to the music setting. When music is off it stores and
 * zeroes every volume and disables the component, which halts all fading. When music is back on it
 * restores the stored volumes. Other scripts reach the component through the static Instance
 * field, which is assigned in Start.
 */
using UnityEngine;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;

public class MusicScript : MonoBehaviour {

	[SerializeField]
	private AudioSource _backgroundTrack;
	[SerializeField]
	private AudioSource _melodicTrack;
    [SerializeField]
    private AudioSource _tropicsTrack;
    [SerializeField]
	private AudioSource _ghostvilleTrack;

    private float _backTargertVol;
    private float _melodicTargetVol;
    private float _tropicsTargetVol;
    private float _ghostvilleTargetVol;

    [SerializeField]
	private float _backMaxVol;
	[SerializeField]
	private float _melodicMaxVol;
	[SerializeField]
	private float _tropicsMaxVol;
	[SerializeField]
	private float _ghostvilleMaxVol;

    public static MusicScript Instance;

    [SerializeField]
	private int _melodicStartPoints;

    private float _previousBackgroundVolume;
    private float _previousMelodicVolume;
    private float _previousTropicsVolume;
    private float _previousGhostvileVolume;

    void Start () {
        _melodicTargetVol = _melodicMaxVol;
        Instance = this;
        _previousMelodicVolume = _melodicTrack.volume;
        _previousBackgroundVolume = _backgroundTrack.volume;
        _previousTropicsVolume = _tropicsTrack.volume;
        _previousGhostvileVolume = _ghostvilleTrack.volume;

        UpdateState();
    }


    void Update () {
        // Each track moves by a fixed amount per second (0.3 for background and melodic, 0.6 for
        // the two world tracks) without clamping, so it settles within one frame's step of its
        // target; at 60 fps the background step is about 0.3 × 0.0167 ≈ 0.005.
        if (_backgroundTrack.volume < _backTargertVol)
        {
            _backgroundTrack.volume += Time.deltaTime * 0.3f;

        } else if (_backgroundTrack.volume > _backTargertVol)
        {
            _backgroundTrack.volume -= Time.deltaTime * 0.3f;
        }

        if (_melodicTrack.volume < _melodicTargetVol)
        {
            _melodicTrack.volume += Time.deltaTime * 0.3f;

        } else if (_melodicTrack.volume > _melodicTargetVol)
        {
           _melodicTrack.volume -= Time.deltaTime * 0.3f;
        }

        if (_tropicsTrack.volume < _tropicsTargetVol)
        {
            _tropicsTrack.volume += Time.deltaTime * 0.6f;

        } else if (_tropicsTrack.volume > _tropicsTargetVol)
        {
           _tropicsTrack.volume -= Time.deltaTime * 0.6f;
        }

        if (_ghostvilleTrack.volume < _ghostvilleTargetVol)
        {
            _ghostvilleTrack.volume += Time.deltaTime * 0.6f;

        } else if (_ghostvilleTrack.volume > _ghostvilleTargetVol)
        {
           _ghostvilleTrack.volume -= Time.deltaTime * 0.6f;
        }
    }

	public void GameStart()
	{
        // Tropics and Ghostland have their own tracks, so only the other worlds swap the melodic
        // layer for the full-volume background when play begins.
        if ((WorldName)LevelController.CurrentWorldName != WorldName.Tropics && (WorldName)LevelController.CurrentWorldName != WorldName.Ghostland)
        {
            _backTargertVol = _backMaxVol;
            _melodicTargetVol = 0;
        }
	}

	public void GameOver()
	{
        // Outside Ghostland the background fades out and the melodic layer returns at 80% of its
        // maximum, e.g. a max of 0.5 gives a target of 0.4.
        if ((WorldName)LevelController.CurrentWorldName != WorldName.Ghostland)
        {
            _backTargertVol = 0;
            _melodicTargetVol = _melodicMaxVol * 0.8f;
        }
	}

    public void GameReset()
    {
        _backTargertVol = 0;
        _melodicTargetVol = _melodicMaxVol * 0.8f;
        _tropicsTargetVol = 0;
        _ghostvilleTargetVol = 0;
        // Targets are zeroed first so the tracks fade, and AfterSeconds is handed a one-second
        // delay together with the tropics track's Stop.
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(1f, _tropicsTrack.Stop);
    }

	public void DistUpdate(int points)
	{
        if ((WorldName)LevelController.CurrentWorldName != WorldName.Tropics && (WorldName)LevelController.CurrentWorldName != WorldName.Ghostland)
        {
            // The check reads the track's actual volume, not the target, so each qualifying call
            // adds 0.02 to the target until the faded volume itself reaches _melodicMaxVol.
            if (points > _melodicStartPoints && _melodicTrack.volume < _melodicMaxVol)
            {
                _melodicTargetVol += 0.02f;
            }
        }
	}

	public void TropicsStart()
	{
		_melodicTargetVol = 0;
		_backTargertVol = 0;
        _ghostvilleTargetVol = 0;
        _tropicsTargetVol = 0.6f;

        if (!GameData.Settings.IsMusicTurnedOff)
        {
            _tropicsTrack.Play();
        }
    }

    public void GhostvilleStart()
	{
		_melodicTargetVol = 0;
		_backTargertVol = 0;
        _tropicsTargetVol = 0;
        _ghostvilleTargetVol = 0.6f;

        if (!GameData.Settings.IsMusicTurnedOff)
        {
            _ghostvilleTrack.Play();
        }
    }

  
    public void UpdateState()
    {
        // Disabling the component stops Update, so the zeroed volumes stay at zero instead of
        // fading back toward their targets.
        enabled = !GameData.Settings.IsMusicTurnedOff;

        if (enabled)
        {
            _melodicTrack.volume = _previousMelodicVolume;
            _backgroundTrack.volume = _previousBackgroundVolume;
            _tropicsTrack.volume = _previousTropicsVolume;
            _ghostvilleTrack.volume = _previousGhostvileVolume;
        }
        else
        {
            // Volumes are stored before zeroing, so the next call with music on restores the exact
            // levels reached, including a half-finished fade.
            _previousMelodicVolume = _melodicTrack.volume;
            _melodicTrack.volume = 0;

            _previousBackgroundVolume = _backgroundTrack.volume;
            _backgroundTrack.volume = 0;

            _previousTropicsVolume = _tropicsTrack.volume;
            _tropicsTrack.volume = 0;

            _previousGhostvileVolume = _ghostvilleTrack.volume;
            _ghostvilleTrack.volume = 0;
        }
    }
}
