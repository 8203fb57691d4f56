/*
 * Handles a boulder that loses hit points when the player strikes it. It also lets others know
 * through a static event when it breaks. Each player collision lowers hit points at most once: a
 * horizontal side hit only counts while the player dashes, and a hit with a pure vertical normal
 * always counts. The _solid object stays visible while more than one hit point is left. When the
 * boulder breaks, its own sprite and collider are swapped for physics-driven parts.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class BoulderScript : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners get every boulder's destruction with the boulder passed in.
    /// </summary>
    public static event System.Action<BoulderScript> Destroyed;

    [SerializeField] private int _hitPoints;
    private Transform _transform;
    private AudioSource _audioSource;
    [SerializeField] private AudioClip _hitSound;
    [SerializeField] private Animator _flashAnimator;
    private bool _isHited;
    [SerializeField] private GameObject _solid;

    [SerializeField]
    private BoulderPartScript[] _boulderParts;

    private void Start()
    {
        _transform = transform;

        if (_hitPoints > 1)
        {
            _solid.gameObject.SetActive(true);
        }
        else
        {
            _solid.gameObject.SetActive(false);
        }

        _audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
    }

    private void DestroyBoulder()
    {
        // _isHited makes the break run only once.
        if (_isHited)
        {
            return;
        }

        GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<BoxCollider2D>().enabled = false;
        _isHited = true;
        GetComponent<Rigidbody2D>().isKinematic = true;

        for (int i = 0; i <= _boulderParts.Length - 1; i++)
        {
            // The parts become non-kinematic so physics moves them after Shot is called.
            _boulderParts[i].GetComponent<Rigidbody2D>().isKinematic = false;

            _boulderParts[i].Shot();
        }

        Destroyed.SafeInvoke(this);
    }

    private void OnCollisionEnter2D(Collision2D Coll)
    {
        if (Coll.gameObject.layer == (int)Layer.Player)
        {
            foreach (var v in Coll.contacts)
            {
                if (v.normal.x > 0)
                {
                    // Only an exact zero y normal counts as a side hit.
                    if (v.normal.y == 0)
                    {
                        if (GameController.PlayerCharacter.IsDashing)
                        {
                            _hitPoints--;
                            CameraScript.Shake();
                            if (!GameData.Settings.IsSoundsTurnedOff)
                            {
                                _audioSource.PlayOneShot(_hitSound);
                            }
                            _flashAnimator.Play("Flash");
                            // Example with 3 hit points: the first dash hit leaves 2 and bumps the
                            // player. The second leaves 1, hides _solid and bumps the player. The
                            // third breaks the boulder.
                            if (_hitPoints == 1)
                            {
                                _solid.gameObject.SetActive(false);
                            }
                            if (_hitPoints <= 0)
                            {
                                DestroyBoulder();
                            }
                            else
                            {
                                GameController.PlayerCharacter.Bump();
                            }
                            // Breaking out of the loop means only one contact is counted per
                            // collision.
                            break;
                        }
                    }
                }
                else if (v.normal.x == 0)
                {
                    // Unlike a side hit, this hit needs no dash and gives no camera shake or bump.
                    if (v.normal.y > 0)
                    {
                        _hitPoints--;
                        if (!GameData.Settings.IsSoundsTurnedOff)
                        {
                            _audioSource.PlayOneShot(_hitSound);
                        }
                        _flashAnimator.Play("Flash");
                        if (_hitPoints == 1)
                        {
                            _solid.gameObject.SetActive(false);
                        }
                        if (_hitPoints <= 0)
                        {
                            DestroyBoulder();
                        }
                        break;
                    }
                }
            }
        }
    }
}
