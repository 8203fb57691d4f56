/*
 * Specialises the jumping follower with a sword. On reset it places itself next to the hero tower,
 * and when moving out it turns to face the other way with the sword shown. It attacks any Monster
 * whose layer-21 or layer-9 trigger it enters, spinning the sword.
 */
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
    public class Princess : JumpingFollower
    {
        [SerializeField]
        private GameObject _sword;
        [SerializeField]
        private GameObject _body;
        [SerializeField]
        private GameObject _expressionsHolder;

        public override void ResetPosition()
        {
            base.ResetPosition();

            // With an empty tower she starts at a fixed spot, otherwise 0.7 units right of the
            // tower peak's connection at the same height; z is kept constant in both cases.
            if (MonoSingleton<GameController>.Instance.HeroTower.Tower.Count == 0)
            {
                CachedTransform.position = new Vector3(-1, -3, -0.0009f);
            }
            else
            {
                var towerPeakPosition = MonoSingleton<GameController>.Instance.HeroTower.TowerPeak.Connection.transform.position;
                CachedTransform.position = new Vector3(towerPeakPosition.x + 0.7f, towerPeakPosition.y, -0.0009f);
            }
        }

        public override void MoveOut()
        {
            base.MoveOut();

            _sword.SetActive(true);

            // A negative x scale mirrors the body and expressions, which are both also set to 0.9
            // size.
            _body.transform.localScale = new Vector3(-0.9f, 0.9f, 1);
            _expressionsHolder.transform.localScale = new Vector3(-0.9f, 0.9f, 1);
        }

        public override void Attack(Monster monster)
        {
            base.Attack(monster);
            _sword.GetComponent<Animator>().Play("Rotate");
        }

        void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
            {
                if (myTrigger.gameObject.GetComponent<Monster>())
                {
                    Attack(myTrigger.gameObject.GetComponent<Monster>());
                }
            }
        }
    }
}
