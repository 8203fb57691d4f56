/*
 * Mutes and unmutes every AudioSource under this object, inactive ones included, to follow the
 * sound setting. Awake records each volume, and UpdateState zeroes them when sounds are off and
 * puts the recorded values back when they are on.
 */
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class SoundSilentModeHelper : MonoBehaviour
    {
        AudioSource[] _audioSources;
        float[] _volumes;

        void Awake()
        {
            _audioSources = GetComponentsInChildren<AudioSource>(true);

            _volumes = new float[_audioSources.Length];

            for (int i = 0; i < _audioSources.Length; i++)
            {
                _volumes[i] = _audioSources[i].volume;
            }

            UpdateState();
        }

        public void UpdateState()
        {
            // Guards calls made before Awake has cached the sources.
            if(_audioSources == null) return;

            if (GameData.Settings.IsSoundsTurnedOff)
            {
                for (int i = 0; i < _audioSources.Length; i++)
                {
                    // Only nonzero volumes are recorded, so muting twice keeps the real volume
                    // instead of storing 0.
                    if (_audioSources[i].volume > 0)
                        _volumes[i] = _audioSources[i].volume;

                    _audioSources[i].volume = 0;
                }
            }
            else
            {
                for (int i = 0; i < _audioSources.Length; i++)
                {
                    _audioSources[i].volume = _volumes[i];
                }
            }
        }

    }
}
