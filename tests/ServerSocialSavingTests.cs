using System;
using System.Linq;
using System.Threading;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using Assets.Scripts.Services.ProgressSavingSystem;
using Assets.Scripts.Services.ServerAPI;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Leaderboards;
using Assets.Scripts.UI.ProgressSavingSystem;
using Assets.Scripts.UI.Windows;
using Server;
using ServerSharedCode.Highscores;
using ServerSharedCode.ProgressSaving;
using ServerSharedCode.Tracking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 22, 23 and 28: cloud save, leaderboards and the version check, against the server stand-in.</summary>
	public class ServerSocialSavingTests : GameTest
	{
		const string LocalUserId = "local-player"; // Resources/LocalUserSettings.json
		readonly GameServer _server = new GameServer("2.0.0");
		readonly Scene _scene;

		public ServerSocialSavingTests()
		{
			_scene = new Scene(); // after the engine's reset
			Social.Active = new UnityEngine.SocialPlatforms.Local();
			_server.Start();
			SetField(Client.Instance, "_serverUrl", _server.Url);
		}

		public override void Dispose()
		{
			_server.Stop();
			base.Dispose();
		}

		[Fact]
		public void FriendsLeaderboardListsFriendsInOrderWithThePlayerAndTheServersBest()
		{
			var answers = 0;
			Action<SetHighscoreResponseModel> count = r => answers++;
			Client.Instance.ReceivedSetHighscoreResponse += count;
			Client.Instance.SetHighscore("fb-friend-1", 300, WorldName.Summerland); // Resources/FacebookSettings.json
			Client.Instance.SetHighscore("fb-friend-2", 100, WorldName.Volcano);
			Client.Instance.SetHighscore("fb-player", 250, WorldName.Summerland); // a best from another device
			Until(() => answers == 3);
			Client.Instance.ReceivedSetHighscoreResponse -= count;
			GameData.SetWorldHighscore(WorldName.Volcano, 200);
			GameSettings.Instance.IsConnectedToFacebook = true;

			var leaderboard = _scene.Add<Leaderboard>();
			SetField(leaderboard, "_maxRecordsAmount", 5);
			foreach (var score in new[] { 900, 500, 400 }) // the sample players it shows before sign-in, one slot more than the friends take
			{
				var sample = _scene.Add<LeaderboardRecord>();
				sample.Score = score;
				sample.transform.SetParent(Field<RectTransform>(leaderboard, "_recordsParent"), false);
			}
			leaderboard.Initialize(); // GameOverScreen.Awake
			leaderboard.Show(true); // GameOverScreen.OpenLeaderboardButtonOnClick
			_scene.Root.SetActive(true);

			var parent = Field<RectTransform>(leaderboard, "_recordsParent");
			Until(() => parent.GetComponentsInChildren<LeaderboardRecord>().Length == 3 && GameData.GetWorldHighscore(WorldName.Summerland) == 250);
			var rows = parent.GetComponentsInChildren<LeaderboardRecord>().OrderBy(r => r.Position)
				.Select(r => (r.Position, r.Nickname, r.Score, r.IsUserRecord)).ToArray();
			Assert.Equal(new[] { (1, "Friend 1", 300, false), (2, "Player", 250, true), (3, "Friend 2", 100, false) }, rows);
			Assert.Equal(250, GameData.GetWorldHighscore(WorldName.Summerland));
		}

		[Fact]
		public void SettingsToggleSavesTheDeviceProgressToAnEmptyCloud()
		{
			GameData.Resources.Stars.Value = 7;
			var settings = BuildSettings();

			Field<ToggleComponent>(settings, "_saveProgressToggle").State.Value = true;

			Until(() => GameData.ProgressSynchronization.GameProgressIsSyncActivated);
			Assert.Equal(LocalUserId, GameData.ProgressSynchronization.GameProgressSyncAccountId);
			var cloud = Call<GetGameProgressResponseModel>(cb => Client.Instance.LoadGameProgress(LocalUserId, cb));
			Assert.Equal(7, GameProgress.FromByteArray(cloud.GameProgress).StarsCount);
		}

		[Fact]
		public void ChoosingTheCloudCopyInAConflictGivesGameDataTheCloudsStarsAndHelmets()
		{
			var helmet = GameSettings.CharactersList[1].Id;
			GameData.Resources.Stars.Value = 40;
			GameData.Characters.Unlock(helmet);
			Assert.True(Call<SetGameProgressResponseModel>(cb => Client.Instance.SaveGameProgress(LocalUserId, GameProgress.Local, cb)).IsSucceeded);
			UnityEngine.PlayerPrefs.DeleteAll();
			ForgetCachedSaveData();
			GameData.Resources.Stars.Value = 3;
			var settings = BuildSettings();
			var conflict = Field<DifferenceDialog>(ProgressSavingSystemController.Instance, "_differenceDialog");

			Field<ToggleComponent>(settings, "_saveProgressToggle").State.Value = true;
			Until(() => conflict.gameObject.activeSelf);
			Field<Button>(conflict, "_useCloudDataButton").onClick.Invoke();
			Field<Button>(Field<ConfirmationDialog>(conflict, "_cloudConfirmationDialog"), "_yesButton").onClick.Invoke();

			Assert.Equal(40, (int)GameData.Resources.Stars);
			Assert.True(GameData.Characters.IsUnlocked(helmet));
			Assert.True(GameData.ProgressSynchronization.GameProgressIsSyncActivated);
			Assert.True(Field<ToggleComponent>(settings, "_saveProgressToggle").State.Value);
		}

		[Fact]
		public void AnOlderVersionGetsTheUpdateAnswerAndTheCurrentOneNone()
		{
			try
			{
				GameData.GameVersion = "1.10.0"; // saved by a version newer than every migration
				GameData.Resources.Energy.Value = 1;
				Make<WillHero.VersionHandler>(); // Application.version is older than the server's 2.0.0
				Until(() => WillHero.VersionHandler.IsNewVersionAvailable);
				Assert.Equal(1, (int)GameData.Resources.Energy); // no migration ran: the energy is not refilled

				var answered = false;
				CheckVersionResponseModel answer = new CheckVersionResponseModel();
				Client.Instance.CheckVersion("2.0.0", r => { answer = r; answered = true; });
				Until(() => answered);
				Assert.Null(answer);
			}
			finally
			{
				typeof(WillHero.VersionHandler).GetProperty("IsNewVersionAvailable").SetValue(null, false);
			}
		}

		[Fact]
		public void AServerThatIsDownGivesNullResponsesAndTheFailureWindow()
		{
			_server.Stop();
			SetHighscoreResponseModel setHighscore = new SetHighscoreResponseModel();
			var answered = false;
			Action<SetHighscoreResponseModel> onResponse = r => { setHighscore = r; answered = true; };
			Client.Instance.ReceivedSetHighscoreResponse += onResponse;
			try
			{
				Client.Instance.SetHighscore("fb-player", 10, WorldName.Tropics);
				Until(() => answered);
			}
			finally
			{
				Client.Instance.ReceivedSetHighscoreResponse -= onResponse;
			}
			Assert.Null(setHighscore);

			var settings = BuildSettings();
			var failedWindow = ProgressSavingSystemController.SyncronizationFailedWindow;
			Field<ToggleComponent>(settings, "_saveProgressToggle").State.Value = true;

			Until(() => failedWindow.gameObject.activeSelf);
			Assert.False(Field<ToggleComponent>(settings, "_saveProgressToggle").State.Value);
			Assert.False(GameData.ProgressSynchronization.GameProgressIsSyncActivated);
		}

		/// <summary>The Settings window, shown, and the progress-saving dialogs as the scene holds them, hidden.</summary>
		SettingsWindow BuildSettings()
		{
			var conflict = Field<DifferenceDialog>(_scene.Get<ProgressSavingSystemController>(), "_differenceDialog");
			foreach (var name in new[] { "_cloudConfirmationDialog", "_deviceConfirmationDialog" })
				Field<ConfirmationDialog>(conflict, name).transform.SetParent(_scene.Root.transform, false); // the conflict dialog's sibling
			var settings = _scene.Get<SettingsWindow>();
			settings.gameObject.SetActive(true);
			_scene.Root.SetActive(true);
			return settings;
		}

		/// <summary>Steps frames until the server's answer has come back on the main thread.</summary>
		static void Until(Func<bool> done)
		{
			for (int i = 0; i < 1000 && !done(); i++)
			{
				Thread.Sleep(5);
				Frames(1);
			}
			Assert.True(done());
		}

		static T Call<T>(Action<Action<T>> request) where T : class
		{
			T response = null;
			var answered = false;
			request(r => { response = r; answered = true; });
			Until(() => answered);
			return response;
		}
	}
}
