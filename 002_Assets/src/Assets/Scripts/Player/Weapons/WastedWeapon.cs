/*
 * Pushes the object's Rigidbody2D with a random sideways force, an upward force between one and
 * two times _verticalForce, and a random spin, then destroys the object after _lifetime seconds.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public class WastedWeapon : MonoBehaviour
    {
        [SerializeField]
        private float _verticalForce;
        [SerializeField]
        private float _lifetime;

        private void Start()
        {
            var body = GetComponent<Rigidbody2D>();
            body.AddForce(new Vector2(Random.Range(-300, 300), Random.Range(_verticalForce, _verticalForce * 2)));
            body.AddTorque(Random.Range(-500, 500));

            Destroy(gameObject, _lifetime);
        }
    }
}
