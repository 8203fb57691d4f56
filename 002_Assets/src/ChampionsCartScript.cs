/*
 * Each frame, moves the object toward a point beside the player by writing its position directly.
 * It can also spawn a cup that gets the same player reference. Outside DistDelta, horizontal speed
 * grows with the x gap; inside it, the constant Speed applies. Vertically it aims 1.4 units above
 * the player and moves only when the gap exceeds HightDelta. It destroys itself once Player is
 * null.
 */
using UnityEngine;

public class ChampionsCartScript : MonoBehaviour
{
    public CharacterController Player;
    private Transform _transform;
    private Vector3 _curPos;

    public float DistDelta;
    private float AccelTime, CurSpeed;
    public float FollowSpeed, Speed;
    public float _curVertDist, HightDelta, VertSpeed, Acceleration, CurVertSpeed;
    float _newX, _newY;

    //particles values
    private float _pulsFrq = 1.0f;
    public float _pulsTimer;
    float _curPoints, _prevPoints;
    public float _pointsBonus;

    Animator _anim;
    public ChampionsCupScript Cup;


    // Use this for initialization
    void Start()
    {
        _transform = transform;
        _anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Destroy only takes effect after this frame, so the null check below still guards the
        // rest of Update.
        if (Player == null)
            Destroy(gameObject);

        _curPoints = GameController.Points;

        _curPos = _transform.position;


        if (Player != null && Player.CachedTransform != null)
        {
            if (Player.CachedTransform.position.x - _transform.position.x > DistDelta)
            {
                // Example: FollowSpeed 2, DistDelta 1, player 3 units ahead gives CurSpeed 2 * (3
                // + 1) = 8.
                CurSpeed = FollowSpeed * (Player.CachedTransform.position.x - _transform.position.x + DistDelta);
            }
            else
            {
                if (_transform.position.x - Player.CachedTransform.position.x > DistDelta)
                {
                    CurSpeed = -FollowSpeed * (_transform.position.x - Player.CachedTransform.position.x - DistDelta);
                }
                else
                {
                    CurSpeed = Speed;
                    AccelTime = 0;
                }
            }

            if (gameObject.transform.position.y - Player.CachedTransform.position.y - 1.4f > HightDelta)
            {
                // The speed is proportional to the gap, so the approach slows as it nears the 1.4
                // offset.
                CurVertSpeed = -VertSpeed * (_transform.position.y - Player.CachedTransform.position.y - 1.4f);
            }
            else if (Player.CachedTransform.position.y + 1.4f - gameObject.transform.position.y > HightDelta)
            {
                CurVertSpeed = VertSpeed * (Player.CachedTransform.position.y + 1.4f - _transform.position.y);
            }
            else
            {
                CurVertSpeed = 0;
            }

            _newX = _curPos.x + CurSpeed * Time.deltaTime;
            _newY = _curPos.y + CurVertSpeed * Time.deltaTime;

            _transform.position = new Vector3(_newX, _newY, _curPos.z);
        }
    }

    public void GenerateCup()
    {
        // The cup appears one unit right of and one unit above the cart.
        var clone = Instantiate(Cup, _transform.position + new Vector3(1, 1, 0), Quaternion.identity);
        clone.Player = Player;
    }
}
