/*
 * Narrows the game over screen to at most one premium pack after the base view has shown all
 * available ones.
 */
using System.Linq;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI.Components.PremiumPacks
{
    public sealed class GameOverScreenPremiumPacksView : DefaultPremiumPacksView
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            // During an active test drive, the pack whose helmet matches the test drive character
            // is preferred. Otherwise one active pack is picked at random.
            if (ActivePremiumPacks.Any())
            {
                var index = -1;

                if(GameData.Characters.IsTestDriveActive)
                {
                    index = ActivePremiumPacks.FindIndex(p => !string.IsNullOrEmpty(p.Description.HelmetId) && p.Description.HelmetId == GameData.Characters.TestDriveCharacterId);
                }

                if (index == -1)
                {
                    // Random.Range with int arguments excludes the upper bound, so the index falls
                    // in 0 to Count - 1.
                    index = Random.Range(0, ActivePremiumPacks.Count);
                }

                // Every pack except the chosen one is hidden. For example, with three active packs
                // and index 1, packs 0 and 2 are hidden.
                for (var i = 0; i < ActivePremiumPacks.Count; ++i)
                {
                    if (i != index)
                    {
                        ActivePremiumPacks[i].Hide(true);
                    }
                }
            }
        }
    }
}
