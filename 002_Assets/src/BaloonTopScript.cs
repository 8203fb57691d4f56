/*
 * Plays a squeeze animation when something lands on this balloon top, and an unsqueeze once
 * nothing has touched it for more than 0.1 seconds. _objects counts current collisions, and
 * _isFree with _freeTimer delays the release.
 */
using UnityEngine;

public class BaloonTopScript : MonoBehaviour
{
    [SerializeField] private bool _squeezing;
    [SerializeField] private int _objects;
    [SerializeField] private bool _isFree;
    private float _freeTimer;

    private void Update()
    {
        if (_isFree)
        {
            _freeTimer += Time.deltaTime;

            if (_freeTimer > 0.1f)
            {
                _squeezing = false;
                _isFree = false;
                _freeTimer = 0f;
                GetComponent<Animator>().Play("UnSqueeze");
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Every collision is counted, whatever its contact normals are.
        _objects++;

        foreach (var v in coll.contacts)
        {
            if (v.normal.y < 0)
            {
                // Only contacts with a negative y normal start the squeeze.
                if (!_squeezing)
                {
                    _squeezing = true;
                    GetComponent<Animator>().Play("Squeeze");
                }
                else if (_isFree && _squeezing)
                {
                    _isFree = false;
                    _freeTimer = 0f;
                }
            }
        }
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        _objects--;
        // The balloon is marked free once the count falls to zero or below.
        if (_objects <= 0)
        {
            _isFree = true;
        }
    }
}
