/*
 * Animates a lava drop that grows in through a scrolling texture offset, then falls and resets.
 * Start and ReturnToStart do the same setup: they zero gravity, restore it with a delayed callback
 * at 70% of the birth time, and set the offset back to -1. When the lifetime runs out, the drop
 * returns to its start position and deactivates. Touching a trigger named FallTrigger plays the
 * splash.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class LavaDrop : MonoBehaviour
{
    [SerializeField]
    private Rigidbody2D _rigidbody2D;
    [SerializeField]
    private SpriteRenderer _renderer;

    [SerializeField]
    private float _birthtime;
    [SerializeField]
    private float _lifetime;
    [SerializeField]
    private ParticleSystem _lavaSplashParticles;
    private float _birthSpeed;
    [SerializeField]
    private float _offset;
    [SerializeField]
    private float _remainingLifetime;
    [SerializeField]
    private float _spriteLength;

    private Vector3 _startPos;
    private Transform _transform;

    Vector2 _v2y = new Vector2(0,1);

	// Use this for initialization
	void Start ()
	{
        _offset = -1f;
	    _renderer.material.mainTextureOffset = _v2y * -1;

	    float grav = _rigidbody2D.gravityScale;
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_birthtime * 0.7f, () => {
            _rigidbody2D.gravityScale = grav;
        });

        _rigidbody2D.gravityScale = 0;

	    _transform = transform;
	    _startPos = _transform.localPosition;
        _remainingLifetime = _lifetime;
        _birthSpeed = 1 / _birthtime;
    }
	
	// Update is called once per frame
	void Update () {
	    // Elapsed time is lifetime minus remaining lifetime. While it is under the birth time the
	    // offset climbs: a birth time of 2 gives a speed of 0.5, taking the offset from -1 to 0
	    // over 2 s.
	    if (_lifetime - _remainingLifetime < _birthtime) {
	        _offset += _birthSpeed * Time.deltaTime;
	        _renderer.material.mainTextureOffset = _v2y * _offset;

        }

        if (_remainingLifetime > 0) {
            _remainingLifetime -= Time.deltaTime;
        }
        else {
            ReturnToStart();
        }
	}

    public void ReturnToStart() {
        _remainingLifetime = _lifetime;
        _transform.localPosition = _startPos;
        gameObject.SetActive(false);
        _rigidbody2D.velocity *= 0;

        // This is read before the zeroing at the end of the method, so the delayed callback brings
        // back the gravity that was in effect.
        float grav = _rigidbody2D.gravityScale;
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_birthtime*0.7f, () => {
                _rigidbody2D.gravityScale = grav;
            });

        _offset = -1f;
        _renderer.material.mainTextureOffset = _v2y * _offset;

        _rigidbody2D.gravityScale = 0;
    }

    private void OnTriggerEnter2D(Collider2D myTrigger) {
        if (myTrigger.name == "FallTrigger") {
            _lavaSplashParticles.Play();
        }
    }
}
