/*
 * Forwards gameplay, ad, reward, purchase and highscore events to the analytics, attribution and
 * Facebook SDKs. Initialize subscribes one static handler to each of eight static events, and from
 * then on each handler turns its event's data into named events for GameAnalytics, Flurry,
 * AppsFlyer and FacebookManager. The handlers share only a read-only empty dictionary for
 * AppsFlyer events that carry no values. Because the static constructor calls Initialize, touching
 * the class at all is enough to wire the subscriptions.
 */
using System;
using System.Collections.Generic;
using Analytics;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.Services.Facebook;
using Assets.Scripts.UI.Windows.RewardWindows;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts
{
    public static class StatisticsTracker
    {
        /// <summary>
        /// Set on the first call to Initialize so that later calls return early and no handler is
        /// subscribed twice.
        /// </summary>
        private static bool _isInitialized;

        /// <summary>
        /// Runs before the first use of any member, so an explicit call to Initialize reaches the
        /// early return after this run has subscribed everything.
        /// </summary>
        static StatisticsTracker()
        {
            // Created before Initialize because the handlers pass it to AppsFlyer; capacity zero
            // since nothing is ever added.
            _emptyDictionary = new Dictionary<string, string>(0);
            Initialize();
        }

        public static void Initialize()
        {
            if (_isInitialized)
                return;
            _isInitialized = true;

            GameSettings.AdsCompleted.Changed += AdsCompletedOnChanged;
            RewardWindow.RewardReceived += RewardWindowOnRewardReceived;
            Purchaser.PurchaseSucceeded += PurchaserOnPurchaseSucceeded;
            GameController.RoundFinished += GameControllerOnRoundFinished;
            GameController.TutorialFinished += GameControllerOnTutorialFinished;
            AdManager.AdFinished += AdManagerOnAdFinished;
            AdManager.InterstitialShown += AdManagerOnInterstitialShown;
            GameData.WorldHighscoreUpdated += GameDataOnWorldHighscoreUpdated;
        }

        /// <summary>
        /// Logs one Facebook event per hundred-point boundary crossed, using integer division, so
        /// old 250 and new 430 give buckets 2 and 4 and log levels 300 and 400.
        /// </summary>
        static void GameDataOnWorldHighscoreUpdated(WorldName worldName, int oldHighscore, int newHighscore)
        {
            // A gain inside the same hundred, such as 210 to 290, logs nothing.
            if (newHighscore/100 > oldHighscore/100)
            {
                for (int i = oldHighscore/100 + 1; i <= newHighscore/100; i++)
                {
                    Singleton<FacebookManager>.Instance.LogAppEvent(string.Format("Achieved level {0}", 100*i));
                }
            }
        }

        static void AdManagerOnInterstitialShown()
        {
            AppsFlyer.trackRichEvent("Interstitial_show", _emptyDictionary);
        }

        /// <summary>
        /// The ad tag is not used, so every finished ad is reported the same way.
        /// </summary>
        static void AdManagerOnAdFinished(string adTag)
        {
            AppsFlyer.trackRichEvent("Video_completed", _emptyDictionary);
            Singleton<FacebookManager>.Instance.LogAppEvent("Video_completed");
        }

        static void GameControllerOnTutorialFinished()
        {
            GameAnalytics.NewDesignEvent("Finish_Tutorial");
            Flurry.Instance.LogEvent("Finish_Tutorial");
            AppsFlyer.trackRichEvent("Finish_Tutorial", _emptyDictionary);
            Singleton<FacebookManager>.Instance.LogAppEvent("Finish_Tutorial");
        }

        /// <summary>
        /// Tutorial rounds log only a restart event and skip all round statistics below.
        /// </summary>
        static void GameControllerOnRoundFinished()
        {
            if (GameController.Instance.IsTutorial)
            {
                GameAnalytics.NewDesignEvent("Tutorial_restart");
                Flurry.Instance.LogEvent("Tutorial_restart");
                return;
            }

            // The coins in the round controller are compared with the stored total, and only a
            // positive gap is reported as earned, so 120 against 100 logs 20.
            if (GameController.Coins > GameData.Resources.Coins)
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Coins",
                    GameController.Coins - GameData.Resources.Coins, "Gameplay", "Coins");
            // The round's points are truncated to an int and sent as the progression score.
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Level", (int)GameController.Points);
            // Every session count up to 20 is reported, plus the milestones 50, 100, 500 and 1000.
            if (GameSettings.GameSessionsAmount <= 20 || GameSettings.GameSessionsAmount == 50 || GameSettings.GameSessionsAmount == 100 || GameSettings.GameSessionsAmount == 500 || GameSettings.GameSessionsAmount == 1000)
            {
                GameAnalytics.NewDesignEvent("GameNum_" + GameSettings.GameSessionsAmount);
                Flurry.Instance.LogEvent("GameNum_" + GameSettings.GameSessionsAmount);
            }

            // AppsFlyer receives a smaller set of counts: 1, 6 and 20.
            if (GameSettings.GameSessionsAmount == 1 || GameSettings.GameSessionsAmount == 6 || GameSettings.GameSessionsAmount == 20)
                AppsFlyer.trackRichEvent("GameNum_" + GameSettings.GameSessionsAmount, _emptyDictionary);

            switch (GameSettings.GameSessionsAmount)
            {
               
                case 15:
                case 50:
                case 100:
                    Singleton<FacebookManager>.Instance.LogAppEvent(String.Format("Finished {0} rounds", GameSettings.GameSessionsAmount));
                    break;
            }

            // Portrait is checked first, and if neither flag is set no orientation event is
            // logged.
            if (GameController.Instance.CameraScript.IsPortrait)
            {
                GameAnalytics.NewDesignEvent("Camera_portrait");
                Flurry.Instance.LogEvent("Camera_portrait");
            }
            else if (GameController.Instance.CameraScript.IsLandscape)
            {
                GameAnalytics.NewDesignEvent("Camera_landscape");
                Flurry.Instance.LogEvent("Camera_landscape");
            }
        }

        static void PurchaserOnPurchaseSucceeded(Product product)
        {
            // A null product is ignored, since every report below reads its metadata.
            if (product == null)
                return;
            // GameAnalytics takes the amount in hundredths, so a localized price of 0.99 is sent
            // as 99.
            GameAnalytics.NewBusinessEvent(product.metadata.isoCurrencyCode, (int)(product.metadata.localizedPrice * 100), "Armor", product.definition.id, "cart");
            Flurry.Instance.LogEvent(String.Format("Purchased: {0} for {1} ({2})", product.definition.id,
                                               product.metadata.localizedPrice, product.metadata.isoCurrencyCode));
            AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, new Dictionary<string, string>
                                                                 {
                                                                     {AFInAppEvents.CONTENT_ID, product.definition.id},
                                                                     {AFInAppEvents.REVENUE, product.metadata.localizedPriceString},
                                                                     {AFInAppEvents.CURRENCY, product.metadata.isoCurrencyCode},
                                                                 });
            // The conversion event depends on the state of GameData.HasSomethingPurchased at the
            // moment this handler runs.
            if (!GameData.HasSomethingPurchased)
            {
                Singleton<FacebookManager>.Instance.LogAppEvent("Converted into paying user");
            }
        }

        /// <summary>
        /// Shared by every AppsFlyer call that has no extra values, instead of allocating a new
        /// dictionary per event.
        /// </summary>
        private static readonly Dictionary<string, string> _emptyDictionary;

        static void RewardWindowOnRewardReceived(Type type, List<RewardInformation> rewards)
        {
            string location = string.Empty;
            // Only these three window types map to a location, and any other window leaves the
            // string empty.
            if (type == typeof(AdRewardWindow))
                location = "ADS_Reward";
            else if (type == typeof(KingsChestWindow))
                location = "Gift";
            else if (type == typeof(DailyQuestRewardWindow))
                location = "Quest";
            // Rewards from unmapped windows are not reported at all.
            if (string.IsNullOrEmpty(location))
                return;
            foreach (var reward in rewards)
            {
                // The resource type name is used both as the currency and as the item identifier.
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, reward.ResourceType.ToString(), reward.ResourceAmount, location, reward.ResourceType.ToString());
                Flurry.Instance.LogEvent(String.Format("Received {0} of {1}", reward.ResourceAmount, reward.ResourceType));
            }
        }

        static void AdsCompletedOnChanged(int count)
        {
            // Only the milestone counts 1, 5, 10, 20, 50 and 100 produce events.
            if (count == 1 || count == 5 || count == 10 || count == 20 || count == 50 || count == 100)
            {
                GameAnalytics.NewDesignEvent("AdsCompleted_" + count);
                Flurry.Instance.LogEvent("AdsCompleted_" + count);
            }
        }
    }
}
