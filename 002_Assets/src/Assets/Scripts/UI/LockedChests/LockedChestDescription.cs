/*
 * Holds the inspector-configured data for one locked-chest rarity: display text, art, unlock price
 * and time, spawn tuning, and the pool of helmets the chest can award. The properties only expose
 * the serialized fields, except PhaseCoef, which reads the current phase from the GameController
 * singleton on every access. Helmet picks are uniform, and TryGetNewHelmet prefers helmets the
 * player has not collected yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.UI.LockedChests {
    [Serializable]
    public class LockedChestDescription {
        [SerializeField] private LockedChestRarity _type;
        [SerializeField] private string _title;
        [SerializeField] private string _titleShort;
        [SerializeField] private Sprite _chestSprite;
        [SerializeField] private GameObject _chestPrefab;
        [SerializeField] private int _unlockPrice;
        [SerializeField] private float _unlockTime;
        [SerializeField] private List<CharacterController> _helmets;
        [SerializeField] private int _starsCount;
        [SerializeField] private int _spawnDelay;
        [SerializeField] private float _spawnProbability;
        /// <summary>
        /// Indexed by the GameController phase, so it needs one entry for every phase the game can
        /// reach; a missing entry makes PhaseCoef throw IndexOutOfRangeException.
        /// </summary>
        [SerializeField] private float[] _phaseSpawnCoefs;
        [SerializeField] private string _openAnimation;
        [SerializeField] private WorldName _worldName;

        public LockedChestRarity Type => _type;
        public string Title => _title;
        public string TitleShort => _titleShort;
        public Sprite ChestSprite => _chestSprite;
        public GameObject ChestPrefab => _chestPrefab;
        public int UnlockPrice => _unlockPrice;
        public float UnlockTime => _unlockTime;
        public IEnumerable<CharacterController> Helmets => _helmets;
        public int StarsCount => _starsCount;
        public int SpawnDelay => _spawnDelay;
        public float SpawnProbability => _spawnProbability;
        public float PhaseCoef => _phaseSpawnCoefs[MonoSingleton<GameController>.Instance.Phase];
        public string OpenAnimation => _openAnimation;
        public WorldName WorldName => _worldName;

        /// <summary>
        /// The integer Random.Range excludes its upper bound, so this picks an index from 0 to
        /// Count - 1. An empty list gives index 0 and throws.
        /// </summary>
        public CharacterController GetRandomHelmet() {
            return _helmets[Random.Range(0, _helmets.Count)];
        }

        /// <summary>
        /// Picks uniformly among uncollected helmets. With helmets A, B, C where A and B are
        /// collected, it always returns C. Once all are collected, it falls back to any helmet.
        /// </summary>
        public CharacterController TryGetNewHelmet() {
            List<CharacterController> availableHelmets = _helmets.Where(c => !GameData.Characters.IsCollected(c.Id, false)).ToList();

            return availableHelmets.Count > 0 ? availableHelmets[Random.Range(0, availableHelmets.Count)] : GetRandomHelmet();
        }
    }
}
