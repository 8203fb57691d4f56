/*
 * Shows the platform leaderboard UI and reports scores through Unity's Social API, after signing
 * in via SocialProgressSavingSystem.Authenticate. Each action runs only when sign-in succeeds; a
 * failed sign-in drops it silently.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.Services
{
    public class NativeLeaderboards : MonoBehaviour
    {
        [SerializeField]
        private string _summerlandLeaderboardId;
        [SerializeField]
        private string _tropicsLeaderboardId;
        [SerializeField]
        private string _ghostlandLeaderboardId;

        public void Show()
        {
            Authenticate(Social.ShowLeaderboardUI);
        }

        public void ReportScore(int score, WorldName world)
        {
            // A rejected report is only logged, with no retry.
            Authenticate(() => Social.ReportScore(score, GetLeaderboardId(world), result =>
            {
                if (!result)
                {
                    Debug.LogWarning("Score " + score + " is not reported to the " + world + " leaderboard");
                }
            }));
        }

        /// <summary>
        /// The second callback runs only when a sign-in is actually attempted, and it stores the
        /// answer as the auto-authentication flag.
        /// </summary>
        private static void Authenticate(Action onAuthenticated)
        {
            ProgressSavingSystem.SocialProgressSavingSystem.Authenticate(result =>
            {
                if (result)
                {
                    onAuthenticated();
                }
            }, result => GameSettings.IsLocalSocialAutoAuthenticationRequired = result);
        }

        /// <summary>
        /// Any world without its own case, Summerland included, uses the Summerland board.
        /// </summary>
        private string GetLeaderboardId(WorldName world)
        {
            switch (world)
            {
                case WorldName.Tropics:
                    return _tropicsLeaderboardId;
                case WorldName.Ghostland:
                    return _ghostlandLeaderboardId;
                default:
                    return _summerlandLeaderboardId;
            }
        }
    }
}
