/*
 * Moves a cloud each frame to trail a character along x and ease toward a set height above it, and
 * destroys the cloud once the character is gone.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Extentions;

public class BlackCloudScript : MonoBehaviour
{
    public CharacterController Character;
    private Transform _transform;
    private Vector3 _curPos;
    public float DistDelta;
    private float AccelTime;
    private float CurSpeed;
    public float FollowSpeed;
    public float Speed;
    public float HightDelta;
    public float VertSpeed;
    void Start()
    {
        _transform = transform;
    }

    void Update()
    {
        // Destroy takes effect at frame end, so the rest of this Update still runs and moves the
        // cloud by its last speeds.
        if (!Character)
        {
            Destroy(gameObject);
        }
        _curPos = _transform.position;

        if (Character && Character.CachedTransform)
        {
            // While the cloud is less than DistDelta ahead of the character, speed grows with the
            // gap: DistDelta 2, character x 10, cloud x 9 gives FollowSpeed * 3.
            if (Character.CachedTransform.position.x - _transform.position.x > -DistDelta)
            {
                AccelTime += Time.deltaTime;
                CurSpeed = FollowSpeed * (Character.CachedTransform.position.x - _transform.position.x + DistDelta);
            }
            else
            {
                CurSpeed = Speed;
                AccelTime = 0;
            }
            // Vertical speed changes by 0.5 per second toward the target height and is clamped to
            // the range -0.5 to 0.5.
            if (_transform.position.y - Character.CachedTransform.position.y > HightDelta)
            {
                VertSpeed -= 0.5f * Time.deltaTime;
                if (VertSpeed <= -0.5f)
                {
                    VertSpeed = -0.5f;
                }

            }
            else
            {
                VertSpeed += 0.5f * Time.deltaTime;
                if (VertSpeed >= 0.5f)
                {
                    VertSpeed = .5f;
                }
            }
        }

        _transform.position = _curPos + new Vector3(CurSpeed * Time.deltaTime, VertSpeed * Time.deltaTime, 0);
    }
}
