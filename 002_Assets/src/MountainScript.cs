/*
 * Scrolls a background sprite along x at its own speed plus a fraction of the level controller's
 * current speed, and recycles it by distance. Outside the tutorial, a sprite more than the destroy
 * distance behind the controller is destroyed if it is an island. Otherwise it is moved 20 units
 * ahead at a random height, and a non-island sprite that far ahead is moved 20 units behind. Alpha
 * changes only the sprite's transparency.
 */
using Assets.Scripts.Enviroment;
using Assets.Scripts.Extentions;
using UnityEngine;

public class MountainScript : MonoBehaviour
{
    private Transform _lcTransform;
    private Vector3 _curPos;
    private Vector3 _startPos;

    public float Speed;
    public float SpeedCoef = 0.1f;
    public bool IsIsland;
    [SerializeField]
    private bool _isBaloons;
    [SerializeField]
    private float _destroyDist = 22f;

    private Transform _transform;
    private Vector3 _vector3x = new Vector3(1, 0, 0);
    private Vector3 _vector3y = new Vector3(0, 1, 0);
    private Vector3 _vector3z = new Vector3(0, 0, 1);

	// Use this for initialization
	void Start ()
	{
	    _transform = transform;

	    _lcTransform = LevelController.Instance.transform;

        _curPos = _transform.position;
        _startPos = _transform.position;
        gameObject.AddComponent<DayNightSpritesController>();
    }
	
	// Update is called once per frame
	void Update ()
	{
	    // For example, Speed 1, level speed 10 and coefficient 0.1 move the sprite 2 units per
	    // second.
	    _transform.position += _vector3x * (Speed + LevelController.Instance.CurSpeed * SpeedCoef) *
	                           Time.deltaTime;

	    if (_lcTransform.position.x - _transform.position.x > _destroyDist &&
	        !GameController.Instance.IsTutorial) {
	        if (IsIsland) {
	            Destroy(gameObject);
            }
	        else {
	            // Landing 20 units away keeps the sprite inside the 22-unit default window, so it
	            // isn't recycled again at once. The height offset runs from -10 to 9, and z is
	            // kept so layering doesn't change.
	            _transform.position = _vector3x * (_lcTransform.position.x + 20) +
	                                  _vector3y * (_lcTransform.position.y + Random.Range(-10, 10)) +
	                                  _vector3z * _transform.position.z;
	        }
	    }


        if (_transform.position.x - _lcTransform.position.x > _destroyDist &&
            !GameController.Instance.IsTutorial && !IsIsland) {
            _transform.position = _vector3x * (_lcTransform.position.x - 20) +
                                  _vector3y * (_lcTransform.position.y + Random.Range(-10, 10)) +
                                  _vector3z * _transform.position.z;
        }
    }

    public float Alpha
    {
        set
        {
            // The renderer is fetched on first use. If there is none, setting the alpha does
            // nothing.
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
                if (_spriteRenderer == null)
                {
                    return;
                }
            }

            _spriteRenderer.color = new Color(_spriteRenderer.color.r, _spriteRenderer.color.g, _spriteRenderer.color.b, value);
        }
    }

    private SpriteRenderer _spriteRenderer;

    public void Reset()
    {
        _transform.position = _startPos;
    }

    public void GoToStart()
    {
        _transform.position = _startPos;
    }
}
