/*
 * Drives a kitten that hops after the player in a cycle: a pushing pause on the ground, a jump
 * whose force depends on where the player is, an airborne phase that can re-jump or hover, and a
 * landing back into the pause. FixedUpdate runs this cycle through the _pushing and _jumping
 * flags, and Jump applies the impulse and resets per-jump values. The collision callbacks set
 * isGrounded and the wall-jump flag that the cycle and Jump consume. Death and FallDeath turn the
 * body into a spinning, non-colliding corpse; physics handling then stops and the object is
 * removed when it becomes visible.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Services;

// Котенок.
public class KittenScript : MonoBehaviour
{
#pragma warning disable 0649

    public CharacterController Player;      // Ссылка на персонажа.
    public float MovingSpeed;               // Скорость бега на 4х.
	public float JumpVertForce;				// Вертикальная сила прыжка.
    public float JumpHorizForce;            // Горизонтальная сила прыжка.
    private float _curJumpHorizForce;       // Текущая горизонтальная сила для прыжка.
    private float _curJumpVertForce;        // Текущая вертикальная сила для прыжка.
    private float _curVertSpeed;            // Текущая вертикальная сила.
    public float VertSpeed;					// Изменение вертикальной силы.
    public float G;                         // Гравитация (значение вертикальной силы).

    public float HitPoints = 1.0f;          // Хит-поинты. Когда менее или равно 0, мы мёртвы.

    public bool IsDead;                     // Флаг (мёртв/не мёртв). 
    public float CurSpeed;
    public float JumpTime;
    public bool _jumping;
    public bool IsJumping = true;
    public bool _pushing;
    public float PushTime;
    private float _curPushTime;
	public int Level;						// Ид локации (1,2,3,4).

    private Animator _anim;                 // Аниматор (внимание! нужен для пришпиленных к полу котов) .

    public bool isGrounded;
    public float BaseGravityScale;

    public bool Hover;
    public bool Drop;
    public float HoverTimeout;
    private float _hoverTimer;

	private bool _isHited;		// Флаг - попали.
	private float HitedTimer;	// Таймер для флага попали.
    private Transform _transform;       // Мой транформ кэшируем.

	public AudioClip JumpSound;
    private Rigidbody2D _rigidbody;     // Мой Rigidbody2D кэшируем.

    public int Coins;

	private bool _isVisible;
    private bool _toDestroy;

    private Vector2 _vector2x = new Vector2(1.0f, 0.0f);
    private Vector2 _vector2y = new Vector2(0.0f, 1.0f);

    private float _prevY;
    private float _jumpsCount;

    private BoxCollider2D _boxCollider;
    public ParticleSystem WhiteBloodParticles;

    public bool _wallJump;

#pragma warning restore 0649
    void Start()
    {
        _transform = transform;
        // The player reference is taken from GameController at start, replacing any value set in
        // the inspector.
        Player = GameController.PlayerCharacter;

        _anim = GetComponent<Animator>();
        _rigidbody = GetComponent<Rigidbody2D>();

        _curJumpHorizForce = JumpHorizForce;
        _curJumpVertForce = JumpVertForce;

        _boxCollider = GetComponent<BoxCollider2D>();
    }

    void FixedUpdate()
    {
        // Destroy is deferred, so the step continues; later uses of the player are guarded
        // separately.
        if (!Player || !Player.CachedTransform)
        {
            Destroy(gameObject);
        }

        if (IsDead)
        {
            return;
        }

        if (IsJumping)
        {
            if (_pushing)
            {
                // During the push pause the body is held still every physics step until PushTime
                // has passed, and then it jumps.
                _rigidbody.velocity *= 0;

                _curPushTime += Time.deltaTime;

                if (_curPushTime >= PushTime)
                {
                    _pushing = false;
                    _curPushTime = 0.0f;
                    _anim.SetBool("Pushing", false);
                    Jump();
                }
            }

            if (_jumping)
            {
                JumpTime += Time.deltaTime;

				if (Player && Player.CachedTransform)
				{
					// While the player is to the left, horizontal velocity is dropped and only the
					// vertical part is kept.
					if(Player.CachedTransform.position.x < _transform.position.x)
					{
						_rigidbody.velocity = _vector2y * _rigidbody.velocity.y;
					}
				}

				// This is the mid-air re-jump. Once the kitten has fallen 0.2 below its launch
				// height while the player is more than 2 units ahead, it stops and jumps again.
				// This repeats until six jumps have been made since the last landing, which resets
				// the count.
				if (_transform.position.y < _prevY -0.2f && Player && Player.CachedTransform)
				{
					if (Player.CachedTransform.position.x - 2 > _transform.position.x)
					{
                        if (_jumpsCount < 6)
                        {
                            _rigidbody.velocity = _vector2x * 0;

                            Jump();
                        }
                    }
                }



                _curVertSpeed -= G * Time.deltaTime;

                if (!Drop)
                {
                    // The first time the kitten moves down after 0.3 s of a jump, it enters hover:
                    // the collider is re-enabled and G is cut to a tenth. Drop blocks a repeat
                    // until the next Jump clears it.
                    if (_rigidbody.velocity.y < 0 && JumpTime > 0.3f)
                    {
                        Drop = true;
                        Hover = true;

                        if (!GetComponent<BoxCollider2D>().enabled)
                        {
                            GetComponent<BoxCollider2D>().enabled = true;
                        }
                        G *= 0.1f;
                    }
                }

                
                if (Hover)
                {
                    _hoverTimer += Time.deltaTime;

                    // After HoverTimeout, G is multiplied back by 10, undoing the 0.1 factor; for
                    // example, 20 becomes 2 and then 20 again.
                    if (_hoverTimer >= HoverTimeout)
                    {
                        Hover = false;
                        G *= 10;
                        _hoverTimer = 0.0f;
                    }
                }

                // Landing ends the jump and starts the push pause, which leads back to Jump after
                // PushTime.
                if (isGrounded)
                {
                    JumpTime = 0.0f;
                    _jumping = false;
                    _pushing = true;
                    _anim.SetBool("Pushing", true);
                    _anim.SetBool("Jumping", false);
                }
            }
        }
    }

	void Update ()
	{
		if (_isHited)
		{
			HitedTimer += Time.deltaTime;

			// The hit flag clears itself 0.2 s after being raised, timed per frame rather than per
			// physics step.
			if (HitedTimer > 0.2f)
			{
				_isHited = false;
				HitedTimer = 0.0f;
			}
		}
	}

    private void Jump()
    {
        if (!Player)
        {
            Destroy(gameObject);
        }
        _anim.SetBool("Pushing", false);
        Drop = false;
		_jumping = true;
        isGrounded = false;

        // Full horizontal force is applied only when the player is more than 2 units ahead;
        // otherwise the kitten jumps straight up with half the vertical force. The two height
        // checks below then override that, and the later one wins. For example, a player 6 above
        // and behind gives 0.5, then 1.3, then 2 times JumpVertForce.
        if (Player && Player.CachedTransform && Player.CachedTransform.position.x - 2 > _transform.position.x)
        {
            _curJumpHorizForce = JumpHorizForce;
        }
        else
        {
            _curJumpHorizForce = 0;
            _curJumpVertForce = JumpVertForce * 0.5f;
        }
  
        if (Player && Player.CachedTransform)
        {
            if (Player.CachedTransform.position.y - 3 > _transform.position.y)
            {
                _curJumpVertForce = JumpVertForce * 1.3f;
            }
        }

        if (Player && Player.CachedTransform)
        {
            if (Player.CachedTransform.position.y - 5 > _transform.position.y)
            {
                _curJumpVertForce = JumpVertForce * 2.0f;
            }
        }

        _rigidbody.AddForce(new Vector2(_curJumpHorizForce, _curJumpVertForce));

		if (!GameData.Settings.IsSoundsTurnedOff)
		{
			GetComponent<AudioSource>().PlayOneShot(JumpSound);
		}

        // The base force is restored so that a boost set here or by Teleporting lasts for one jump
        // only. _prevY stores the launch height for the re-jump check, and _jumpsCount counts
        // jumps since landing.
        _curJumpVertForce = JumpVertForce;
        _prevY = _transform.position.y;
        _jumpsCount++;
    }

    void OnCollisionEnter2D(Collision2D Coll)
    {
        foreach (ContactPoint2D point in Coll.contacts)
        {
            if (Coll.gameObject.layer == (int)Layer.Player)
            {
                continue;
            }

            // Only non-player contacts with a purely vertical, upward normal count as ground, and
            // only once JumpTime exceeds 0.2 s. Contacts in the first 0.2 s of a jump therefore do
            // not end it.
            if (point.normal.x == 0)
            {
                if (point.normal.y > 0 && JumpTime > 0.2f)
                {
                    isGrounded = true;
                    _jumpsCount = 0;
                }
            }
        }
    }

    void OnCollisionStay2D(Collision2D Coll)
    {
        foreach (ContactPoint2D point in Coll.contacts)
        {
            // Layer 8 contacts can also ground the kitten here with any upward normal, not only a
            // purely vertical one.
            if (Coll.gameObject.layer == 8 && JumpTime > 0.2f)
            {
                if (point.normal.y > 0)
                {
                    isGrounded = true;
                    _jumpsCount = 0;
                }
            }

            // A contact whose normal points left, lying more than 0.3 above the pivot, on layer 8
            // and not named Bridge, arms a wall jump.
            if (point.normal.x < 0)
            {
                if (point.point.y - 0.3f > _transform.position.y)
                {
                    if (Coll.gameObject.layer == 8 && Coll.gameObject.name != "Bridge")
                    {
                        _wallJump = true;
                    }
                }
            }
        }
    }


    void OnCollisionExit2D(Collision2D Coll)
    {
        if (IsDead)
        {
            return;
        }

        if (Coll.gameObject.layer == 8)
        {
            // Leaving a layer 8 collider with the wall jump armed clears the flag and jumps once.
            if (_wallJump)
            {
                _wallJump = false;
                Jump();
            }
        }
    }

    public void FallDeath()
    {
        _rigidbody.fixedAngle = false;
        _rigidbody.gravityScale = 3.0f;
        IsDead = true;

        // Integer Random.Range excludes its upper bound, so the torque is 0 to 199. The trigger
        // collider lets the body fall through geometry. There is no IsDead guard here, so repeated
        // calls add more torque and particles.
        int tempTorque = Random.Range(0, 200);
        _rigidbody.AddTorque(tempTorque);
        _boxCollider.isTrigger = true;

        WhiteBloodParticles.Play();
    }

    // Моё фатальное невезение...
    public void Death()
    {
        // The guard makes this run once. Velocity is cleared before the random spin (−700 to 699)
        // and the sideways kick (−600 to 599, with a fixed upward 200), so the toss does not
        // depend on earlier motion.
        if (!IsDead)
        {
            _rigidbody.fixedAngle = false;
            _rigidbody.gravityScale = 3.0f;
            IsDead = true;

            _anim.SetBool("Pushing", false);

            
            _rigidbody.velocity = new Vector2(0,0);

            int tempTorque = Random.Range(-700, 700);
            _rigidbody.AddTorque(tempTorque);

            int tempHorizForce = Random.Range(-600, 600);
            _rigidbody.AddForce(new Vector2(tempHorizForce, 200));

            _boxCollider.isTrigger = true;

            if( !GameController.IsNoBlood)
            { 
                BloodManagerScript.BloodSpawn(30, _transform.position);
            }
            else
            {
                WhiteBloodParticles.Play();
            }
        }
    }


	void OnBecameVisible()
	{
		// A dead kitten is destroyed as soon as any camera starts to render it.
		if (IsDead)
		{
			Destroy(gameObject);
		}
	}

    private void Teleporting()  // Перемещаемся в свою очередь (old).
    {
        _rigidbody.velocity = new Vector2(0, 0);
        // This presets a doubled vertical force that Jump may still replace. JumpTime is zeroed
        // after Jump, and the disabled collider is turned back on when the hover phase starts.
        _curJumpVertForce = JumpVertForce * 2.0f;
        Jump();
        JumpTime = 0;

        GetComponent<BoxCollider2D>().enabled = false;
    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        // Matching is by object name, so only a trigger named exactly FallTrigger kills the
        // kitten.
        if (myTrigger.gameObject.name == "FallTrigger")
        {
            FallDeath();
        }
    }
}
