/*
 * A shockwave pushed sideways once by Force. It can hit for _movetime seconds and is removed after
 * _lifeTime. Hits on monsters go through Hammer.Attack, so Hammer must be set before the first
 * trigger.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public class HammerWave : MonoBehaviour
    {
        public float Force;
        public Hammer Hammer;
        private float _lifeTimer;
        [SerializeField]
        private float _lifeTime;
        [SerializeField]
        private float _movetime;
        private bool _isStoped;

        private void Start()
        {
            GetComponent<Rigidbody2D>().AddForce(new Vector2(Force, 0));
        }

        private void Update()
        {
            _lifeTimer += Time.deltaTime;

            // Runs once: after _movetime the wave stops and its collider turns off, so with
            // _movetime 0.3 and _lifeTime 1 it hits for 0.3 seconds and stays visible until 1
            // second.
            if (_lifeTimer > _movetime && !_isStoped)
            {
                GetComponent<Rigidbody2D>().velocity *= 0;
                GetComponent<BoxCollider2D>().enabled = false;
                _isStoped = true;
            }

            if (_lifeTimer > _lifeTime)
            {
                Destroy(gameObject);
            }
        }

        private void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if ((myTrigger.gameObject.layer == (int) Consts.Layers.TriggerLayerIndex) ||
                (myTrigger.gameObject.layer == (int) Consts.Layers.ProjectileLayerIndex))
            {
                if (myTrigger.gameObject.GetComponent<Monster>())
                {
                    Monster monster = myTrigger.gameObject.GetComponent<Monster>();
                    Hammer.Attack(monster);
                }
                return;
            }

            if (myTrigger.gameObject.tag == "Tnt")
            {
                myTrigger.gameObject.SendMessage("Trig");
            }
        }
    }
}
