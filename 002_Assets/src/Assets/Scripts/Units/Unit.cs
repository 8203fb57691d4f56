/*
 * Base for game units that take weapon damage. Each unit gets a DayNightSpritesController
 * component added at Awake, so subclasses that override Awake must call the base.
 */
using Assets.Scripts.Enviroment;
using Assets.Scripts.Player.Weapons;
using UnityEngine;

namespace Assets.Scripts.Units
{
    public abstract class Unit : MonoBehaviour
    {
        public abstract void ReceiveDamage(GameObject source, WeaponType weaponType, float damageAmount);

        protected virtual void Awake()
        {
            gameObject.AddComponent<DayNightSpritesController>();
        }
    }
}
