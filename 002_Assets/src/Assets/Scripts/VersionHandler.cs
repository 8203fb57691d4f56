/*
 * Moves old saved data forward on Awake. Each block runs when IsOlder reports the stored
 * GameData.GameVersion as older than that block's threshold, and the blocks run in ascending
 * version order. The stored version is then set to Application.version, so later launches skip the
 * blocks already applied.
 */
using Assets.Scripts.Extentions.SecureTypes;
using Assets.Scripts.Services;
using UnityEngine;
using PlayerPrefs = Assets.Scripts.Services.PlayerPrefs;

namespace Assets.Scripts
{
    /// <summary>
    /// Класс обработки выхода обновлений.
    /// </summary>
    public class VersionHandler : MonoBehaviour
    {
        private void Awake()
        {
            if (WillHero.VersionHandler.IsOlder(GameData.GameVersion, "1.0.0"))
            {
                GameData.Resources.Crowns.Value += (SecureInt32)5;
            }
            if (WillHero.VersionHandler.IsOlder(GameData.GameVersion, "1.0.5"))
            {
                if (PlayerPrefs.HasKey("CurCharIndex"))
                {
                    // The old saved character index is mapped through CharactersList to an Id, and
                    // the legacy key is then removed.
                    GameData.Characters.SelectedCharacterId = GameSettings.CharactersList[PlayerPrefs.GetInt("CurCharIndex", 0)].Id;
                    PlayerPrefs.DeleteKey("CurCharIndex");
                }
            }
            if (WillHero.VersionHandler.IsOlder(GameData.GameVersion, "1.1.0"))
            {
                if (PlayerPrefs.HasKey("CurrentPackId"))
                {
                    var packId = PlayerPrefs.GetString("CurrentPackId");
                    // An empty pack id leaves the legacy key in place.
                    if (!string.IsNullOrEmpty(packId))
                    {
                        GameData.PremiumPacks.AvailablePackIds = new string[] { packId };
                        PlayerPrefs.DeleteKey("CurrentPackId");
                    }
                }
            }
            if (WillHero.VersionHandler.IsOlder(GameData.GameVersion, "1.2.0"))
            {
                GameData.Resources.Energy.Value = (SecureInt32)GameSettings.MaxEnergyCount;
            }

            GameData.GameVersion = Application.version;
        }
    }
}
