/*
 * Weapon with no levels whose Use, Drop and AdjustColor do nothing.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class NoWeapon : Weapon
    {
        public override int MaxLevel => 0;

        public override WeaponType Type => WeaponType.None;

        public override void Use()
        {
        }

        public override void Drop(Vector3 dropPosition)
        {
        }

        public override void AdjustColor(Color color)
        {
        }
    }
}
