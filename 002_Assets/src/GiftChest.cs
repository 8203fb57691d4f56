/*
 * Drives a chest that hops in place until the player touches it, then opens and spills coins. In
 * FixedUpdate a push phase holds the body still for PushTime, then Jump adds an upward force.
 * During the jump, CurVertSpeed falls by G, a slowed-gravity hover begins once it goes negative,
 * and the collision callbacks set isGrounded to start the next push. A collision with the Player
 * layer calls Open, which ends the cycle. Once seen and then off-screen, the chest destroys itself
 * when more than 25 units horizontally from the level controller.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Services;
using UnityEngine;
using Object = UnityEngine.Object;

public class GiftChest : MonoBehaviour
{
	#region Public fields

	public float VertForce;
	public float CurVertSpeed;
	public float VertSpeed;
	public float G;
	public GameController GameController;
	public float CurSpeed;
	public float JumpTime;
	public bool _jumping;
	public float _x, _y;
    public bool _pushing;
    public float PushTime, CurPushTime;
    public int Level;
    private Animator _anim;
    public bool isGrounded;
    public float BaseGravityScale;
	public bool Hover;
	public bool Drop;
	public float HoverTimeout;
    public float HoverTimer;
    public bool IsOpen;
    public float DeathTimer;
    private bool _isHited;
    public CoinScript Coin;
    public int CoinsNum;
	[SerializeField]
	private int _coinValue;

	private float HitedTimer;

	#endregion

	#region Unity lifecycle

	void Start()
	{
		LcTransform = LevelController.Instance.transform;
		_transform = transform;
	    _anim = GetComponent<Animator>();
        _rigidbody = GetComponent<Rigidbody2D>();
	}

	void FixedUpdate ()
	{
		if (_toDestroy)
		{
			if (Mathf.Abs(LcTransform.position.x - _transform.position.x) > 25)
			{
				Destroy(gameObject);
			}
		}
		if(!IsOpen && IsJumping)
		{
			if (_pushing)
			{
			    // Velocity is zeroed on every fixed step of the push phase, so the chest waits in
			    // place until PushTime has elapsed.
			    _rigidbody.velocity *= 0;
                CurPushTime += Time.deltaTime;
			    if (CurPushTime >= PushTime)
			    {
			        _pushing = false;
			        CurPushTime = 0;
                    Jump();
			    }
			}

			if(_jumping)
			{
				JumpTime += Time.deltaTime;
				CurVertSpeed -= G*Time.deltaTime;

				// Hover starts once per jump, after 0.3 s of JumpTime with CurVertSpeed below
				// zero. It divides G by ten, for example 20 becomes 2, and G *= 10 restores it
				// when HoverTimer reaches HoverTimeout.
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
				// Landing ends the jump and reopens the push phase, which calls Jump again after
				// PushTime.
				if(isGrounded)
				{
					JumpTime = 0;
					_jumping = false;
                    _pushing = true;
				}
			}
		}
	}

    void Update()
    {
        // _isHited blocks further Open calls from player collisions for 0.2 s.
        if (_isHited)
        {
            HitedTimer += Time.deltaTime;
            if(HitedTimer > 0.2f)
            {
                _isHited = false;
                HitedTimer = 0;
            }
        }
    }

	private void Jump()
	{
		Drop = false;
		_jumping = true;
		isGrounded = false;
		_rigidbody.AddForce(new Vector2(0, VertForce));
		if (!GameData.Settings.IsSoundsTurnedOff)
		{
			GetComponent<AudioSource>().PlayOneShot(JumpSound);
		}
	}

    public void Destr()
    {
        Destroy(gameObject);
    }
    public void Open()
    {
        _anim.Play("Open");
        // After opening, gravity is fixed at 3 and velocity is cleared. IsOpen then stops both the
        // jump cycle and the collision handling.
        _rigidbody.gravityScale = 3;
        IsOpen = true;
        _rigidbody.velocity = new Vector2(0, 0);
        // Coins spawn at the chest position offset by _v3z, which is −0.01 on z.
        CoinPullScript.Instance.BigCoinSpawn(CoinsNum, _transform.position+_v3z, 1.8f, _coinValue);
		if (!GameData.Settings.IsSoundsTurnedOff)
		{
			GetComponent<AudioSource>().PlayOneShot(OpenSound);
		}
        // The chest and its first child, if there is one, move to layer 12 together.
        gameObject.layer = 12;
        if (transform.childCount > 0)
        {
            transform.GetChild(0).gameObject.layer = 12;
        }
    }

    void OnCollisionEnter2D(Collision2D Coll)
    {
        if (!IsOpen)
        {
            foreach (var contact in Coll.contacts)
            {
                if (Coll.gameObject.layer == (int)Layer.Player)
                {
                    if (!_isHited)
                    {
                        _isHited = true;
                        Open();
                    }
                }
                else if (contact.normal.x == 0)
                {
                    // A contact counts as ground only when its normal has x exactly 0, points up,
                    // and the jump has run over 0.2 s. Because JumpTime restarts from 0 at
                    // landing, early contacts near take-off are ignored.
                    if (contact.normal.y > 0 && JumpTime > 0.2f)
                    {
                        isGrounded = true;
                    }
                }
            } 
        }

    }

    void OnCollisionStay2D(Collision2D Coll)
    {
        // Unlike OnCollisionEnter2D, this accepts any upward normal, but only from layer 8, with
        // the same 0.2 s guard.
        if (Coll.gameObject.layer == 8 && JumpTime  > 0.2f)
        {
            foreach (var contact in Coll.contacts)
            {
                if (contact.normal.y > 0)
                {
                    isGrounded = true;
                }
            }
        }
    }

	public float HitPoints = 1;

    public bool IsJumping = true;                       //Прыгает или стоит на месте

    private Vector3 _v3z = new Vector3(0,0,-0.01f);

	#region Sounds

	public AudioClip JumpSound;
    public AudioClip OpenSound;

	#endregion

	#endregion

	private Transform _transform;
	private Rigidbody2D _rigidbody;

	public string[] Skills;
	public BloodScript Chip;
	public BloodScript SmallChip;
	public BloodScript VerySmallChip;
	public Transform LcTransform;

	void OnBecameVisible()
	{
		// Self-destruction is armed only after the chest has been visible, so a chest spawned
		// off-screen is not flagged until it has been seen and then leaves view.
		if (!_isVisible)
		{
			_isVisible = true;
		}
	}

	void OnBecameInvisible()
	{
		if (_isVisible)
		{
			_toDestroy = true;	
		}
	}

	bool _isVisible;
	bool _toDestroy;
}
