/*
 * Keeps one runtime copy of each configured weapon prefab and tracks which copy is active. Awake
 * clones the prefabs as children, and Start activates the copy whose type is None. Initialize
 * reparents the controller under the owning character and passes that owner to every copy, so the
 * copies must exist before it runs. Upgrades and pickups find a copy by its type. Enumerating the
 * controller yields the copies, not the prefabs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    [RequireComponent(typeof(CharacterController))]
    public class WeaponsController : MonoBehaviour, IEnumerable<Weapon>
    {
        [SerializeField]
        private List<Weapon> _availableWeapons;

        /// <summary>
        /// Clones made in Awake, one per prefab; every lookup, upgrade and colour change works on
        /// this list.
        /// </summary>
        private readonly List<Weapon> _weapons = new List<Weapon>();

        private Weapon _active;



        public IEnumerable<Weapon> AvailableWeapons { get { return _availableWeapons; } }

        /// <summary>
        /// The setter clears IsActive on the previous weapon before setting it on the new one, so
        /// switching through this property leaves only the new weapon flagged; assigning null
        /// deactivates all of them.
        /// </summary>
        public Weapon Active
        {
            get { return _active; }
            set
            {
                if (_active != null)
                {
                    _active.IsActive.Value = false;
                }

                _active = value;

                if (_active != null)
                {
                    _active.IsActive.Value = true;
                }
            }
        }

        private void Awake()
        {
            foreach (var weapon in _availableWeapons)
            {
                var newWeapon = Instantiate(weapon);
                newWeapon.transform.SetParent(transform);
                _weapons.Add(newWeapon);
            }
        }

        private void Start()
        {
            // If no copy has type None, Find returns null and no weapon starts active.
            Active = _weapons.Find(w => w.Type == WeaponType.None);
        }

        public void Initialize(CharacterController owner)
        {
            // Passing false keeps the controller's local position, rotation and scale instead of
            // preserving its world placement.
            transform.SetParent(owner.CachedTransform, false);

            foreach (var weapon in _weapons)
            {
                weapon.Initialize(owner);
            }
        }

        public void ImproveWeapon(WeaponType weaponType)
        {
            // Only the first copy with this type is upgraded; other copies of the same type are
            // left unchanged.
            var weapon = _weapons.FirstOrDefault(w => w.Type == weaponType);

            if (weapon == null)
            {
                Debug.LogError("Unexpected weapon type: " + weaponType);
                return;
            }
            // A weapon already at MaxLevel is left as is, and no error is logged.
            if (weapon.Level < weapon.MaxLevel)
            {
                weapon.Level.Value += 1;
            }
        }

        public void TakeWeapon(WeaponType weaponType)
        {
            var weapon = _weapons.FirstOrDefault(w => w.Type == weaponType);

            if (weapon == null)
            {
                Debug.LogError("Unexpected weapon type: " + weaponType);
                return;
            }

            Active = weapon;
            // The pickup is shown in the UI only after the weapon has become active, through the
            // GameController singleton.
            MonoSingleton<GameController>.Instance.UIController.FindingAppear(weapon);
        }

        public void AdjustColor(Color color)
        {
            foreach (var weapon in _weapons)
            {
                weapon.AdjustColor(color);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Enumerates the cloned weapons in the same order as the prefab list.
        /// </summary>
        public IEnumerator<Weapon> GetEnumerator()
        {
            return _weapons.GetEnumerator();
        }
    }
}
