/*
 * Makes the object hop repeatedly from where it starts: after an optional start delay it is pushed
 * by a force, and once it drops below its starting height it is snapped back, made kinematic and
 * held for a pause before the next push. The first enable caches components and the start
 * position, and later enables restart the cycle.
 */
using UnityEngine;

public class LavaMonster : MonoBehaviour {

    private Transform _transform;
    private Vector3 _startPosition;
    [SerializeField]
    private Vector3 _startLocalPosition;
    private Rigidbody2D _rigidbody;
    [SerializeField]
    private Vector2 _jumpForce;
    [SerializeField]
    private bool _isJumping;
    [SerializeField]
    private bool _isPause;
    [SerializeField]
    private float _pauseTime;
    private float _pauseTimer;
    [SerializeField]
    private ParticleSystem _lavaSplashParticles;
    [SerializeField]
    private float _startDelay;
    private float _leftDelay;

	void Start () {
		
	}

    void FixedUpdate() {
        if (_leftDelay > 0) {
            _leftDelay -= Time.deltaTime;
            if (_leftDelay <= 0) {
                Jump();
            }
        }
        if (_isJumping) {
            // The start height is the floor of each hop, so falling past it ends the jump.
            if (_transform.localPosition.y < _startLocalPosition.y) {
                Pause();
            }
        } else if (_isPause) {
            if (_pauseTimer < _pauseTime) {
                // Inside FixedUpdate, Time.deltaTime gives the fixed step, so a 0.02 s step and a
                // _pauseTime of 1 make the wait last about 50 steps.
                _pauseTimer += Time.deltaTime;
            } else {
                Jump();
            }
        }
    }

    private void Jump() {
        _isPause = false;
        _rigidbody.isKinematic = false;
        _rigidbody.AddForce(_jumpForce);
        _isJumping = true;
        _pauseTimer = 0;
    }

    private void Pause() {
        _isJumping = false;
        // Zeroing velocity keeps the kinematic body from drifting while it is paused.
        _rigidbody.velocity *= 0;
        _transform.localPosition = _startLocalPosition;
        _rigidbody.isKinematic = true;
        _isPause = true;
    }

    private void OnTriggerEnter2D(Collider2D myTrigger) {
        if (myTrigger.gameObject.name == "FallTrigger") {
            _lavaSplashParticles.Play();
        }        
    }

    private void OnEnable() {
        // A null cached transform marks the first enable, which is when the start position is
        // recorded.
        if (_transform == null) {
            _transform = transform;
            _startLocalPosition = _transform.localPosition;
            _rigidbody = gameObject.GetComponent<Rigidbody2D>();
            _leftDelay = _startDelay;
            if (_leftDelay == 0) {
                Jump();
            }
        } else {
            Pause();
            _leftDelay = _startDelay;
            if (_leftDelay == 0) {
                Jump();
            }
        }
    }
}
