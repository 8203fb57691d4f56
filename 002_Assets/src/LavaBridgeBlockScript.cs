/*
 * Plays one bridge block's fall animation and emits one burst of 50 lava particles _timer seconds
 * after DropDown. ReturnToStart puts the block back into its idle animation.
 */
using Assets.Scripts.Enviroment;
using UnityEngine;

public class LavaBridgeBlockScript : MonoBehaviour {
    public Vector3 _startPos;
    private Quaternion _startRotation;

    private Animator _animator;
    [SerializeField]
    private ParticleSystem _particles;

    [SerializeField]
    private float _timer;
    private float _curTimer;

    private void Awake() {
        _animator = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {
        if (_curTimer > 0) {
            _curTimer -= Time.deltaTime;
            // The splash fires only on the frame the countdown crosses zero. After that _curTimer
            // is non-positive, so Update does nothing.
            if (_curTimer <= 0) {
                LavaSplash();
            }
        }
    }

    public void DropDown() {
		_animator.Play("DropDown");
        _curTimer = _timer;
	}

	public void ReturnToStart()
	{
		_animator.Play ("Idle");
		// Clearing the countdown cancels a splash that is still pending.
		_curTimer = 0;
	}

    private void LavaSplash() {
        _particles.Emit(50);
    }
}
