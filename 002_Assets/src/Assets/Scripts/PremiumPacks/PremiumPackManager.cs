/*
 * Decides which premium store packs are offered. It keeps an in-memory list of offered packs in
 * step with the ids saved in GameData.PremiumPacks and announces each change through a static
 * event. Awake gathers the four configured pack descriptions, restores the saved offered set, runs
 * one Update pass and subscribes to purchase success. Each frame, Update withdraws packs whose
 * helmet is collected or whose timer has run out, then CheckAppearanceConditions offers packs
 * whose saved eligibility flag is set and whose chest count or appearance time is met. A purchase
 * clears the starter pack's flag and may schedule the warrior pack. Descriptions are compared by
 * reference.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.UI.LockedChests;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Linq;


namespace Assets.Scripts.PremiumPacks
{
    public class PremiumPackManager : MonoSingleton<PremiumPackManager>
    {
        /// <summary>
        /// Raised with the pack and true when it joins the offered list, and with false when it
        /// leaves; it is raised only when membership really changes.
        /// </summary>
        public static event Action<PremiumPackDescription, bool> PremiumPackAvailabilityChanged;

        [SerializeField]
        private PremiumPackDescription _tempOffer;

        [SerializeField]
        private PremiumPackDescription _starterPack;
        [SerializeField]
        private PremiumPackDescription _warriorPack;
        [SerializeField]
        private PremiumPackDescription _summerPack;

        /// <summary>
        /// Packs currently offered. Their ids mirror GameData.PremiumPacks.AvailablePackIds, and
        /// only SetPremiumPackAvailability changes both together.
        /// </summary>
        private readonly List<PremiumPackDescription> _availablePackDescriptions = new List<PremiumPackDescription>();
        /// <summary>
        /// All four configured packs, filled in Awake; the purchase handler and the saved-id
        /// restore search this list.
        /// </summary>
        private readonly List<PremiumPackDescription> _premiumPackDescriptions = new List<PremiumPackDescription>();


        public IEnumerable<PremiumPackDescription> AvailablePackDescriptions
        {
            get
            {
                return _availablePackDescriptions;
            }
        }
        public IEnumerable<PremiumPackDescription> PremiumPackDescriptions
        {
            get
            {
                return _premiumPackDescriptions;
            }
        }

        /// <summary>
        /// Static accessors go through Instance, so the singleton must exist when they are read.
        /// </summary>
        public static PremiumPackDescription TempOffer
        {
            get
            {
                return Instance._tempOffer;
            }
        }
        public static PremiumPackDescription SummerPack
        {
            get
            {
                return Instance._summerPack;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _premiumPackDescriptions.Add(_tempOffer);
            _premiumPackDescriptions.Add(_starterPack);
            _premiumPackDescriptions.Add(_warriorPack);
            _premiumPackDescriptions.Add(_summerPack);

            // ToArray snapshots the saved ids because SetPremiumPackAvailability reassigns
            // AvailablePackIds during the loop; saved ids that match no description are skipped.
            foreach (var availablePackId in GameData.PremiumPacks.AvailablePackIds.ToArray())
            {
                var description = _premiumPackDescriptions.Find(d => d.ProductId == availablePackId);

                if (description != null)
                {
                    SetPremiumPackAvailability(description, true);
                }
            }

            // Runs one pass immediately, so restored packs that have expired or been completed are
            // dropped at load rather than on the first frame.
            Update();

            Purchaser.PurchaseSucceeded += PurchaserOnPurchaseSucceeded;
        }

        private void Update()
        {
            //Temporary offer
            if (AvailablePackDescriptions.Contains(_tempOffer))
            {
                // The temporary offer ends when its helmet is collected or the saved expiration
                // has passed. It then arms the starter pack: with OffsetTime 24, the starter
                // becomes eligible to appear a day later, through the starter branch of
                // CheckAppearanceConditions, which is reachable only because the temporary offer's
                // flag has just been cleared.
                if (GameData.Characters.IsCollected(_tempOffer.HelmetId, true) || UnbiasedTime.Instance.Now() > GameData.PremiumPacks.GetExpirationTime(_tempOffer.ProductId))
                {
                    SetPremiumPackAvailability(_tempOffer, false);
                    GameData.PremiumPacks.SetAvailability(_tempOffer.ProductId, false);

                    GameData.PremiumPacks.SetAppearanceTime(_starterPack.ProductId,
                            UnbiasedTime.Instance.Now().AddHours(_starterPack.OffsetTime));
                    GameData.PremiumPacks.SetAvailability(_starterPack.ProductId, true);
                }
            }
            //Summer Pack
            if (AvailablePackDescriptions.Contains(_summerPack) && GameData.Characters.IsCollected(_summerPack.HelmetId, true))
            {
                // Clearing the saved flag as well keeps CheckAppearanceConditions from offering
                // the summer pack again.
                SetPremiumPackAvailability(_summerPack, false);
                GameData.PremiumPacks.SetAvailability(_summerPack.ProductId, false);
            }

            //Warrior Pack
            if (AvailablePackDescriptions.Contains(_warriorPack) && GameData.Characters.IsCollected(_warriorPack.HelmetId, true))
            {
                GameData.PremiumPacks.SetAvailability(_warriorPack.ProductId, false);
                SetPremiumPackAvailability(_warriorPack, false);
            }

            // Runs after the withdrawals, so a pack removed this frame, with its flag cleared, is
            // not offered again in the same pass.
            CheckAppearanceConditions();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Purchaser.PurchaseSucceeded -= PurchaserOnPurchaseSucceeded;
        }

        private void CheckAppearanceConditions()
        {
            // Temporary offer
            if (!GameData.PremiumPacks.HasAvailability(_tempOffer.ProductId))
            {
                GameData.PremiumPacks.SetAvailability(_tempOffer.ProductId, true);
            }

            // Summer Pack
            if (!GameData.PremiumPacks.HasAvailability(_summerPack.ProductId))
            {
                GameData.PremiumPacks.SetAvailability(_summerPack.ProductId, true);
            }
            if (GameData.PremiumPacks.IsAvailable(_summerPack.ProductId) && !AvailablePackDescriptions.Contains(_summerPack))
            {
                // Sums the gathered locked chests of the three rarities and needs more than one:
                // one common plus one rare gives 2 and offers the pack, while a single epic does
                // not.
                var gatheredLockedChestsCount = GameData.LockedChests.GetGatheredLockedChestsCountByRarity(LockedChestRarity.Common) +
                    GameData.LockedChests.GetGatheredLockedChestsCountByRarity(LockedChestRarity.Rare) +
                    GameData.LockedChests.GetGatheredLockedChestsCountByRarity(LockedChestRarity.Epic);
                if (gatheredLockedChestsCount > 1)
                {
                    SetPremiumPackAvailability(_summerPack, true);
                }
            }

            // Appear conditions
            if (GameData.PremiumPacks.IsAvailable(_tempOffer.ProductId))
            {
                if (!AvailablePackDescriptions.Contains(_tempOffer))
                {
                    var gatheredLockedChestsCount = GameData.LockedChests.GetGatheredLockedChestsCountByRarity(LockedChestRarity.Common) +
                        GameData.LockedChests.GetGatheredLockedChestsCountByRarity(LockedChestRarity.Rare) +
                        GameData.LockedChests.GetGatheredLockedChestsCountByRarity(LockedChestRarity.Epic);
                    if (gatheredLockedChestsCount > 1)
                    {
                        SetPremiumPackAvailability(_tempOffer, true);

                        // Set expiration time
                        GameData.PremiumPacks.SetExpirationTime(_tempOffer.ProductId,
                            UnbiasedTime.Instance.Now().AddHours(_tempOffer.ExpirationTime));
                    }
                }
            }
            else if (GameData.PremiumPacks.IsAvailable(_starterPack.ProductId))
            {
                // Strictly after the saved appearance time, which was set when Update ended the
                // temporary offer.
                if (!AvailablePackDescriptions.Contains(_starterPack) &&
                    UnbiasedTime.Instance.Now() > GameData.PremiumPacks.GetAppearanceTime(_starterPack.ProductId))
                {
                    SetPremiumPackAvailability(_starterPack, true);
                }
            }
            else if (GameData.PremiumPacks.IsAvailable(_warriorPack.ProductId) && !AvailablePackDescriptions.Contains(_warriorPack) &&
                     UnbiasedTime.Instance.Now() > GameData.PremiumPacks.GetAppearanceTime(_warriorPack.ProductId))
            {
                SetPremiumPackAvailability(_warriorPack, true);
            }
        }

        private void PurchaserOnPurchaseSucceeded(Product product)
        {
            // Clears the saved flag under the purchased id whenever that id equals any pack's
            // product id or a non-empty helmet id, so a helmet match stores the flag under the
            // helmet id.
            if (PremiumPackDescriptions.Any(d => d.ProductId == product.definition.id ||
                                     !string.IsNullOrEmpty(d.HelmetId) && d.HelmetId == product.definition.id))
            {
                GameData.PremiumPacks.SetAvailability(product.definition.id, false);
            }

            // Any successful purchase clears the starter pack's saved flag; this changes only the
            // flag and does not remove an already offered starter pack from the list.
            GameData.PremiumPacks.SetAvailability(_starterPack.ProductId, false);
            if (!AvailablePackDescriptions.Contains(_warriorPack))
            {
                // The warrior pack is made eligible only if its helmet is not collected. Each
                // purchase made while it is not offered resets its appearance time to now plus
                // OffsetTime hours.
                var canBeAvailable = !GameData.Characters.IsCollected(_warriorPack.HelmetId, false);

                GameData.PremiumPacks.SetAvailability(_warriorPack.ProductId, canBeAvailable);

                if (canBeAvailable)
                {
                    GameData.PremiumPacks.SetAppearanceTime(_warriorPack.ProductId,
                        UnbiasedTime.Instance.Now().AddHours(_warriorPack.OffsetTime));
                }
            }
        }

        /// <summary>
        /// Keeps the offered list, the saved ids and the event in step; a call that would not
        /// change membership does nothing and raises no event.
        /// </summary>
        public static void SetPremiumPackAvailability(PremiumPackDescription description, bool flag)
        {
            if (flag)
            {
                if (!Instance.AvailablePackDescriptions.Contains(description))
                {
                    // Adds the product id to the saved ids, and Union with Distinct keeps each id
                    // only once.
                    GameData.PremiumPacks.AvailablePackIds = GameData.PremiumPacks.AvailablePackIds.Union(new[] { description.ProductId }).Distinct();

                    Instance._availablePackDescriptions.Add(description);
                    PremiumPackAvailabilityChanged.SafeInvoke(description, true);
                }
            }
            else if (Instance.AvailablePackDescriptions.Contains(description))
            {
                // Removes every saved entry equal to this pack's product id.
                GameData.PremiumPacks.AvailablePackIds = GameData.PremiumPacks.AvailablePackIds.Where(id => id != description.ProductId);

                Instance._availablePackDescriptions.Remove(description);
                PremiumPackAvailabilityChanged.SafeInvoke(description, false);
            }
        }
    }
}
