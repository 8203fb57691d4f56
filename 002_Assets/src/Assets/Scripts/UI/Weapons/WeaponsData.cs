/*
 * Stores per-weapon UI data in a single asset reached through the static Instance: the inventory
 * icon, the acquisition icon and the localization key for the name. GetElement looks entries up by
 * WeaponType. The entries are kept as a serialized array of key-value pairs, and GetElement scans
 * that array in order.
 */
using System;
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Weapons;
using UnityEngine;

namespace Assets.Scripts.UI.Weapons
{
    /// <summary>
    /// Основные данные об оружии.
    /// </summary>
    public class WeaponsData : SingletonResourcesAsset<WeaponsData>
    {
        [SerializeField]
        private DictionaryElement[] _data;


        public static DataContainer GetElement(WeaponType key)
        {
            // Linear search. With duplicate keys, the first entry in the array wins. A weapon type
            // with no entry yields null, so callers must handle a null container.
            var element = Instance._data.FirstOrDefault(e => { return e.Key == key; });
            return element != null ? element.Value : null;
        }
   
        /// <summary>
        /// An element of the dictionary.
        /// </summary>
        [Serializable]
        public class DictionaryElement : IDictionaryElement<WeaponType, DataContainer>
        {
            /// <summary>
            /// This key-value pair stands in for a dictionary because Unity's serializer does not
            /// save Dictionary fields, and it lets the table be edited in the inspector.
            /// </summary>
            [SerializeField]
            private WeaponType _key;
            [SerializeField]
            private DataContainer _value;
            public WeaponType Key
            {
                get { return _key; }
                set { _key = value; }
            }
            public DataContainer Value
            {
                get { return _value; }
                set { _value = value; }
            }
        }

        /// <summary>
        /// Container with metadata.
        /// </summary>
        [Serializable]
        public class DataContainer
        {
            [SerializeField]
            private Sprite _weaponPaletteIcon;
            [SerializeField]
            private Sprite _weaponAcquisitionIcon;
            [SerializeField]
            private string _localizationKey;


            /// <summary>
            /// Иконка в инвентаре
            /// </summary>
            public Sprite WeaponPaletteIcon
            {
                get { return _weaponPaletteIcon; }
            }
            /// <summary>
            /// Иконка при получении оружия
            /// </summary>
            public Sprite WeaponAcquisitionIcon
            {
                get { return _weaponAcquisitionIcon; }
            }
            /// <summary>
            /// Локализационный ключ названия.
            /// </summary>
            public string LocalizationKey
            {
                get { return _localizationKey; }
            }
        }
    }
}
