/*
 * Links the game to social features through one scene-wide manager. Each frame it starts a
 * progress sync when the game has flagged new progress, syncing is enabled and no sync is running.
 * It also logs in through the Facebook manager and stores the player's name and avatar in
 * settings. It opens the rate and follow pages in the browser, setting a flag that records each
 * press. The follow methods read page addresses from the instance's serialized fields, so the
 * singleton must exist when they are called.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services.Facebook;
using Assets.Scripts.Services.ProgressSavingSystem;
using UnityEngine;

namespace Assets.Scripts.Services.SocialNetworking
{
    public class SocialNetworksManager : MonoSingleton<SocialNetworksManager>
    {
        [SerializeField]
        private string _facebookPageUrl;
        [SerializeField]
        private string _vkPageUrl;
        [SerializeField]
        private string _weiboPageUrl;

        private readonly ProgressSavingManager _progressSavingManager = new ProgressSavingManager();

        public ProgressSavingManager ProgressSavingManager
        {
            get { return _progressSavingManager; }
        }

        private void Update()
        {
            if (GameProgress.IsGameProgressUpdated && GameData.ProgressSynchronization.GameProgressIsSyncActivated &&
                !_progressSavingManager.IsSyncing)
            {
                // The flag is cleared before the sync starts, so one change leads to one sync. A
                // change made during a sync sets the flag again and is picked up once IsSyncing
                // turns false.
                GameProgress.IsGameProgressUpdated = false;
                _progressSavingManager.TryToSyncProgress(false, false, null);
            }
        }

        public void Authenticate(SocialNetworkType type, Action<bool> callback)
        {
            Singleton<FacebookManager>.Instance.LogIn(result =>
            {
                if (result)
                {
                    GameSettings.Instance.IsConnectedToFacebook = true;
                    GameSettings.Instance.FacebookPlayerData = new GameSettings.FacebookPlayer
                    {
                        Nickname = FacebookManager.PlayerProfile.Username,
                        Avatar = FacebookManager.PlayerProfile.Avatar
                    };
                }
                // The callback gets the login result either way. Settings change only on success.
                callback.SafeInvoke(result);
            });
        }

        public static void ProcessRateRequest()
        {
            GameSettings.IsRateButtonPressed = true;
            Application.OpenURL(GameSettings.AndroidAppLink);
        }

        public static void ProcessFollowFbRequest()
        {
            Follow(Instance._facebookPageUrl);
        }

        public static void ProcessFollowVkRequest()
        {
            Follow(Instance._vkPageUrl);
        }

        public static void ProcessFollowWeiboRequest()
        {
            Follow(Instance._weiboPageUrl);
        }

        private static void Follow(string url)
        {
            GameSettings.IsFollowUsPressed = true;
            Application.OpenURL(url);
        }
    }
}
