/*
 * Drives a hopping enemy through a repeating cycle. After landing it waits a random time, is held
 * still while the Pushing animation plays for PushTime, and then gets one upward force. G and
 * CurVertSpeed are integrated to detect the fall after a jump, at which point G drops to a tenth
 * for HoverTimeout. Collision callbacks decide landing and death from contact normals and layers.
 * Death sets IsDead, which blocks later Jump, Push and Grounded calls. Pooled copies are launched
 * by AppearFromPull and deactivated by FixedUpdate once their random lifetime passes.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Services;

public class SheepScript : MonoBehaviour {


	public float VertForce;
	public float CurVertSpeed;
	public float VertSpeed;
	public float G;
	public GameController GameController;
	public float CurSpeed;

	public float JumpTime;
	public bool IsJumping = true;
	public bool _jumping;
	public float _x;
	public float _y;

	public bool _pushing;
	public float PushTime;
	public float CurPushTime;

	public int Level;
	private Animator _anim;

	public bool isGrounded;
	public float GroundedTimeout;
	public float _groundedTimer;

	public float BaseGravityScale;

	public bool Hover;
	public bool Drop;

	public float HoverTimeout;
	public float HoverTimer;

	public float DeathTimer;
	public float HitPoints = 1;
	private bool _isHited;
	public CoinScript Coin;
	private float HitedTimer;
	private Transform _transform;

	public AudioClip JumpSound;

    private Rigidbody2D _rigidbody;

	public string[] Skills;
	public int Coins;
	public GameObject Flash;
	private Animator _flashAnim;
	[SerializeField]
	private bool _isGiftBox;
	[SerializeField]
	private ParticleSystem _whiteParticles;

	private AudioSource _audioSource;
	public AudioClip SheepSound;

	[SerializeField]
	private float _maxLifeTime;
	private float _lifeTimer;
	private float _lifeTime;

    public bool IsDead;

    [SerializeField]
    private GameObject _fatalityObj;
   
    private BoxCollider2D _boxCollider;
    [SerializeField]
    private Vector2 _centerOfMass;

	// Use this for initialization
	void Start () 
	{
		Setup ();
		if (_isGiftBox) 
		{
			Destroy (gameObject, 10);
		}
		_audioSource = GetComponent<AudioSource>();
		if (!GameData.Settings.IsSoundsTurnedOff) {
            _audioSource.PlayOneShot(SheepSound);
        }

		// An inspector value with y equal to 0 is treated as unset and replaced by (0, 0.66).
		if (_centerOfMass.y == 0)
		{
			_centerOfMass = new Vector2(0, 0.66f);
		}

		_rigidbody.centerOfMass = _centerOfMass;
	}

	private void Setup()
	{
		_audioSource = GetComponent<AudioSource>();
		_transform = transform;

		if (Flash) 
		{
			_flashAnim = Flash.gameObject.GetComponent<Animator> ();
			_flashAnim.Play ("Flash");
		}

		_anim = GetComponent<Animator>();

		_rigidbody = GetComponent<Rigidbody2D> ();
		_boxCollider = GetComponent<BoxCollider2D> ();
	}
	
	void FixedUpdate () 
	{
		// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so every timer here
		// advances once per physics step.
		if (IsJumping) 
		{
			//Pushing
			if (_pushing) 
			{
				// Velocity is zeroed on every physics step of the push, holding the sheep in place
				// until CurPushTime reaches PushTime and Jump fires.
				_rigidbody.velocity *= 0;
				CurPushTime += Time.deltaTime;
				_anim.SetBool ("Pushing", true);

				if (CurPushTime >= PushTime)
				{
					_pushing = false;
					CurPushTime = 0;
					_anim.SetBool ("Pushing", false);
					Jump ();
				}
			}

			//Jumping
			if (_jumping) 
			{
				JumpTime += Time.deltaTime;			

				CurVertSpeed -= G * Time.deltaTime;

				// The hover starts once the jump has lasted over 0.3 s and CurVertSpeed is
				// negative; with G = 20 it runs at 2 for HoverTimeout seconds, then returns to 20.
				// Drop, cleared in Jump, keeps it to once per jump.
				if (!Drop && CurVertSpeed < 0 && JumpTime > 0.3f) 
				{
					Drop = true;
					Hover = true;
					G *= 0.1f;
				}

				if (Hover) 
				{
					HoverTimer += Time.deltaTime;
					if (HoverTimer >= HoverTimeout) 
					{
						Hover = false;
						G *= 10;
						HoverTimer = 0;
					}
				}

			}

			if (isGrounded) 
			{
				_groundedTimer -= Time.deltaTime;

				if (_groundedTimer <= 0) 
				{
					Push ();
				}
			}		

		}

		// Only objects with a positive _maxLifeTime expire; their _lifeTime is drawn in
		// AppearFromPull.
		if (_maxLifeTime > 0)
		{
			_lifeTimer += Time.deltaTime;
			if (_lifeTimer > _lifeTime)
			{
				ReturnToPull();
			}
		}
	}

	void Update()
	{
		if (_isHited) 
		{
			HitedTimer += Time.deltaTime;
			if (HitedTimer > 0.2f) 
			{
				_isHited = false;
				HitedTimer = 0;
			}
		}
	}

	private void Jump()
	{
        if (IsDead)
        {
            return;
        }


        _anim.SetBool ("Pushing", false);
		Drop = false;

		_jumping = true;
		isGrounded = false;
		_groundedTimer = 0;

		_rigidbody.AddForce(new Vector2(0, VertForce));

		if (!GameData.Settings.IsSoundsTurnedOff)
		{
			_audioSource.PlayOneShot(JumpSound);
		}
	}

	private void Push()
	{
        if (IsDead)
        {
            return;
        }

        _pushing = true;

		isGrounded = false;
	}

	public void Death()
	{
        if (IsDead)
        {
            return;
        }

        if (!GameController.IsNoBlood)
		{
			BloodManagerScript.BloodSpawn (30, _transform.position);
            if (_fatalityObj != null)
            {
                _fatalityObj.SetActive(true);
            }
		}
		else if (_whiteParticles) 
		{
			_whiteParticles.Play ();
		}

		if (_flashAnim)
		{
			_flashAnim.Play ("Flash");
		}

        // The collider becomes a trigger and rotation is freed, so the body drops through the
        // level while spinning under gravity scale 3.
        _boxCollider.isTrigger = true;
        _rigidbody.fixedAngle = false;

        if (_rigidbody.isKinematic)
        {
            _rigidbody.isKinematic = false;
        }

        _rigidbody.gravityScale = 3;
        IsDead = true;

        // Velocity is cleared first so the random impulse alone sets the death arc; integer
        // Random.Range excludes its maximum, giving torque -700..699, x force -400..399 and y
        // force 200..299.
        _rigidbody.velocity = new Vector2(0, 0);
        int torque = Random.Range(-700, 700);
        _rigidbody.AddTorque(torque);
        int forceX = Random.Range(-400, 400);
        int forceY = Random.Range(200, 300);
        _rigidbody.AddForce(new Vector2(forceX, forceY));
    }

    void OnCollisionEnter2D(Collision2D Coll)
	{
		
		
		foreach (ContactPoint2D contact in Coll.contacts) 
		{
			// Player contacts only set _isHited, which Update clears after 0.2 s; they never reach
			// the death or landing checks.
			if (Coll.gameObject.layer == (int)Layer.Player) 
			{
				if (!_isHited) {
					_isHited = true;
					continue;
				}
			
			} 
			else if (contact.normal.x == 0 && contact.normal.y < 0)
			{
				// A contact whose normal points straight down (x exactly 0), against layer 9 or
				// 21, kills the sheep.
				if (Coll.gameObject.layer == 9 || Coll.gameObject.layer == 21) 
				{
					Death();
				}
			} 
			else if (contact.normal.x == 0 && contact.normal.y > 0 && JumpTime > 0.2f) 
			{
				// JumpTime stays 0 until a jump is under way, so landings register only more than
				// 0.2 s into a jump.
				Grounded ();
			}

		}
	}

	void OnCollisionStay2D(Collision2D Coll)
	{
		if (Coll.gameObject.layer == 8 && JumpTime > 0.2f) 
		{
			foreach (ContactPoint2D contact in Coll.contacts) 
			{
				if (contact.normal.y > 0) 
				{
					Grounded ();
				}

			}

		}
	}

	private void Grounded()
	{
        if (IsDead)
        {
            return;
        }
        _jumping = false;
		JumpTime = 0;
		isGrounded = true;
		// The next push comes after a random wait between 1 and GroundedTimeout seconds, counted
		// down in FixedUpdate.
		_groundedTimer = Random.Range (1f, GroundedTimeout);
	}

	
	#region Pool Methods
	public void AppearFromPull()
	{
		// A non-zero timer means a lifetime was still running; ReturnToPull resets it before a new
		// lifetime between 0.1 s and _maxLifeTime is drawn.
		if (_lifeTimer != 0)
		{
			ReturnToPull();
		}
		_lifeTime = Random.Range(0.1f, _maxLifeTime);

		if (!_rigidbody)
		{
			Setup();
		}
		// With VertForce 300, the launch force has x in -150..150 and y in 300..600.
		_rigidbody.AddForce(new Vector2(Random.Range(-VertForce * 0.5f, VertForce * 0.5f), Random.Range(VertForce, VertForce * 2)));
		if (_whiteParticles) 
		{
			_whiteParticles.Play ();
		}
	}

	private void ReturnToPull()
	{
		_lifeTimer = 0;
		GetComponent<Rigidbody2D>().velocity *= 0;
		gameObject.SetActive(false);
	}
	#endregion
}
