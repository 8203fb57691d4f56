/*
 * Meteor pushed by a fixed force on Initialize; its first trigger hit with layer 9, 21 or 8
 * detonates it, spawning an explosion given the same spell.
 */
using UnityEngine;

public class ASMeteor : MonoBehaviour
{
    [SerializeField]
    private float _lifeTime;
    private ArmageddonSphereSpell _spell;
    [SerializeField]
    private Vector2 _force;

    private bool _isUltimate;

    private bool _isDetonated;

    [SerializeField]
    private MeteorExplosion _explosionPrefab;

    [SerializeField]
    private Vector3 _detonationOffset;

    /// <summary>
    /// Call after spawning: without it no force is applied and the explosion gets a null spell.
    /// </summary>
    public void Initialize(ArmageddonSphereSpell spell)
    {
        _spell = spell;

        GetComponent<Rigidbody2D>().AddForce(_force);

        Destroy(gameObject, _lifeTime);
    }

    private void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (myTrigger.gameObject.layer == 9 || myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 8)
        {
            if (!_isDetonated)
            {
                Detonate();
            }
        }
    }

    private void Detonate()
    {
        _isDetonated = true;

        // Detonation makes the meteor inert and invisible but keeps it alive two more seconds,
        // unless the earlier lifetime destroy fires first.
        GetComponent<BoxCollider2D>().enabled = false;

        GetComponent<Rigidbody2D>().velocity *= 0;
        GetComponent<Rigidbody2D>().isKinematic = true;

        GetComponent<SpriteRenderer>().enabled = false;

        var explosion = Instantiate(_explosionPrefab, transform.position + _detonationOffset, Quaternion.identity);

        if (explosion != null)
        {
            explosion.Initialize(_spell);
        }

        Destroy(gameObject, 2);
    }

}
