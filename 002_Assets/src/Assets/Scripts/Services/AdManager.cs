/*
 * Wraps the Heyzap SDK to show rewarded videos and interstitials, and decides when an interstitial
 * may appear. Rewarded videos go through ShowRewardedAd, which first makes sure the required
 * Android permissions are granted and then pauses audio and shows the ad. The display listener
 * registered in Start receives the outcome, restores the audio, and on completion raises
 * AdFinished with the tag saved at show time. The interstitial and rewarded paths share
 * GameData.NextInterstitialAdRound and NextInterstitialAdTime: both push these forward, and
 * IsInterstitialAdReady compares against them.
 */
using System;
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services.RuntimePermissions;
using Heyzap;
using UnityEngine;

namespace Assets.Scripts.Services.Ads
{
    public class AdManager : MonoSingleton<AdManager>
    {
        /// <summary>
        /// Tag of the rewarded ad most recently shown; the listener reads it because the SDK
        /// callback reports its own network tag instead.
        /// </summary>
        private string _adTag;
        /// <summary>
        /// Volume captured just before a rewarded ad is shown, and restored when that ad ends.
        /// </summary>
        private float _previousVolume;
        public static event Action<string> AdFinished;
        public static event Action InterstitialShown;

        public bool IsRewardedVideoAdReady
        {
            get { return HZIncentivizedAd.IsAvailable(); }
        }

        /// <summary>
        /// Readiness needs every condition to hold. For example, if NextInterstitialAdRound is 15,
        /// the session count must reach at least 16, the unbiased clock must be past
        /// NextInterstitialAdTime, and nothing may have been purchased.
        /// </summary>
        public bool IsInterstitialAdReady
        {
            get
            {
                return
                    !GameData.HasSomethingPurchased && GameSettings.GameSessionsAmount > GameSettings.InterstitialsStartRound &&
                    GameData.NextInterstitialAdTime < UnbiasedTime.Instance.Now() &&
                    GameData.NextInterstitialAdRound < GameSettings.GameSessionsAmount && HZInterstitialAd.IsAvailable();
            }
        }

        public bool IsIntrusiveInterstitialAdReady
        {
            get { return IsInterstitialAdReady; }
        }

        void Start()
        {
            GameController.RoundFinished += GameControllerOnRoundFinished;

            HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);

            // The first rewarded fetch waits five seconds after start, giving the SDK started on
            // the previous line time to initialise.
            CoroutinesHolder.Instance.AfterSeconds(5, HZIncentivizedAd.Fetch);

            // Runs on every launch, so no interstitial can appear until
            // InterstitialsRoundsInterval more sessions have passed in this run.
            GameData.NextInterstitialAdRound = GameSettings.GameSessionsAmount + GameSettings.InterstitialsRoundsInterval;

