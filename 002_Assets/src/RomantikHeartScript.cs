/*
 * Animates a heart that floats near the player and beats faster as points are scored. Update adds
 * point gains from GameController.Points into a bonus that is capped at 20 and decays by one per
 * second. The bonus shortens the time between plays of the Puls animation. The heart then moves
 * toward a spot 1.4 above the player, with a speed that grows with the distance outside each
 * axis's dead zone.
 */
using Assets.Scripts.UI;
using UnityEngine;

public class RomantikHeartScript : MonoBehaviour
{
    public CharacterController Player;          // Управляемое тело (наш герой).

    private Transform _transform;               // Мой транформ.
    private Vector3 _curPos;                    // Текущая позиция.

    public float DistDelta;                     // Дельта по X для преследования.

    private float AccelTime;
    private float CurSpeed;

    public float FollowSpeed;                   // Ускоренное преследование.
    public float Speed;                         // Скорость преследования.

    public float _curVertDist;
    public float HightDelta;                    // Дельта по Y для преследования.
    public float VertSpeed;                     // Скорость изменения Y.
    public float Acceleration;                  // Ускорение вертикального преследования.
    public float CurVertSpeed;             // Текущая скорость Y. 

    private float _newX;                        // Координата сдвига.
    private float _newY;                        // Координата сдвига.

    private float _pulsFrq = 1;
    public float _pulsTimer;

    private Animator _heartAnim;

    private float _curPoints;
    private float _prevPoints;

    public float _pointsBonus;

    private Vector3 _vector3x = new Vector3(1, 0, 0);
    private Vector3 _vector3y = new Vector3(0, 1, 0);
    private Vector3 _vector3z = new Vector3(0, 0, 1);


    void Start()
    {
        _transform = transform;

        _heartAnim = GetComponent<Animator>();

        _pulsTimer = _pulsFrq;
    }

    void Update()
    {
        if (!Player)
        {
            // Destroy is deferred, so Update continues; movement is skipped by the Player check
            // below.
            Destroy(gameObject);
        }

        _curPoints = (int)GameController.Points;

        // Only increases are added. After a drop in points, say from 50 to 0, _prevPoints stays at
        // 50 and no bonus builds until the total passes 50 again.
        if (_curPoints > _prevPoints)
        {
            _pointsBonus += _curPoints - _prevPoints;
            _prevPoints += _curPoints - _prevPoints;
        }

        if (_pointsBonus > 20)
        {
            _pointsBonus = 20;
        }

        _pulsTimer -= Time.deltaTime;

        if (_pulsTimer <= 0)
        {
            // The interval is 1 minus bonus/20. A bonus of 10 gives 0.5 s, and a bonus of 20 gives
            // 0, which replays Puls every frame while it lasts.
            _pulsTimer = _pulsFrq - _pointsBonus / 20;
            _heartAnim.Play("Puls");
        }

        if (_pointsBonus > 0)
        {
            _pointsBonus -= Time.deltaTime;
        }



        _curPos = _transform.position;

        if (Player && Player.CachedTransform)
        {
            if (Player.CachedTransform.position.x - _transform.position.x > DistDelta)
            {

                // Outside the DistDelta band the speed scales with the gap; for example,
                // FollowSpeed 2, DistDelta 1 and the player 4 units ahead give 2 × (4 + 1) = 10.
                // Inside the band the heart moves at the constant Speed.
                CurSpeed = FollowSpeed * (Player.CachedTransform.position.x - _transform.position.x + DistDelta);
            }
            else if (_transform.position.x - Player.CachedTransform.position.x > DistDelta)
            {
                CurSpeed = -FollowSpeed * (_transform.position.x - Player.CachedTransform.position.x - DistDelta);
            }
            else
            {
                CurSpeed = Speed;
                AccelTime = 0;
            }

            // The vertical target is 1.4 above the player's pivot, with a HightDelta dead zone.
            // For example, 3 above the pivot with HightDelta 0.5 gives a gap of 1.6 and a speed of
            // −1.6 × VertSpeed. Inside the zone vertical motion stops.
            if ((transform.position.y - Player.CachedTransform.position.y - 1.4f > HightDelta))
            {
                CurVertSpeed = -VertSpeed * (_transform.position.y - Player.CachedTransform.position.y - 1.4f);
            }
            else if (Player.CachedTransform.position.y + 1.4f - transform.position.y > HightDelta)
            {
                CurVertSpeed = VertSpeed * (Player.CachedTransform.position.y + 1.4f - _transform.position.y);
            }
            else
            {
                CurVertSpeed = 0;
            }

            _newX = _curPos.x + CurSpeed * Time.deltaTime;
            _newY = _curPos.y + CurVertSpeed * Time.deltaTime;

            // The position is rebuilt from components, keeping the original z.
            _transform.position = _vector3x * _newX + _vector3y * _newY + _vector3z * _curPos.z;
        }
    }
}
