/*
 * Checks the saved-progress layer: values written through GameData survive dropping and reloading
 * PlayerPrefs, and stored strings that were copied between keys or altered read back as defaults.
 * Progress also has to survive a round trip through GameProgress's byte array. World highscores
 * are checked for Volcano's sharing with Summerland and for the update event they raise.
 * ReloadPlayerPrefs stands between the writes and the reads in the first test; after tampering,
 * only ForgetCachedSaveData is called, so GameData rereads the changed strings.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Game;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using Assets.Scripts.Services.ProgressSavingSystem;
using Xunit;

namespace Tests
{
	/// <summary>Job 21 (local save and cloud-save blob) and the GameData rules other jobs rest on.</summary>
	public class CoreTests : GameTest
	{
		/// <summary>Drops the engine's in-memory PlayerPrefs, so that the next read loads the saved file, as a new start does.</summary>
		static void ReloadPlayerPrefs()
		{
			// Save comes first: the values just set must be written out before the in-memory store
			// is dropped, or the reload would lose them.
			UnityEngine.PlayerPrefs.Save();
			// Setting the engine's private static _store to null through reflection makes the next
			// PlayerPrefs read load the saved file again.
			typeof(UnityEngine.PlayerPrefs).GetField("_store", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			ForgetCachedSaveData();
		}

		[Fact]
		public void SavedValuesSurviveARestartAndTamperedOnesReadAsDefault()
		{
			// Sets one value of each kind the save holds: a world highscore, a secure counter, an
			// enum, the selected character, a spell list and an observable spell choice.
			GameData.SetWorldHighscore(WorldName.Tropics, 345);
			GameData.Resources.Stars.Value = 12;
			GameData.TutorialStage = Assets.Scripts.Tutorial.TutorialStage.Quests;
			// Before any change the selection is the first entry of CharactersList, so reading
			// viking_armor later shows the new value was saved, not a default.
			Assert.Equal(GameSettings.CharactersList[0].Id, GameData.Characters.SelectedCharacterId); // the starting helmet
			GameData.Characters.Unlock("viking_armor");
			GameData.Characters.SelectedCharacterId = "viking_armor";
			GameData.Tower.AvailableSpellTypes = new System.Collections.Generic.List<SpellType> { SpellType.Dive, SpellType.SoulEater };
			GameData.Tower.SelectedSpellType.Value = SpellType.SoulEater;

			// Every read below now has to come from the saved file.
			ReloadPlayerPrefs();

			Assert.Equal(345, GameData.GetWorldHighscore(WorldName.Tropics));
			Assert.Equal(12, (int)GameData.Resources.Stars);
			Assert.Equal(Assets.Scripts.Tutorial.TutorialStage.Quests, GameData.TutorialStage);
			Assert.Equal("viking_armor", GameData.Characters.SelectedCharacterId);
			// The list comes back in the order it was set.
			Assert.Equal(new[] { SpellType.Dive, SpellType.SoulEater }, GameData.Tower.AvailableSpellTypes);
			Assert.Equal(SpellType.SoulEater, GameData.Tower.SelectedSpellType.Value);

			// a value copied from another key, and one with a changed byte, fail the check
			UnityEngine.PlayerPrefs.SetString("BestScore_Tropics", UnityEngine.PlayerPrefs.GetString("Stars"));
			// Index 4 is swapped between 'A' and 'B': an 'A' becomes 'B' and anything else becomes
			// 'A', so the stored string always differs in exactly one character.
			var chars = UnityEngine.PlayerPrefs.GetString("TutorialStage").ToCharArray();
			chars[4] = chars[4] == 'A' ? 'B' : 'A';
			UnityEngine.PlayerPrefs.SetString("TutorialStage", new string(chars));
			// Only the cached save data is dropped, so GameData rereads the altered strings
			// without a full PlayerPrefs reload.
			ForgetCachedSaveData();

			// The highscore key now holds a string saved under Stars, and the tutorial stage has
			// one altered character; both must read as their defaults, 0 and None.
			Assert.Equal(0, GameData.GetWorldHighscore(WorldName.Tropics));
			Assert.Equal(Assets.Scripts.Tutorial.TutorialStage.None, GameData.TutorialStage);
			// Stars, the key that was copied from, is untouched and still reads 12.
			Assert.Equal(12, (int)GameData.Resources.Stars);
		}

		[Fact]
		public void LocalProgressRoundTripsThroughTheCloudBlob()
		{
			GameData.Characters.Unlock(GameSettings.CharactersList[0].Id);
			GameData.Characters.Unlock("red_dragon_armor");
			GameData.Resources.Stars.Value = 7;
			GameData.Resources.Crowns.Value = 9;
			GameData.SetWorldHighscore(WorldName.Summerland, 500);
			GameData.SetWorldHighscore(WorldName.Tropics, 300);
			GameData.SetWorldHighscore(WorldName.Ghostland, 200);
			GameData.Tower.SetSpellAcquisitionState(SpellType.Mjolnir, true);
			GameData.Followers.SetWasFollowerSaved(FollowerType.Fay, true);
			GameSettings.KingChestsAmount.Value = 2;
			GameData.IsFollowersTutorialComplete = true; // and the chests tutorial not

			// The local progress is written to a byte array and read back as a new object, so
			// every field checked below must have survived that trip.
			var local = GameProgress.Local;
			var restored = GameProgress.FromByteArray(local.ToByteArray());

			// OrderBy on id != base id puts the base helmet (false) ahead of the other one (true),
			// so the check does not depend on the stored order.
			Assert.Equal(new[] { GameSettings.CharactersList[0].Id, "red_dragon_armor" }, restored.AvailableHelmetsIds.OrderBy(id => id != GameSettings.CharactersList[0].Id));
			Assert.Equal(7, restored.StarsCount);
			Assert.Equal(9, restored.CrownsCount);
			Assert.Equal(500, restored.SummerlandVolcanoHighscore);
			Assert.Equal(300, restored.TropicsHighscore);
			Assert.Equal(200, restored.GhostvilleHighscore);
			Assert.Equal(new[] { SpellType.Mjolnir }, restored.AvailableSpells);
			Assert.Equal(new[] { FollowerType.Fay }, restored.SavedFollowers);
			// KingChestsAmount is set through GameSettings, not GameData, and is carried in the
			// blob as well.
			Assert.Equal(2, restored.KingChestsAmount);
			Assert.True(restored.IsFollowersTutorialComplete);
			// The chests tutorial was never set, so false here shows the two tutorial flags are
			// carried separately.
			Assert.False(restored.IsChestsTutorialComplete);
		}

		[Fact]
		public void VolcanoSharesSummerlandsHighscoreAndOtherWorldsKeepTheirOwn()
		{
			var updates = new System.Collections.Generic.List<(WorldName, int, int)>();
			// Each raised event is recorded as (world, old value, new value).
			Action<WorldName, int, int> onUpdated = (w, old, value) => updates.Add((w, old, value));
			GameData.WorldHighscoreUpdated += onUpdated;
			// The event is static, so the handler is removed in finally: a failing call would
			// otherwise leave it attached for later tests.
			try
			{
				GameData.SetWorldHighscore(WorldName.Volcano, 120);
				GameData.SetWorldHighscore(WorldName.Ghostland, 40);
			}
			finally
			{
				GameData.WorldHighscoreUpdated -= onUpdated;
			}

			// The Volcano score of 120 is stored as Summerland's; Tropics, never set, stays 0.
			Assert.Equal(120, GameData.GetWorldHighscore(WorldName.Summerland));
			Assert.Equal(0, GameData.GetWorldHighscore(WorldName.Tropics));
			Assert.Equal(40, GameData.GetWorldHighscore(WorldName.Ghostland));
			// The event names the world the caller passed, Volcano rather than Summerland, and
			// both old values are 0 because neither score was set before.
			Assert.Equal(new[] { (WorldName.Volcano, 0, 120), (WorldName.Ghostland, 0, 40) }, updates);
		}

		[Fact]
		public void SuspiciousHighscoresAreFlagged()
		{
			// The two adjacent values pin the threshold from both sides.
			Assert.True(GameData.IsSuspiciousHighscore(7500));
			Assert.False(GameData.IsSuspiciousHighscore(7501));
		}
	}
}
