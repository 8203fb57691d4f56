/*
 * Migrates saved data at start-up. Awake runs, in ascending order, every step whose threshold is
 * newer than the stored version. It then records the running version and asks the server whether a
 * newer build exists.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Extentions.SecureTypes;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using Assets.Scripts.Services.ServerAPI;
using Assets.Scripts.Services.SocialNetworking;
using ServerSharedCode.Tracking;
using UnityEngine;
using PlayerPrefs = Assets.Scripts.Services.PlayerPrefs;

namespace WillHero
{
    public class VersionHandler : MonoBehaviour
    {
        [SerializeField]
        private NativeLeaderboards _nativeLeaderboards;

        public static bool IsNewVersionAvailable
        {
            get;
            private set;
        }

        private void Awake()
        {
            // Steps are cumulative. A save from 1.0.5 skips the first two checks and runs the
            // 1.1.0, 1.2.0 and 1.3.1 steps.
            if (IsOlder(GameData.GameVersion, "1.0.0"))
            {
                GameData.Resources.Crowns.Value += 5;
            }
            if (IsOlder(GameData.GameVersion, "1.0.5"))
            {
                if (PlayerPrefs.HasKey("CurCharIndex"))
                {
                    GameData.Characters.SelectedCharacterId = GameSettings.CharactersList[PlayerPrefs.GetInt("CurCharIndex")].Id;
                    PlayerPrefs.DeleteKey("CurCharIndex");
                }
            }
            if (IsOlder(GameData.GameVersion, "1.1.0"))
            {
                const string currentPackIdPrefKey = "CurrentPackId";
                if (PlayerPrefs.HasKey(currentPackIdPrefKey))
                {
                    var value = PlayerPrefs.GetString(currentPackIdPrefKey);
                    if (!string.IsNullOrEmpty(value))
                    {
                        GameData.PremiumPacks.AvailablePackIds = new string[] { value };
                        PlayerPrefs.DeleteKey(currentPackIdPrefKey);
                    }
                }
            }

			if (IsOlder(GameData.GameVersion, "1.2.0"))
			{
				GameData.Resources.Energy.Value = GameSettings.MaxEnergyCount;
			}

            if (IsOlder(GameData.GameVersion, "1.3.1"))
            {
                var currentHighscore = GameData.GetWorldHighscore(WorldName.Summerland);
                // A suspicious score is zeroed first, so only a score that passes the check and is
                // positive is reported.
                if (GameData.IsSuspiciousHighscore(currentHighscore))
                {
                    GameData.SetWorldHighscore(WorldName.Summerland, 0);
                    currentHighscore = 0;
                }
                if (GameSettings.IsLocalSocialAutoAuthenticationRequired)
                { 
                    if (currentHighscore > 0)
                    {
                        _nativeLeaderboards.ReportScore(currentHighscore, WorldName.Summerland);
                    }
                }
            }

            // The version is stored before the server call, so these steps are skipped on later
            // launches whatever the server answers.
            GameData.GameVersion = Application.version;
            SingletonResourcesAsset<Client>.Instance.CheckVersion(GameData.GameVersion, response =>
            {
                // A non-null response counts as a newer version being available. Its optional
                // image is downloaded into the update window's preview.
                if (response != null)
                {
                    IsNewVersionAvailable = true;

                    if (!string.IsNullOrEmpty(response.ImageURL))
                    {
                        MonoSingleton<CoroutinesHolder>.Instance.StartCoroutine(
                            CoroutinesHolder.DownloadImageCoroutine(response.ImageURL, MonoSingleton<GameController>.Instance.UIController.UpdateAvailabilityWindow.SetPreviewImage)
                        );
                    }
                }
            });
        }

        internal static bool IsOlder(string version, string than)
        {
            System.Version parsed;
            // "1.2" against "1.10" parses as 1.2 < 1.10, true, while ordinal order would say
            // false. An unparsable version falls back to CompareOrdinal, where null sorts first.
            if (System.Version.TryParse(version, out parsed))
            {
                return parsed < new System.Version(than);
            }
            return string.CompareOrdinal(version, than) < 0;
        }
    }
}