            // Tried to unify these two APIs (using listeners vs using callbacks), seems that it's not possible to do so in some reasonable way.
            HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string networkAdTag)
            {
                switch (adState)
                {
                    case ("failed"):
                        Debug.LogError(String.Format("Failed to show an ad (adTag: {0})", networkAdTag));
                        AudioListener.pause = false;
                        AudioListener.volume = _previousVolume;
                        break;
                    case ("available"):
                        Debug.Log(String.Format("Ad became available (adTag: {0})", networkAdTag));
                        break;
                    case ("fetch_failed"):
                        Debug.LogError(String.Format("Failed to fetch an ad (adTag: {0})", networkAdTag));
                        break;
                    case ("incentivized_result_complete"):
                        Debug.Log(String.Format("Ad finished (adTag: {0})", networkAdTag));
                        // An unknown tag is only logged; the reward bookkeeping and the AdFinished
                        // event below still run.
                        switch (_adTag)
                        {
                            case "gold":
                            case "spell":
                            case "DoubleKingsChestGold":
                            case "DoubleQuestReward":
                            case "ParallelLockedChestUnlock":
                            case "ChestUnlockingFinishNow":
                            case "ChestUnlockingStartNow":
                                break;
                            default:
                                Debug.LogError("Unexpected reward tag: " + _adTag);
                                break;
                        }
                        GameSettings.AdsCompleted.Value++;
                        // A finished rewarded ad also delays the next interstitial by
                        // InterstitialsRewardedAdTimeOffset seconds.
                        GameData.NextInterstitialAdTime =
                            UnbiasedTime.Instance.Now().AddSeconds(GameSettings.InterstitialsRewardedAdTimeOffset);

                        AdFinished.SafeInvoke(_adTag);
                        AudioListener.pause = false;
                        AudioListener.volume = _previousVolume;
                        break;
                    case ("incentivized_result_incomplete"):
                        // Audio is restored on failure and on an incomplete view as well, so a
                        // pause set in ShowRewardedAd is lifted whatever the outcome.
                        Debug.LogError(String.Format("Ad wasn' finished (adTag: {0})", networkAdTag));
                        AudioListener.pause = false;
                        AudioListener.volume = _previousVolume;
                        break;
                    default:
                        break;
                }
            };
            HZIncentivizedAd.SetDisplayListener(listener);
        }

        private void GameControllerOnRoundFinished()
        {
            // Refetches only after more than ten sessions, and only when no rewarded ad is cached.
            if (GameSettings.GameSessionsAmount > 10 && !IsRewardedVideoAdReady)
            {
                HZIncentivizedAd.Fetch();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GameController.RoundFinished -= GameControllerOnRoundFinished;
        }

        /// <summary>
        /// The callback is called exactly once on every path: true right before the ad is shown,
        /// false when the ad is unavailable or permissions are refused.
        /// </summary>
        public void ShowRewardedAd(string adTag, Action<bool> beforeAdShownCallback)
        {
            if (HZIncentivizedAd.IsAvailable())
            {
                AndroidPermission[] requiredPermissions = {AndroidPermission.ACCESS_COARSE_LOCATION,
                                                           AndroidPermission.WRITE_EXTERNAL_STORAGE};

                if (requiredPermissions.All(RuntimePermissionsHandler.IsPermissionGranted))
                {
                    beforeAdShownCallback.SafeInvoke(true);
                    _adTag = adTag;
                    _previousVolume = AudioListener.volume;
                    AudioListener.pause = true;
                    HZIncentivizedAd.Show();
                }
                else
                {
                    GameController.Instance.UIController.PermissionsExplanationWindow.Display(flag =>
                    {
                        if (flag)
                        {
                            // A permission that was requested before, is still denied and gets no
                            // rationale prompt cannot be asked for again in-app, so the user is
                            // sent to app settings and the ad is not shown.
                            if (requiredPermissions.Any(p =>
                                GameData.Permissions.WasPermissionRequested(p) &&
                                !RuntimePermissionsHandler.IsPermissionGranted(p) &&
                                !RuntimePermissionsHandler.ShowPermissionsExplanation(p)))
                            {
                                RuntimePermissionsHandler.ShowAppSettings();
                                beforeAdShownCallback.SafeInvoke(false);
                            }
                            else
                            {
                                // The ad is shown only if the grant succeeds, using the same steps
                                // as the already-granted branch.
                                RuntimePermissionsHandler.GrantPermissions(requiredPermissions, result =>
                                {
                                    if (result)
                                    {
                                        beforeAdShownCallback.SafeInvoke(true);
                                        _adTag = adTag;
                                        _previousVolume = AudioListener.volume;
                                        AudioListener.pause = true;
                                        HZIncentivizedAd.Show();
                                    }
                                    else beforeAdShownCallback.SafeInvoke(false);
                                });
                            }
                        }
                        else beforeAdShownCallback.SafeInvoke(false);
                    });
                }
            }
            else
            {
                Debug.LogError("Ad is unavailable when trying to ShowRewardedAd");
                beforeAdShownCallback.SafeInvoke(false);
            }
        }

        /// <summary>
        /// Readiness is not checked here. Both the round and time gates are moved forward before
        /// showing, so for example 12 sessions with an interval of 3 block interstitials until
        /// session 16.
        /// </summary>
        public void ShowInterstitialAd()
        {
            GameData.NextInterstitialAdRound = GameSettings.GameSessionsAmount + GameSettings.InterstitialsRoundsInterval;
            GameData.NextInterstitialAdTime =
                UnbiasedTime.Instance.Now().AddSeconds(GameSettings.InterstitialsTimeInterval);
            HZInterstitialAd.Show();
            InterstitialShown.SafeInvoke();
        }
    }
}
