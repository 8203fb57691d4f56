/*
 * Controls a falling hammer that a scroll spawns. On Start it is pushed downward, schedules its
 * own fade-out, and caches its audio source. Its first contact with a layer-8 object shakes the
 * camera and plays the landing sound. Attack, called with a monster, plays the hit sound, deals
 * the linked scroll's damage credited to the scroll owner, and reports a kill back through
 * Scroll.Kill.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class GreatHammer : MonoBehaviour
{
    public Scroll Scroll;
    [SerializeField]
    private float _lifeTime;

    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip _hitSound;
    [SerializeField]
    private AudioClip _landSound;

    private bool _isLanded;

    private void Start()
    {
        // AddForce runs once here with the default force mode, so this push is applied on a single
        // physics step.
        GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, -5000f));
        // Disappearance then hides the hammer and destroys it one second later, so it exists for
        // _lifeTime plus one second.
        CoroutinesHolder.Instance.AfterSeconds(_lifeTime, Disappearance);
        // _audioSource is assigned only here, so Attack and the landing sound depend on Start
        // having run.
        _audioSource = GetComponent<AudioSource>();
    }

    public void Attack(Monster monster)
    {
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_hitSound);
        }

        if (monster != null && !monster.IsDead)
        {
            if (Scroll != null)
            {
                // The hit is attributed to the scroll owner's GameObject, with no weapon type and
                // the scroll's damage value.
                monster.ReceiveDamage(Scroll.Owner.gameObject, Assets.Scripts.Player.Weapons.WeaponType.None, Scroll.Damage);
            }

            // IsDead is checked again after the damage, so a kill is reported only when this hit
            // ended the monster.
            if (monster.IsDead && Scroll != null)
            {
                Scroll.Kill();
            }
        }

        CameraScript.Shake();
    }

    private void Disappearance()
    {
        GetComponent<Animator>().Play("Hide");
        CoroutinesHolder.Instance.AfterSeconds(1f, () => { Destroy(gameObject); });
    }

    private void OnCollisionEnter2D(Collision2D Coll)
    {
        CollisionDetection(Coll);
    }

    private void CollisionDetection(Collision2D Coll)
    {
        foreach (ContactPoint2D myContact in Coll.contacts)
        {
            // _isLanded is set on the first layer-8 contact, so the shake and landing sound happen
            // once per hammer.
            if (Coll.gameObject.layer == 8 && !_isLanded)
            {
                _isLanded = true;
                CameraScript.Shake();
                if (!GameData.Settings.IsSoundsTurnedOff)
                {
                    _audioSource.PlayOneShot(_landSound);
                    _audioSource.PlayOneShot(_landSound);
                }
            }
        }
    }
}
