/*
 * Reconciles the device's progress with the copy held by SocialProgressSavingSystem, one sync at a
 * time. TryToSyncProgress either loads the cloud copy and compares it, uploads local progress for
 * the already linked account, or gives up. After a load, a different linked account or a real
 * difference leads to a dialog in interactive mode, while an empty or matching cloud copy is
 * overwritten by the device's. Choosing the cloud copy applies it locally, choosing the device's
 * uploads it, and either success links the current account. Each outcome ends in Finish, which
 * clears the busy state and calls the stored callback once.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services.ProgressSavingSystem;
using Assets.Scripts.UI.LockedChests;
using Assets.Scripts.UI.ProgressSavingSystem;

namespace Assets.Scripts.Services.SocialNetworking
{
    public class ProgressSavingManager
    {
        /// <summary>
        /// Each manager owns its own saving system instance.
        /// </summary>
        private readonly SocialProgressSavingSystem _savingSystem = new SocialProgressSavingSystem();
        /// <summary>
        /// Held across the asynchronous steps and released in Finish.
        /// </summary>
        private Action<bool> _callback;
        /// <summary>
        /// When false, no dialogs, waiting screen or failure window are shown, and conflicts end
        /// the sync with false.
        /// </summary>
        private bool _isInteractive;

        public bool IsSyncing { get; private set; }

        public void TryToSyncProgress(bool isCloudProgressChecked, bool isInteractive, Action<bool> callback)
        {
            // A request made during a sync is answered false at once and is not queued; the
            // running sync keeps its own callback.
            if (IsSyncing)
            {
                callback.SafeInvoke(false);
                return;
            }

            IsSyncing = true;
            _callback = callback;
            _isInteractive = isInteractive;
            SetWaiting(true);

            if (isCloudProgressChecked)
            {
                _savingSystem.Load(OnCloudProgressLoaded);
            }
            else if (_savingSystem.UserId == GameData.ProgressSynchronization.GameProgressSyncAccountId)
            {
                // Without a cloud check, local progress is uploaded only when the signed-in user
                // matches the linked account id.
                Save(GameProgress.Local);
            }
            else
            {
                // Not flagged as failed, so no failure window appears.
                Finish(false, false);
            }
        }

        private void OnCloudProgressLoaded(bool result, GameProgress cloudProgress)
        {
            // Hidden here so that a dialog can be shown; Save turns it back on.
            SetWaiting(false);

            if (!result)
            {
                // A failed load counts as a failure and shows the failure window in interactive
                // mode.
                Finish(false, true);
                return;
            }

            var deviceProgress = GameProgress.Local;
            var linkedAccountId = GameData.ProgressSynchronization.GameProgressSyncAccountId;
            // Captures cloudProgress so that OnProgressChosen can tell by reference which copy was
            // picked.
            Action<GameProgress, bool> onChosen = (progress, confirmed) => OnProgressChosen(progress, confirmed, cloudProgress);

            // The account mismatch dialog appears only when some account is already linked and the
            // sync is interactive; in every other case the comparisons below decide.
            if (!string.IsNullOrEmpty(linkedAccountId) && linkedAccountId != _savingSystem.UserId && _isInteractive)
            {
                ProgressSavingSystemController.AccountsMismatchDialog.Display(_savingSystem.Username,
                    GameData.ProgressSynchronization.GameProgressSyncAccountName, deviceProgress, cloudProgress, onChosen);
            }
            else if (IsSame(cloudProgress, GameProgress.Empty) || IsSame(cloudProgress, deviceProgress))
            {
                // Nothing in the cloud would be lost, so the device copy is uploaded and the
                // account linked.
                Save(deviceProgress);
            }
            else if (_isInteractive)
            {
                ProgressSavingSystemController.ConflictDialog.Display(deviceProgress, cloudProgress, onChosen);
            }
            else
            {
                // With no user to ask, both copies are left unchanged.
                Finish(false, false);
            }
        }

        private void OnProgressChosen(GameProgress progress, bool confirmed, GameProgress cloudProgress)
        {
            // A dismissed dialog ends the sync quietly, not as a failure.
            if (progress == null || !confirmed)
            {
                Finish(false, false);
            }
            else if (progress == cloudProgress)
            {
                // The cloud already holds this copy, so it is applied locally and linked without
                // being uploaded.
                Apply(cloudProgress);
                Link();
                Finish(true, false);
            }
            else
            {
                // Any other choice is uploaded over the cloud copy.
                Save(progress);
            }
        }

        private void Save(GameProgress progress)
        {
            SetWaiting(true);
            _savingSystem.Save(progress, result =>
            {
                if (result)
                {
                    Link();
                }
                // A failed save is flagged so that the failure window shows in interactive mode.
                Finish(result, !result);
            });
        }

        private void Link()
        {
            GameData.ProgressSynchronization.GameProgressSyncAccountId = _savingSystem.UserId;
            GameData.ProgressSynchronization.GameProgressSyncAccountName = _savingSystem.Username;
        }

        private void Finish(bool result, bool isFailed)
        {
            SetWaiting(false);
            if (isFailed && _isInteractive)
            {
                ProgressSavingSystemController.SyncronizationFailedWindow.Show();
            }

            // State is reset and the callback detached before it is invoked, so the callback may
            // start a new sync.
            IsSyncing = false;
            var callback = _callback;
            _callback = null;
            callback.SafeInvoke(result);
        }

        private void SetWaiting(bool flag)
        {
            if (_isInteractive)
            {
                ProgressSavingSystemController.WaitingScreen.SetActive(flag);
            }
        }

        private static bool IsSame(GameProgress a, GameProgress b)
        {
            // Only these fields are compared, with helmets compared by count alone; for example,
            // two copies that differ only in TropicsHighscore count as the same.
            return a.SummerlandVolcanoHighscore == b.SummerlandVolcanoHighscore && a.TowerLevel == b.TowerLevel &&
                   a.StarsCount == b.StarsCount && a.CrownsCount == b.CrownsCount &&
                   a.GameSessionsAmount == b.GameSessionsAmount &&
                   a.AvailableHelmetsIds.Count == b.AvailableHelmetsIds.Count;
        }

        private static void Apply(GameProgress progress)
        {
            // Assigns the progress's helmet list itself.
            GameData.Characters.Collected = progress.AvailableHelmetsIds;
            GameData.SetWorldHighscore(WorldName.Summerland, progress.SummerlandVolcanoHighscore);
            GameData.SetWorldHighscore(WorldName.Tropics, progress.TropicsHighscore);
            GameData.SetWorldHighscore(WorldName.Ghostland, progress.GhostvilleHighscore);
            GameSettings.GameSessionsAmount = progress.GameSessionsAmount;
            GameSettings.KingChestsAmount.Value = progress.KingChestsAmount;
            GameData.NextGiftTime.Value = progress.NextGiftTime;
            GameData.IsTowerGiftChestOpened = progress.IsTowerGiftChestOpened;
            GameData.Resources.Stars.Value = progress.StarsCount;
            GameData.Resources.Crowns.Value = progress.CrownsCount;
            GameData.Resources.Energy.Value = progress.EnergyAmount;
            GameData.Tower.CurrentLevel.Value = progress.TowerLevel;
            GameData.Tower.Power = progress.TowerPower;
            GameData.Tower.AvailableSpellTypes = progress.AvailableSpells;
            GameData.Followers.SavedFollowers = progress.SavedFollowers;
            GameData.LockedChests.SetGatheredLockedChestsCountByRarity(LockedChestRarity.Tutorial, progress.TutorialChestsCount);
            GameData.LockedChests.SetGatheredLockedChestsCountByRarity(LockedChestRarity.Common, progress.CommonChestsCount);
            GameData.LockedChests.SetGatheredLockedChestsCountByRarity(LockedChestRarity.Rare, progress.RareChestsCount);
            GameData.LockedChests.SetGatheredLockedChestsCountByRarity(LockedChestRarity.Epic, progress.EpicChestsCount);
            GameData.IsFollowersTutorialComplete = progress.IsFollowersTutorialComplete;
            GameData.IsQuestsTutorialComplete = progress.IsQuestsTutorialComplete;
            GameData.Tutorial.IsFreeLockedChestUsed = progress.IsChestsTutorialComplete;
            GameData.Tutorial.IsReviveUsed = progress.IsReviveUsed;
            GameData.HasSomethingPurchased = progress.HasSomethingPurchased;
            GameData.NextDailyCrownsOfferTime = progress.NextDailyCrownsOfferTime;
            // Cleared last because setters above, such as GameSessionsAmount and KingChestsAmount,
            // raise it, and progress taken from the cloud is not a new local change.
            GameProgress.IsGameProgressUpdated = false;
        }
    }
}
