/*
 * Moves an effect object along with the player character. Each frame it eases horizontally toward
 * a point DistDelta to the right of the character. Vertically it either sits 0.6 above the
 * character's pivot, taking the character's upward velocity, or falls under its own Acceleration
 * once it is above that point. Start caches the transforms and the character's Rigidbody2D, so
 * CrownSprite and Character must be assigned.
 */
using Assets.Scripts.UI;
using UnityEngine;

public class PiggyCoinEffectScript : MonoBehaviour
{
	public CharacterController Character;     // Link to player. 

    private Transform _transform;     // My transform.
    private Vector3 _curPos;          // Current position. 

    public float DistDelta;
    private float AccelTime;
    private float CurSpeed;
    public float FollowSpeed;
    public float Speed;
    public float HightDelta;
    public float VertSpeed;
    public float Acceleration;
    public float _curVertSpeed;

    public GameObject CrownSprite;

    private Animator _crownAnim;

    private Rigidbody2D _characterRigidBody;

    public float _curDist;

    public bool _coll;

    private float _newX;
    private float _newY;
    private float _newZ;

	private Vector3 _vector3x = new Vector3 (1, 0, 0);
	private Vector3 _vector3y = new Vector3(0, 1, 0);
	private Vector3 _vector3z = new Vector3(0, 0, 1);

    private float _curCombo;
    public float MaxCombo;

    private Transform _crownTransform;
    private Vector3 _baseCrownScale;

    public ParticleSystem _particles;

    // Use this for initialization
    void Start ()
	{
        _transform = transform;
		_crownAnim = CrownSprite.GetComponent<Animator> ();
        _characterRigidBody = Character.GetComponent<Rigidbody2D>();

        _crownTransform = CrownSprite.transform;
        _baseCrownScale = _crownTransform.localScale;
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Destroying ourself if there is :) no player.
	    if (!Character)
	    {
	        // Destroy is deferred, so Update goes on; the Character check below skips the
	        // movement.
	        Destroy(gameObject);
	    }

        // Calculating position.
	    _curPos = _transform.position;

        if (Character && Character.CachedTransform)
	    {
	        if (Character.CachedTransform.position.x - _transform.position.x > -DistDelta)
	        {
	            AccelTime += Time.deltaTime;
	            // Both branches work out to FollowSpeed × (character x + DistDelta − own x). For
	            // example, FollowSpeed 3, DistDelta 1, character x 2 and own x 4 give the second
	            // branch −3 × (4 − 2 − 1) = −3, so the object moves left.
	            CurSpeed = FollowSpeed * (Character.CachedTransform.position.x - _transform.position.x + DistDelta);
	        }
	        else if (_transform.position.x - Character.CachedTransform.position.x > DistDelta)
	        {
	            AccelTime += Time.deltaTime;
	            CurSpeed = -FollowSpeed * (_transform.position.x - Character.CachedTransform.position.x - DistDelta);
	        }
	        else
	        {
	            CurSpeed = Speed;
	            AccelTime = 0;
	        }

	        _newX = _curPos.x + CurSpeed * Time.deltaTime;
            // This is the height above the rest point 0.6 over the character. At zero or less the
            // object snaps onto that point and, while the character rises, copies its vertical
            // speed as the starting speed for the falling branch.
            _curDist = transform.position.y - Character.CachedTransform.position.y - 0.6f;

            if (_curDist <= 0)
            {
                _newY = Character.CachedTransform.position.y + 0.6f;
                if (_characterRigidBody.velocity.y > 0)
                {
                    _curVertSpeed = _characterRigidBody.velocity.y;
                }
            }
	        else
	        {
	            // Above the rest point the speed drops by Acceleration each second and moves y.
	            _curVertSpeed -= Acceleration * Time.deltaTime;
				_newY = _curPos.y + _curVertSpeed * Time.deltaTime;
            }

            // The position is rebuilt from components so that z stays unchanged.
            _transform.position = _vector3x * _newX + _vector3y * _newY + _vector3z * _curPos.z;
        }

    }
}
