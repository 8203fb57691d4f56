/*
 * Drives game components inside a test Scene and checks five behaviours: switching the text
 * language, scheduling and cancelling local notifications, sending analytics events when a round
 * ends, applying the settings toggles, and showing and sharing the frames recorded during a run.
 * Language, scheduled notifications, event lists, shared images and game flags are all static, so
 * ResetState runs when each test starts and again when it ends. xUnit builds a new instance for
 * every test, so every test also gets its own scene. Tests act through Click, Tap or direct calls.
 * They reach private fields with SetField and Field, and they advance updates with Frames.
 */
using System;
using System.Linq;
using Analytics;
using AndroidDevice;
using Assets.Scripts.Extentions;
using Assets.Scripts.Localization;
using Assets.Scripts.Services;
using Assets.Scripts.Services.ContentSharing;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Effects;
using Assets.Scripts.UI.LockedChests;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.RewardWindows;
using GameAnalyticsSDK;
using PartaGames.Android;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using WillHero.PushNotificationsSystem;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 24 to 27 and 29: settings, texts in the chosen language, local notifications, analytics, last moments.</summary>
	public class NotificationsLocalizationTests : GameTest
	{
		readonly Scene _scene;

		public NotificationsLocalizationTests()
		{
			// Clearing static state first means a test never starts with notifications, events or
			// flags left over from an earlier one.
			ResetState();
			_scene = new Scene(); // after the engine's reset
			_scene.Root.SetActive(true); // what a test adds wakes at once
		}

		public override void Dispose()
		{
			// The statics are cleared again on the way out, so this test's language choice and
			// sent events do not reach whatever runs next.
			ResetState();
			base.Dispose();
		}

		/// <summary>The chosen language, the game's flags and what the stand-ins were sent.</summary>
		static void ResetState()
		{
			LocalizationText.Language.Value = SystemLanguage.English;
			LocalNotificationUnity.Reset();
			GameAnalytics.Events.Clear();
			Flurry.Events.Clear();
			AppsFlyer.Events.Clear();
			ShareSheet.SharedImages.Clear();
			GameController.isGameStarted = false;
			GameController.IsNoBlood = false;
		}

		[Fact]
		public void ChoosingRussianReRendersTextsAndAnUnknownKeyShowsItself()
		{
			// No localization key is set on this label, so the translated text expected below
			// comes from the label's existing text. The other label is given an explicit key
			// instead.
			var label = new GameObject("label").AddComponent<TextMeshProUGUI>();
			label.text = "Save Princess";
			label.gameObject.AddComponent<TextLocalizator>();
			var unknown = new GameObject("unknown").AddComponent<TextMeshProUGUI>();
			// This key has no translation, and the assertion expects the label to show the key
			// itself.
			unknown.gameObject.AddComponent<TextLocalizator>().SetLocalizationKey("Nobody wrote this");
			var russian = _scene.Add<ButtonComponent>();
			// The GameObject's name is the only thing that marks this button as the Russian one.
			russian.gameObject.name = "Russian";
			var window = _scene.Add<LanguageWindow>();
			// The window's private button array is replaced, so this is the only button it knows.
			// The window is activated only after this.
			SetField(window, "_buttonComponents", new[] { russian });
			window.gameObject.SetActive(true);

			Click(russian);

			Assert.Equal("Спаси принцессу", label.text);
			Assert.Equal("Nobody wrote this", unknown.text);
		}

		[Fact]
		public void AChestPutToUnlockSchedulesItsSlotNotificationAndFinishingItNowCancelsIt()
		{
			var description = SingletonResourcesAsset<LockedChestsDescriptions>.Instance[LockedChestRarity.Rare];
			// The slot's rarity is stored first because the notification text checked below names
			// the rarity.
			GameData.LockedChests.SetLockedChestRarityBySlotIndex(2, LockedChestRarity.Rare);

			ChestSlot.StartUnlocking(2, description);

			// Scheduled is keyed by the notification id as an int. Each slot has its own id, so
			// slot 2 maps to LockedChest2Unlocked.
			var notification = LocalNotificationUnity.Scheduled[(int)PushNotificationId.LockedChest2Unlocked];
			Assert.Equal(GameData.LockedChests.GetUnlockDateTime(2), notification.FireDate);
			Assert.Equal("Rare chest has been unlocked!", notification.Text);

			// Get returns the scene's one shared instance of each type, and Add makes a new one.
			// These shared components are registered before the window's finish-now flow runs.
			_scene.Get<UiAudioManager>();
			_scene.Get<ResourcesSpawner>();
			_scene.Get<GameController>();
			var window = _scene.Add<ChestWindow>();
			SetField(window, "_starsRewardLabel", _scene.Add<TextResourceLabel>());
			window.gameObject.SetActive(true);
			window.DisplayUnlockInProgressState(description, 2);
			// 1000 crowns is enough to pay for finishing the chest now, so the click goes through
			// and the notification is removed.
			GameData.Resources.Crowns.Value = 1000;
			Click(Field<ButtonComponent>(window, "_finishNowButton"));

			Assert.False(LocalNotificationUnity.Scheduled.ContainsKey((int)PushNotificationId.LockedChest2Unlocked));
		}

		[Fact]
		public void KingsRewardNotificationsFollowTheSpawnInterval()
		{
			var notifications = _scene.Get<PushNotifications>();
			// Intervals in seconds. With one chest already taken, the first notification lands 300
			// s ahead, which is the array's second entry. The second notification lands 3600 s
			// after the first.
			SetField(notifications, "_kingsChestSpawnIntervals", new[] { 60, 300, 900, 1800, 3600, 7200 });
			notifications.gameObject.SetActive(true);
			var controller = _scene.Get<GameController>();

			GameSettings.KingChestsAmount.Value = 1;
			controller.ScheduleGift();
			var first = LocalNotificationUnity.Scheduled[(int)PushNotificationId.FirstKingsRewardNotification].FireDate;
			// The lower bound of 290 allows for the time spent between scheduling and reading
			// DateTime.Now.
			Assert.InRange((first - DateTime.Now).TotalSeconds, 290, 300);
			var second = LocalNotificationUnity.Scheduled[(int)PushNotificationId.SecondKingsRewardNotification].FireDate;
			Assert.InRange((second - first).TotalSeconds, 3599, 3601);
			Assert.True(LocalNotificationUnity.Scheduled.ContainsKey((int)PushNotificationId.ThirdKingsRewardNotification));

			// Nine is past the end of this six-entry array, and the expected gap is 7200, the
			// array's last entry.
			GameSettings.KingChestsAmount.Value = 9;
			controller.ScheduleGift();
			first = LocalNotificationUnity.Scheduled[(int)PushNotificationId.FirstKingsRewardNotification].FireDate;
			Assert.InRange((first - DateTime.Now).TotalSeconds, 7190, 7200);
		}

		[Fact]
		public void AFinishedRoundSendsTheRoundEventsToAnalytics()
		{
			// The session count of 1 is what appears in the expected GameNum_1 events. Likewise,
			// the 42 points appear in the progression string.
			GameSettings.GameSessionsAmount = 1;
			var controller = _scene.Get<GameController>();
			controller.PhaseBorders = new[] { 100, 200, 400 };
			_scene.Get<LevelController>();
			_scene.Load();
			Frames(2); // the scene starts: its hero is set and starts
			GameController.Points = 42;
			GameController.Coins = GameData.Resources.Coins;

			controller.OnGameOver(false);

			// Each analytics sink is checked separately. GameAnalytics gets prefixed progression
			// and design strings, Flurry gets the bare name, and AppsFlyer gets an event with that
			// key.
			Assert.Contains("progression:Complete:Level:42", GameAnalytics.Events);
			Assert.Contains("design:GameNum_1", GameAnalytics.Events);
			Assert.Contains("GameNum_1", Flurry.Events);
			Assert.Contains(AppsFlyer.Events, e => e.Key == "GameNum_1");
		}

		[Fact]
		public void SettingsTogglesChangeTheGameSettings()
		{
			var audio = _scene.Get<UiAudioManager>();
			// The volume starts at 1 so that muting shows up as a drop to 0.
			audio.GetComponent<AudioSource>().volume = 1;
			var music = _scene.Get<MusicScript>();
			Frames(1);
			// A track is already playing when music is turned off, and the assertion below expects
			// both tracks to be at volume 0.
			music.TropicsStart(); // an adventure world's track plays
			var sounds = _scene.Add<Assets.Scripts.Game.SoundSilentModeHelper>("Sounds", typeof(AudioSource));
			var settings = _scene.Get<SettingsWindow>();
			settings.gameObject.SetActive(true);

			// One tap turns each setting off, because all three start on after ResetState and a
			// fresh scene.
			Tap(Field<ToggleComponent>(settings, "_soundToggle"));
			Tap(Field<ToggleComponent>(settings, "_musicToggle"));
			Tap(Field<ToggleComponent>(settings, "_bloodToggle"));

			Assert.True(GameData.Settings.IsSoundsTurnedOff);
			Assert.Equal(0, audio.GetComponent<AudioSource>().volume);
			Assert.True(GameData.Settings.IsMusicTurnedOff);
			Assert.False(music.enabled);
			Assert.All(new[] { "_tropicsTrack", "_ghostvilleTrack" }, track => Assert.Equal(0, Field<AudioSource>(music, track).volume));
			Assert.True(GameData.Settings.IsBloodTurnedOff);
			Assert.True(GameController.IsNoBlood);

			// Both components are refreshed while muted. The later assertions expect volume 1
			// after unmuting, not the 0 they held during the refresh.
			audio.UpdateState(); // refreshed again while sounds stay off
			sounds.UpdateState();
			Tap(Field<ToggleComponent>(settings, "_soundToggle"));
			Assert.False(GameData.Settings.IsSoundsTurnedOff);
			Assert.Equal(1, audio.GetComponent<AudioSource>().volume);
			Assert.Equal(1, sounds.GetComponent<AudioSource>().volume);
		}

		[Fact]
		public void FramesRecordedInARunComeBackAtGameOverAndAreShared()
		{
			var camera = Make<Camera>("Main Camera");
			camera.gameObject.tag = "MainCamera";
			// The recorder needs a camera tagged MainCamera to exist before it is made.
			var recorder = Make<FramesRecorder>();
			GameController.isGameStarted = true;
			// The recorder runs 100 frames with the game started and 10 more with it stopped, each
			// frame stepped by the recorder's own FrameTime.
			Frames(100, recorder.FrameTime);
			GameController.isGameStarted = false;
			Frames(10, recorder.FrameTime);

			_scene.Get<GameController>();
			var window = _scene.Add<ShareLastMomentsWindow>();
			window.Show();

			var shown = Field<System.Collections.Generic.List<RenderTexture>>(Field<LastMoments>(window, "_lastMoments"), "_frames");
			// The window shows 30 frames, and the newest of them is the recorder's LastFrame.
			Assert.Equal(30, shown.Count);
			Assert.Same(recorder.LastFrame, shown.Last());
			Click(Field<ButtonComponent>(window, "_shareButton"));
			// Single fails unless exactly one image was shared.
			Assert.Same(recorder.LastFrame, ShareSheet.SharedImages.Single());

			recorder.TakeScreenshot(null, true); // the princess's share screen keeps a screenshot as the last frame
			Frames(1);
			var recorded = recorder.Frames;
			recorded.Add(recorder.LastFrame);
			// RoundStarted is a private static Action. The cast and Invoke below assume it has at
			// least one listener.
			var roundStarted = typeof(GameController).GetField("RoundStarted", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			((Action)roundStarted.GetValue(null)).Invoke(); // the next round starts, as GameController.Go raises it
			// Unity's == makes a destroyed object compare equal to null, which is what this
			// assertion checks.
			Assert.All(recorded, frame => Assert.True(frame == null)); // the last round's frames and its screenshot are released
		}

		/// <summary>
		/// OnPointerClick is called directly with null event data, so the toggle's click handler
		/// must not read that argument.
		/// </summary>
		static void Tap(ToggleComponent toggle) => ((IPointerClickHandler)toggle).OnPointerClick(null);
	}
}
