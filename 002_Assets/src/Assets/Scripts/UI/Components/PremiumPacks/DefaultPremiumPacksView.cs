/*
 * Keeps the set of visible premium packs in step with PremiumPackManager's availability.
 * Subclasses supply a serialized list of pack views, each matched to a description by ProductId.
 * The shared handler shows and remembers a pack when its description becomes available, and hides
 * and forgets it when it does not. OnEnable replays every known description through that handler,
 * so the view rebuilds its state each time it is shown. Subclasses see the currently shown packs
 * through ActivePremiumPacks.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.PremiumPacks;
using UnityEngine;

namespace Assets.Scripts.UI.Components.PremiumPacks
{
    public abstract class DefaultPremiumPacksView : MonoBehaviour
    {
        [SerializeField]
        private List<PremiumPack> _premiumPacks;

        /// <summary>
        /// This holds the packs currently shown, in the order they became available. A pack is
        /// added only the first time it appears and removed when its description becomes
        /// unavailable.
        /// </summary>
        private readonly List<PremiumPack> _activePremiumPacks = new List<PremiumPack>();

        protected List<PremiumPack> ActivePremiumPacks
        {
            get { return _activePremiumPacks; }
        }

        #region MONOBEHAVIOUR
        private void Awake()
        {
            // The availability subscription lasts for the object's lifetime, so changes while
            // inactive are still applied to the list.
            PremiumPackManager.PremiumPackAvailabilityChanged += OnPremiumPackAvailabilityChanged;
        }

        private void OnDestroy()
        {
            PremiumPackManager.PremiumPackAvailabilityChanged -= OnPremiumPackAvailabilityChanged;
        }

        protected virtual void OnEnable()
        {
            foreach (var description in PremiumPackManager.Instance.PremiumPackDescriptions)
            {
                // Each description is passed with its current availability, so available packs are
                // shown and unavailable ones are hidden on every enable.
                OnPremiumPackAvailabilityChanged(description,
                    PremiumPackManager.Instance.AvailablePackDescriptions.Contains(description));
            }
        }
        #endregion

        #region IMPLEMENTATION
        private void OnPremiumPackAvailabilityChanged(PremiumPackDescription description, bool flag)
        {
            var pack = _activePremiumPacks.Find(p => p.ProductId == description.ProductId);
            // A pack that is shown but now unavailable is hidden and dropped from the active list
            // before the early return below.
            if (pack != null && !flag)
            {
                pack.Hide();
                _activePremiumPacks.Remove(pack);
            }

            if (description == null || !flag)
            {
                return;
            }

            // SetDescription runs only when a pack first enters the active list. Later available
            // calls reuse the pack and only show it again.
            if (pack == null)
            {
                pack = _premiumPacks.FirstOrDefault(p => p.ProductId == description.ProductId);
                if (pack == null)
                {
                    Debug.LogError("Unable to find pack for: " + description.ProductId);
                    return;
                }

                _activePremiumPacks.Add(pack);
                pack.SetDescription(description);
            }

            pack.Show();
            // The appearance sound plays on every available call, including repeats for packs that
            // are already active.
            UiAudioManager.Instance.PlayButtonAppearanceSound();
        }
        #endregion
    }
}
