/*
 * Holds a singleton asset that maps each spell type to its configured settings: icon, name, level
 * availability, energy, cast time, scroll, damage, passive flag and price. Both static lookups
 * read the array on the shared Instance. Scrolls fetch their own settings by type, and per-level
 * lists are gathered by comparing each entry's level availability.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Player.Spells
{
    public class SpellsData : SingletonResourcesAsset<SpellsData>
    {
        [System.Serializable]
        public class DictionaryElement : IDictionaryElement<SpellType, DataContainer>
        {
            [SerializeField]
            private SpellType _key;
            [SerializeField]
            private DataContainer _value;

            public SpellType Key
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
        /// Read-only to code; its values come only from serialized data.
        /// </summary>
        [System.Serializable]
        public class DataContainer
        {
            [SerializeField]
            private Sprite _icon;
            [SerializeField]
            private string _name;
            [SerializeField]
            private int _levelAvailability;
            [SerializeField]
            private int _energyConsumption;
            [SerializeField]
            private int _energyCapacity;
            [SerializeField]
            private float _castTime;
            [SerializeField]
            private Scroll _scroll;
            [SerializeField]
            private float _damage;
            [SerializeField]
            private bool _isPassive;
            [SerializeField]
            private int _price;

            public Sprite Icon { get { return _icon; } }
            public string Name { get { return _name; } }
            public int LevelAvailability { get { return _levelAvailability; } }
            public int EnergyConsumption { get { return _energyConsumption; } }
            public float CastTime { get { return _castTime; } }
            public int EnergyCapacity { get { return _energyCapacity; } }
            public Scroll Scroll { get { return _scroll; } }
            public float Damage { get { return _damage; } }
            public bool IsPassive { get { return _isPassive; } }
            public int Price { get { return _price; } }
        }
        
        /// <summary>
        /// Entry order matters: if a spell type appears twice, lookups return the first one.
        /// </summary>
        [SerializeField]
        private DictionaryElement[] _data;

        /// <summary>
        /// Scans the array linearly and returns null when no entry has the key, since
        /// FirstOrDefault yields the default for a reference type.
        /// </summary>
        public static DictionaryElement GetElementBySpellType(SpellType key)
        {
            var elem = Instance._data.FirstOrDefault(e => e.Key == key);

            return elem == null ? null : elem;
        }

        /// <summary>
        /// The filter runs lazily and re-runs each time the result is enumerated. It keeps only
        /// entries whose LevelAvailability equals towerLevel exactly, and is empty if none do.
        /// </summary>
        public static IEnumerable<DictionaryElement> GetTowerLevelSpellsData(int towerLevel)
        {
            return Instance._data.Where(e => e.Value.LevelAvailability == towerLevel);
        }
    }
}
