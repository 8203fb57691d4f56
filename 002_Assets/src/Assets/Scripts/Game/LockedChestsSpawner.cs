/*
 * Decides whether a locked chest should spawn now and returns its prefab, or null when none
 * should. It refuses during the first sessions and within 40 seconds of the last spawn. While the
 * player has gathered fewer tutorial chests than the cap, only the tutorial chest can roll. After
 * that, the current world's non-tutorial chest descriptions share one random roll. Each
 * description's chance grows with the time since its own last spawn.
 */
using System;
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.UI.LockedChests;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class LockedChestsSpawner : MonoSingleton<LockedChestsSpawner>
    {
        [SerializeField] private int _minRequiredSession;
        [SerializeField] private int _maxTutorialChestsCount;

        /// <summary>
        /// Time.time of the last chest this component returned; it starts at 0, so requests in the
        /// first 40 seconds of play return null.
        /// </summary>
        private float _previousSpawnTimestamp;

        public GameObject RequestChest()
        {
            // Both gates must pass: enough game sessions played and at least 40 seconds of play
            // time since the last returned chest.
            if (GameSettings.GameSessionsAmount < _minRequiredSession
                || Time.time - _previousSpawnTimestamp < 40f)
            {
                return null;
            }
            
            // While the tutorial cap is not reached, no other rarity can spawn, even when the
            // tutorial roll fails.
            if (GameData.LockedChests.GetGatheredLockedChestsCountByRarity(LockedChestRarity.Tutorial)
                < _maxTutorialChestsCount)
            {
                var chestDescription = SingletonResourcesAsset<LockedChestsDescriptions>.Instance[LockedChestRarity.Tutorial];

                // An integer roll of 0 to 99, so a SpawnProbability of 30 succeeds on 30 of 100
                // values.
                if (UnityEngine.Random.Range(0, 100) < chestDescription.SpawnProbability)
                {
                    _previousSpawnTimestamp = Time.time;
                    return chestDescription.ChestPrefab;   
                }

                return null;
            }
            
            // One roll is shared by all rarities, each owning a band of width prob stacked after
            // the previous ones; for bands of 10 and 15, a roll of 12 falls into the second.
            var probabilities = UnityEngine.Random.Range(0f, 100f);
            var currentSum = 0f;

            foreach (var description
                in Enum.GetValues(typeof(LockedChestRarity)).OfType<LockedChestRarity>()
                    .Select(rarity => SingletonResourcesAsset<LockedChestsDescriptions>.Instance[rarity])
                    .Where(d => d.Type != LockedChestRarity.Tutorial && d.WorldName == (WorldName)LevelController.CurrentWorldName))
            {
                var elapsedTime = (float)(UnbiasedTime.Instance.Now() - GameData.LockedChests.GetPreviousSpawnDateTime(description.Type, description.SpawnDelay)).TotalSeconds;
                // The chance stays zero until 300 seconds have passed, then scales linearly; with
                // SpawnDelay 600 and 900 seconds elapsed, phase is 1.5.
                var phase = elapsedTime < 300 ? 0 : elapsedTime / description.SpawnDelay;
                // Capped at SpawnProbability; for PhaseCoef 0.5 and SpawnProbability 20, phase 1.5
                // gives 15, while phase 3 would give 30 and be cut to 20.
                var prob = Mathf.Min(description.PhaseCoef * description.SpawnProbability * phase, description.SpawnProbability);
                
                if (probabilities < prob + currentSum)
                {
                    _previousSpawnTimestamp = Time.time;
                    return description.ChestPrefab;                        
                }

                currentSum += prob;
            }
            
            // Reached when the roll lands past every band, so the cooldown timestamp is left
            // unchanged.
            return null;
        }
    }
}
