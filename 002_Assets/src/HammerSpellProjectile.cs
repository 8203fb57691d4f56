/*
 * A thrown hammer that gets one push along x by Force at start and is destroyed after LifeTime
 * seconds. On contact, a living Monster on layer 21 or 9 takes _scroll's Damage, credited to the
 * scroll owner, and a kill is reported through _scroll.Kill. Objects on the TriggerInteraction
 * layer get "Trig". HammerSpell.Use sets the public _scroll field right after Instantiate, so it
 * is in place before Start or any trigger runs.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class HammerSpellProjectile : MonoBehaviour
{
    public HammerSpell _scroll;

	public float Force;
	private Rigidbody2D _rigidbody;
	public float LifeTime;
	private AudioSource _audioSource;
	[SerializeField]
	private AudioClip _hitSound;

	private void Start()
	{
		_rigidbody = GetComponent<Rigidbody2D>();
		// A single AddForce in the default Force mode, so the throw speed depends on Force and the
		// body's mass. The sign of Force sets the direction; for example, a negative value throws
		// left.
		_rigidbody.AddForce(new Vector2(Force, 0f));
		_audioSource = GetComponent<AudioSource>();
		CoroutinesHolder.Instance.AfterSeconds(LifeTime, () => {
			Destroy(gameObject);
        });
	}

    private void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
        {
            if ((bool)myTrigger.gameObject.GetComponent<Monster>())
            {
                var monster = myTrigger.gameObject.GetComponent<Monster>();
                if (monster != null && !monster.IsDead)
                {
                    monster.ReceiveDamage(_scroll.Owner.gameObject, Assets.Scripts.Player.Weapons.WeaponType.None, _scroll.Damage);
                    if (!GameData.Settings.IsSoundsTurnedOff)
                    {
                        _audioSource.PlayOneShot(_hitSound);
                    }

                    if (monster.IsDead)
                    {
                        _scroll.Kill();
                    }
                }
            }

            CameraScript.Shake();
        }
        else if (myTrigger.gameObject.layer == (int)Consts.Layers.TriggerInteraction)
        {
            myTrigger.gameObject.SendMessage("Trig");
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.PlayOneShot(_hitSound);
            }
        }
    }
}
