/*
 * When a player with a CharacterController enters the flail head's trigger, it knocks the player
 * back with PowerBump unless the head is spiked, plays the hit sound if sounds are on, and shakes
 * the camera.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Services;

public class OrkFlailHead : MonoBehaviour
{

	private AudioSource _audioSource;
	[SerializeField] private AudioClip _hitSound;      
    [SerializeField] private bool _isSpiked;

    void Start()
    {
        _audioSource = gameObject.GetComponent<AudioSource>();
    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (myTrigger.gameObject.layer == (int)Layer.Player && myTrigger.gameObject.GetComponent<CharacterController>())
        {
            CharacterController cntrl = myTrigger.gameObject.GetComponent<CharacterController>();
            if (cntrl != null)
            {
                // A spiked head skips only the bump; the sound and camera shake still happen.
                if (!_isSpiked)
                {
                    cntrl.PowerBump();
                }

                if (!GameData.Settings.IsSoundsTurnedOff)
                {
                    _audioSource.PlayOneShot(_hitSound);
                }

                CameraScript.Shake();
            }
        }
    }
}
