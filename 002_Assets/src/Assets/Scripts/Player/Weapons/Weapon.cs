/*
 * Base for weapons carried by a CharacterController, with level and active state held as
 * observables. Initialize sets the owner and subscribes to the static Revived and Died events,
 * which fire for any character, so each handler checks that the character is Owner. For weapons
 * with a type, Start ties IsActive changes to switching between the in-hand (_active) and carried
 * (_backpacked) visuals. Death with a level above zero hides both and spawns a dropped-weapon
 * prefab, and revival shows the visuals again from IsActive. OnDestroy removes all of these
 * subscriptions.
 */
using System.Linq;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public abstract class Weapon : MonoBehaviour
    {
        [SerializeField]
        private Sprite _weaponPaletteIcon;
        [SerializeField]
        private Sprite _weaponAcquisitionIcon;
        [SerializeField]
        private string _localizationKey;
        [SerializeField]
        private GameObject _active;
        [SerializeField]
        private GameObject _backpacked;
        [SerializeField]
        private WastedWeapon _wastedWeaponPrefab;

        public abstract int MaxLevel { get; }

        /// <summary>
        /// Level 0 means the weapon isn't owned yet; subclasses index their level data with Level -
        /// 1.
        /// </summary>
        private readonly Observable<int> _level = new Observable<int>(0);
        private readonly Observable<bool> _isActive = new Observable<bool>(false);

        public CharacterController Owner { get; private set; }
        public Observable<int> Level { get { return _level; } }
        public Observable<bool> IsActive { get { return _isActive; } }
        public Sprite WeaponPaletteIcon { get { return _weaponPaletteIcon; } }
        public Sprite WeaponAcquisitionIcon { get { return _weaponAcquisitionIcon; } }
        public string LocalizationKey { get { return _localizationKey; } }


        public abstract WeaponType Type { get; }

        /// <summary>
        /// Weapons of type None never switch visuals on IsActive changes.
        /// </summary>
        protected virtual void Start()
        {
            if (Type != WeaponType.None)
            {
                IsActive.Changed += IsActiveOnChanged;
            }
        }
        protected virtual void OnDestroy()
        {
            if (Type != WeaponType.None)
            {
                IsActive.Changed -= IsActiveOnChanged;
            }
            CharacterController.Revived -= OwnerOnRevived;
            CharacterController.Died -= OwnerOnDied;
        }

        public virtual void Initialize(CharacterController owner)
        {
            Owner = owner;
            CharacterController.Revived += OwnerOnRevived;
            CharacterController.Died += OwnerOnDied;
        }

        private void OwnerOnDied(CharacterController characterController)
        {
            // Only a weapon with a level above zero is dropped when its owner dies.
            if (characterController == Owner && Level.Value > 0)
            {
                Drop(Owner.CachedTransform.position);
            }
        }



        private void OwnerOnRevived(CharacterController characterController)
        {
            if (Owner != null && characterController == Owner && Type != WeaponType.None)
            {
                // Drop hid both visuals, so revival shows them again from the current active flag.
                IsActiveOnChanged(IsActive);
            }
        }

        public virtual void Drop(Vector3 dropPosition)
        {
            _active.SetActive(false);
            // Hiding both visuals removes the weapon from the character; the prefab below shows it
            // lying at the drop point.
            _backpacked.SetActive(false);

            Instantiate(_wastedWeaponPrefab, dropPosition, Quaternion.identity);
        }

        public virtual void AdjustColor(Color color)
        {
            // Union removes duplicates, so a renderer found under both objects is set only once.
            foreach (var spriteRenderer in _active.GetComponentsInChildren<SpriteRenderer>().Union(_backpacked.GetComponentsInChildren<SpriteRenderer>()))
            {
                spriteRenderer.color = color;
            }
        }

        public abstract void Use();

        private void IsActiveOnChanged(bool value)
        {
            if (value)
            {
                _active.SetActive(true);
                _backpacked.SetActive(false);
            }
            else
            {
                _active.SetActive(false);
                // An inactive weapon shows as carried only if it has been acquired (level above
                // zero).
                _backpacked.SetActive(_level.Value > 0);
            }
        }
    }
}
