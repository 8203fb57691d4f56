/*
 * Knocks a helmet off once. It is unparented in place and turned into a falling physics body with
 * a push and a random spin. It is then made a trigger so it no longer collides, and destroyed
 * after its lifetime.
 */
using UnityEngine;

public class HelmScript : MonoBehaviour
{
    [SerializeField] private Vector2 _knockOffForce = new Vector2(150f, 400f);
    [SerializeField] private float _knockOffTorque = 100f;
    [SerializeField] private float _lifeTime = 3f;

    private bool _isKnockedOff;

    public void KnockOff()
    {
        if (_isKnockedOff)
        {
            return;
        }

        _isKnockedOff = true;
        transform.SetParent(null, true);

        var rigidbody = GetComponent<Rigidbody2D>();
        rigidbody.isKinematic = false;
        rigidbody.gravityScale = 3f;
        rigidbody.AddForce(_knockOffForce);
        rigidbody.AddTorque(Random.Range(-_knockOffTorque, _knockOffTorque));

        GetComponent<Collider2D>().isTrigger = true;

        Destroy(gameObject, _lifeTime);
    }
}
