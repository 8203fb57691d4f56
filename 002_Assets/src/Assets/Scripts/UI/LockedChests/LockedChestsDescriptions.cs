/*
 * Looks up a chest description by rarity in a list loaded as a singleton resources asset.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.UI.LockedChests {
    public class LockedChestsDescriptions : SingletonResourcesAsset<LockedChestsDescriptions> {
        [SerializeField] private List<LockedChestDescription> _descriptions;

        public LockedChestDescription this[LockedChestRarity type] {
            get {
                // A linear search where the first match wins, so a duplicate rarity entry is never
                // reached.
                LockedChestDescription description = _descriptions.Find(d => d.Type == type);

                // Callers must handle null: an unconfigured rarity is logged, not thrown.
                if (description == null) {
                    Debug.LogError("Unexpected chest rarity: " + type);
                    return null;
                }

                return description;
            }
        }
    }
}
