/*
 * Covers the tutorial's stages, followers bought with stars, daily quests, locked chests in slots
 * and the king's chest. ForgetStatics runs before and after each test. It clears static game and
 * window flags and drops the cached data assets so each test loads fresh copies. Dispose also
 * removes language-change listeners whose Unity objects were destroyed. Quest models receive game
 * events through Raise, which invokes only the DailyQuestModel handlers of a private static event.
 * Round brackets a block of play between the round-start and round-end events. Game returns the
 * shared controller with its own behaviour and its UI controller's switched off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.DailyQuests;
using Assets.Scripts.DailyQuests.Models;
using Assets.Scripts.Extentions;
using Assets.Scripts.Localization;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Services;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Effects;
using Assets.Scripts.UI.Followers;
using Assets.Scripts.UI.LockedChests;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.RewardWindows;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WillHero.PushNotificationsSystem;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 12 and 14 to 17: tutorial, followers bought with stars, daily quests, locked chests, the king's chest.</summary>
	public class QuestsChestsFollowersTests : GameTest
	{
		readonly Scene _scene;

		public QuestsChestsFollowersTests()
		{
			ForgetStatics();
			_scene = new Scene(); // after the engine's reset
			// Every test in this class has the shared UiAudioManager registered before anything
			// else is added.
			_scene.Get<UiAudioManager>();
		}

		public override void Dispose()
		{
			// base.Dispose runs first, because only once the scene's objects are destroyed do
			// their listeners compare equal to null under Unity's == and get pruned below.
			base.Dispose();
			ForgetStatics();
			// texts of the destroyed screens stop listening to the chosen language
			var changed = typeof(Observable<SystemLanguage>).GetField("Changed", BindingFlags.Instance | BindingFlags.NonPublic);
			// The event field may be null, in which case there is nothing to prune.
			// Delegate.Remove returns null once the last handler is gone, and that null is written
			// back.
			var handlers = (Delegate)changed.GetValue(LocalizationText.Language);
			foreach (var handler in handlers?.GetInvocationList() ?? new Delegate[0])
				if (handler.Target is UnityEngine.Object o && o == null) handlers = Delegate.Remove(handlers, handler);
			changed.SetValue(LocalizationText.Language, handlers);
		}

		/// <summary>The screens keep what they read in static fields: drop them.</summary>
		static void ForgetStatics()
		{
			GameController.isGameStarted = false;
			DailyQuestsWindow.WasDisplayed = false;
			// the data assets afresh, their prefabs untouched by other tests
			var loaded = (IDictionary)typeof(Resources).GetField("Loaded", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			foreach (var asset in new[] { typeof(FollowersData), typeof(LockedChestsDescriptions), typeof(DailyQuestsDescriptions) })
			{
				loaded.Remove(asset.Name);
				asset.BaseType.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			}
		}

		/// <summary>Raises a static event of the game to the quest models (its other listeners need the whole scene).</summary>
		static void Raise(Type owner, string name, params object[] args)
		{
			// Reads the private static delegate and invokes only the handlers whose target is a
			// DailyQuestModel. args must match the event's parameters, because DynamicInvoke
			// checks them at run time. A null event invokes nothing.
			var handlers = (Delegate)owner.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			foreach (var handler in handlers?.GetInvocationList() ?? new Delegate[0])
				if (handler.Target is DailyQuestModel) handler.DynamicInvoke(args);
		}

		static void Round(Action play)
		{
			// The order matters: the quest test shows that a kill raised outside a round is not
			// counted.
			Raise(typeof(GameController), "RoundStarted");
			play();
			Raise(typeof(GameController), "RoundFinished");
		}

		static void Kill() => Raise(typeof(Monster), "Died", null, null, DeathType.None);

		/// <summary>
		/// Builds the reward from JSON that sets its private serialized fields, with the enum
		/// written as its int. The minimum equals the maximum, so the amount is fixed;
		/// Reward(Crowns, 5) always pays 5. The doubled braces produce literal braces in the
		/// interpolated string.
		/// </summary>
		static RewardInformation Reward(ResourceType type, int amount) =>
			JsonUtility.FromJson<RewardInformation>(
				$"{{\"_resourceType\": {(int)type}, \"_minResourceAmount\": {amount}, \"_maxResourceAmount\": {amount}}}");

		/// <summary>A reward window paying <paramref name="amount"/> of a resource, with its label.</summary>
		void GiveRewards(RewardWindow window, ResourceType type, int amount)
		{
			// The label is given the same resource type as the reward, so the window has a label
			// for the resource it pays.
			var label = _scene.Add<TextResourceLabel>();
			SetField(label, "_resourceType", type);
			SetField(window, "_rewardLabels", new List<ResourceLabel> { label });
			SetField(window, "_rewards", new List<RewardInformation> { Reward(type, amount) });
		}

		/// <summary>
		/// Times the game stores are compared against this clock, not DateTime.Now.
		/// </summary>
		static DateTime Now => UnbiasedTime.Instance.Now();

		/// <summary>The scene's game controller, as far as these screens reach it; its own start-up is another job.</summary>
		GameController Game()
		{
			var game = _scene.Get<GameController>();
			// Disabled components get no Unity update calls, so the controllers' own per-frame
			// code stays out of these tests.
			game.enabled = false;
			game.UIController.enabled = false;
			return game;
		}

		[Fact]
		public void QuestCountsKillsInRoundsPaysItsRewardThenTheSlotWaitsUntilCrownsSkipTheWait()
		{
			GameData.DailyQuests.SetQuestId(0, 0); // kill 50 monsters
			GameData.DailyQuests.SetQuestId(1, 2);
			GameData.DailyQuests.SetQuestId(2, 3);
			GameData.Resources.Crowns.Value = 0;
			// A bare TutorialController is put into the scene's shared table, so any later Get of
			// that type returns it.
			Field<Dictionary<Type, Component>>(_scene, "_shared")[typeof(TutorialController)] = Make<TutorialController>(); // no tutorial stage here
			var window = _scene.Get<DailyQuestsWindow>();
			var rewardWindow = Field<DailyQuestRewardWindow>(window, "_rewardWindow");
			GiveRewards(rewardWindow, ResourceType.Crowns, 5);
			_scene.Get<ResourcesSpawner>();
			_scene.Get<DailyQuestsManager>();
			_scene.Load();
			Frames(1);
			Assert.True(DailyQuestsManager.IsInitialized.Value);
			window.Initialize();
			var quest = DailyQuestsManager.DailyQuestsModels.ElementAt(0);

			Kill(); // not in a round
			// 49 kills in a round give a counter of 49, one short of completion. Two more kills
			// would make 51, but the counter is expected to stop at 50.
			Round(() => { for (var i = 0; i < 49; i++) Kill(); });
			Assert.Equal(49, GameData.DailyQuests.GetModelProgressCounter(0));
			Assert.False(quest.IsComplete);
			Round(() => { Kill(); Kill(); });
			Assert.True(quest.IsComplete);
			Assert.Equal(50, (int)quest.Counter);

			window.Show(true);
			var view = Field<List<DailyQuestView>>(window, "_views")[0];
			Click(view);
			Frames(2);
			Click(Field<OpenQuestChestButton>(rewardWindow, "_openQuestChestButtonLeft"));
			// The 30 frames let the chest-opening sequence finish before the 5-crown reward is
			// checked.
			Frames(30);
			Assert.Equal(5, (int)GameData.Resources.Crowns);
			Assert.Null(DailyQuestsManager.DailyQuestsModels.ElementAt(0));
			// After the reward, the slot is emptied (model null, quest id -1) and gets a
			// next-quest time SecondsBetweenQuests ahead, with 60 s allowed for elapsed time.
			Assert.Equal(-1, GameData.DailyQuests.GetQuestId(0));
			Assert.InRange((GameData.DailyQuests.GetNextDailyQuestDateTime(0) - Now).TotalSeconds,
				DailyQuestsManager.SecondsBetweenQuests - 60, DailyQuestsManager.SecondsBetweenQuests);

			GameData.Resources.Crowns.Value = 100;
			// The frame lets the view refresh its renew price label.
			Frames(1);
			var price = int.Parse(Field<TextMeshProUGUI>(view, "_renewPrice").text);
			// The price is one crown per 1200 s of waiting, rounded up, so a 3600 s wait would
			// cost 3.
			Assert.Equal(Mathf.CeilToInt(DailyQuestsManager.SecondsBetweenQuests / 1200f), price);
			view.AdditionalButton.onClick.Invoke();
			Assert.Equal(100 - price, (int)GameData.Resources.Crowns);
			var next = DailyQuestsManager.DailyQuestsModels.ElementAt(0);
			Assert.NotNull(next);
			// The renewed quest's id differs from 0, 2 and 3, which are the ids still in use and
			// the one just finished.
			Assert.DoesNotContain(next.QuestId, new[] { 0, 2, 3 });
		}

		[Fact]
		public void LockedChestTakesASlotUnlocksInTimeOrForCrownsInParallelAndGivesItsContents()
		{
			Game();
			var panel = _scene.Get<ChestPanel>();
			SetField(panel, "_slotsCount", 4);
			var chestWindow = Field<ChestWindow>(panel, "_chestWindow");
			var unlock = Field<ButtonComponent>(chestWindow, "_unlockButton");
			SetField(chestWindow, "_starsRewardLabel", _scene.Add<TextResourceLabel>());
			_scene.Get<ResourcesSpawner>();
			GameData.Resources.Coins.Value = 1000;
			GameData.Resources.Crowns.Value = 100;
			_scene.Load();
			Frames(1);
			var slots = panel.Slots.ToList();
			// The hero's collider sits on layer 16 and is passed to each chest's trigger handler.
			// A picked-up chest must be gone one frame later.
			var hero = new GameObject("hero") { layer = 16 }.AddComponent<BoxCollider2D>();
			Action<LockedChestRarity> pickUp = rarity =>
			{
				var chest = UnityEngine.Object.Instantiate(LockedChestsDescriptions.Instance[rarity].ChestPrefab);
				chest.SendMessage("OnTriggerEnter2D", hero);
				Frames(1);
				Assert.True(chest == null);
			};

			pickUp(LockedChestRarity.Common);
			Assert.Equal(ChestSlot.SlotState.Occupied, slots[0].State.Value);
			Assert.Equal(1, GameData.LockedChests.GetGatheredLockedChestsCountByRarity(LockedChestRarity.Common));
			Click(slots[0]);
			Frames(15);
			// The common chest unlocks in one hour. Starting the unlock costs 100 coins, taking
			// them from 1000 to 900.
			Assert.Equal($"1 {LocalizationText.GetText("h.")} 0 {LocalizationText.GetText("m.")}", Field<TextMeshProUGUI>(chestWindow, "_unlockTime").text); // its one-hour unlock
			Click(unlock);
			Assert.Equal(ChestSlot.SlotState.UnlockInProgress, slots[0].State.Value);
			Assert.Equal(900, (int)GameData.Resources.Coins);

			pickUp(LockedChestRarity.Rare);
			Assert.Equal(ChestSlot.SlotState.Occupied, slots[1].State.Value);
			Click(slots[1]);
			Frames(15);
			// With slot 0 already unlocking, the second unlock needs ParallelChestUnlockPrice
			// crowns. It also costs 300 coins, taking them from 900 to 600.
			Click(unlock); // another one is unlocking: pay for a parallel unlock
			Click(Field<ButtonComponent>(Field<ParallelChestUnlockWindow>(chestWindow, "_parallelChestsUnlockWindow"), "_payCrowns"));
			Assert.Equal(100 - GameSettings.ParallelChestUnlockPrice, (int)GameData.Resources.Crowns);
			Assert.Equal(600, (int)GameData.Resources.Coins);
			Assert.Equal(ChestSlot.SlotState.UnlockInProgress, slots[1].State.Value);

			Click(slots[1]);
			Frames(15);
			var price = int.Parse(Field<TextMeshProUGUI>(Field<LockedChestUnlockProgress>(chestWindow, "_progress"), "_unlockPrice").text);
			// Three hours is 180 minutes, and at one crown per ten minutes that comes to 18
			// crowns.
			Assert.Equal(18, price); // three hours left, a crown per ten minutes
			var crowns = (int)GameData.Resources.Crowns;
			Click(Field<ButtonComponent>(chestWindow, "_finishNowButton"));
			// 45 frames let the opening sequence play through before its rewards are checked.
			// Stars go to 25 after the rare chest and 35 after the common one.
			Frames(45);
			chestWindow.Hide();
			Assert.Equal(crowns - price, (int)GameData.Resources.Crowns);
			Assert.Equal(ChestSlot.SlotState.Empty, slots[1].State.Value);
			Assert.Contains(LockedChestsDescriptions.Instance[LockedChestRarity.Rare].Helmets, h => GameData.Characters.IsCollected(h.Id));
			Assert.Equal("sword", Field<Image[]>(chestWindow, "_weaponIcons")[0].sprite.name);
			Assert.Equal(25, (int)GameData.Resources.Stars);

			// Moving the unlock time into the past and calling UpdateState turns the slot to
			// Unlocked without any wait.
			GameData.LockedChests.SetUnlockDateTime(0, Now.AddSeconds(-1)); // its time has passed
			slots[0].UpdateState();
			Assert.Equal(ChestSlot.SlotState.Unlocked, slots[0].State.Value);
			Click(slots[0]);
			Frames(45);
			chestWindow.Hide();
			Assert.Equal(ChestSlot.SlotState.Empty, slots[0].State.Value);
			Assert.Contains(LockedChestsDescriptions.Instance[LockedChestRarity.Common].Helmets, h => GameData.Characters.IsCollected(h.Id));
			Assert.Equal(35, (int)GameData.Resources.Stars);

			pickUp(LockedChestRarity.Tutorial); // three helmets to show where the chests before showed five
			Click(slots[0]);
			Frames(15);
			Assert.Equal(3, Field<RectTransform>(Field<HelmetsRow>(chestWindow, "_helmetsRow"), "_content").GetComponentsInChildren<HelmetView>(true).Length);

			var countdown = _scene.Add<LockedChestUnlockProgress>(); // a chest's countdown started after its time has passed
			var finished = 0;
			countdown.Finished += () => finished++;
			// The countdown's end is already in the past when it starts, and it must raise
			// Finished exactly once within two frames.
			countdown.Activate(Now.AddSeconds(-1), 30);
			Frames(2);
			Assert.Equal(1, finished);
		}

		[Fact]
		public void KingsChestIsFreeWhenItsTimeHasComeAndNotBefore()
		{
			var ui = Game().UIController;
			var shop = _scene.Get<ShopController>();
			var button = Field<KingRewardButton>(shop, "_kingRewardButton");
			SetField(ui, "_kingsChestWindow", _scene.Add<KingsChestWindow>());
			GiveRewards(ui.KingsChestWindow, ResourceType.Coins, 10);
			_scene.Get<ResourcesSpawner>();
			// The first interval, 600 s, is what the next gift time is expected to move ahead by
			// once the chest is taken.
			SetField(_scene.Get<PushNotifications>(), "_kingsChestSpawnIntervals", new[] { 600, 3600, 7200, 14400, 28800, 43200 });
			// With the gift an hour away the button is not interactable. Moving the gift time into
			// the past makes it interactable after two frames.
			GameData.NextGiftTime.Value = Now.AddHours(1);
			_scene.Load();
			Frames(2);
			Assert.False(button.IsInteractable);

			GameData.NextGiftTime.Value = Now.AddSeconds(-1);
			Frames(2);
			Assert.True(button.IsInteractable);
			Click(button);
			Frames(45);
			Assert.Equal(1, (int)GameSettings.KingChestsAmount);
			Assert.Equal(GameSettings.KingsChestStartCoinsReward, (int)GameData.Resources.Coins);
			// The range 500 to 600 allows for the 45 frames and other time spent since the chest
			// was taken.
			Assert.InRange((GameData.NextGiftTime.Value - Now).TotalSeconds, 500, 600);
		}

		[Fact]
		public void FollowerBoughtWithStarsIsOwnedAndSelectedOneTooDearIsRefused()
		{
			var ui = Game().UIController;
			var notEnough = _scene.Get<NotEnoughCrownsScreen>();
			SetField(ui, "_followersWindow", _scene.Add<FollowersWindow>());
			SetField(ui, "_buyFollowerConfirmationDialog", _scene.Add<BuyFollowerConfirmationDialog>());
			// The window's private item component is registered as a prefab so the window can
			// build its rows from it.
			_scene.Prefab(Field<Component>(ui.FollowersWindow, "_item"));
			GameData.Resources.Stars.Value = 300;
			_scene.Load();
			Frames(2);
			ui.FollowersWindow.Initialize(); // as UIController.Initialize does
			ui.FollowersWindow.Show();
			// Finds the row for a follower type among all children, inactive ones included. First
			// throws if there is none.
			Func<FollowerType, FollowersWindowItem> item = type => Field<RectTransform>(ui.FollowersWindow, "_content")
				.GetComponentsInChildren<FollowersWindowItem>(true).First(i => i.FollowerData.Key == type);
			Action<FollowerType> buy = type =>
			{
				Click(Field<ButtonComponent>(item(type), "_buyButton"));
				Click(Field<ButtonComponent>(ui.BuyFollowerConfirmationDialog, "_mainButton"));
			};

			buy(FollowerType.Elf);
			Assert.True(GameData.Followers.GetIsFollowerAvailable(FollowerType.Elf));
			// 300 stars minus the elf's price leaves 50, so the elf costs 250.
			Assert.Equal(50, (int)GameData.Resources.Stars);
			((IPointerClickHandler)Field<ToggleComponent>(item(FollowerType.Elf), "_selectionToggle")).OnPointerClick(null);
			Assert.Equal(FollowerType.Elf, GameData.Followers.SelectedFollowerType.Value);

			// The wizard's 200 stars is more than the 50 left, so the purchase is refused, the
			// stars message opens and the balance is unchanged.
			buy(FollowerType.Wizard); // 200 stars
			Assert.True(Field<GameObject>(notEnough, "_starsTest").activeSelf);
			Assert.False(GameData.Followers.GetIsFollowerAvailable(FollowerType.Wizard));
			Assert.Equal(50, (int)GameData.Resources.Stars);
		}

		[Fact]
		public void TutorialMovesFromStageToStageAsItsStepsAreDone()
		{
			GameSettings.GameSessionsAmount = 2;
			GameData.LockedChests.SetLockedChestRarityBySlotIndex(0, LockedChestRarity.Common);
			GameData.LockedChests.GetChestSlotState(0).Value = ChestSlot.SlotState.Occupied;
			GameData.NextGiftTime.Value = Now.AddSeconds(-1);
			var tutorial = _scene.Get<TutorialController>();
			SetField(Field<ChestPanel>(tutorial, "_chestPanel"), "_slotsCount", 4);
			var startMenu = _scene.Get<StartMenuScreen>();
			_scene.Load();
			Frames(1);

			// The game has had two sessions, a chest is in slot 0 and the gift time has passed.
			startMenu.Show(true); // no king's chest taken yet and a chest in a slot: the shop's turn
			Assert.Equal(TutorialStage.KingsShop, GameData.TutorialStage);
			Field<Button>(tutorial, "_shopButton").onClick.Invoke();
			// Opening the shop keeps the KingsShop stage. Taking the king's reward completes it,
			// and closing the reward window clears the stage to None.
			Assert.Equal(TutorialStage.KingsShop, GameData.TutorialStage);
			Click(Field<KingRewardButton>(tutorial, "_kingRewardButton"));
			Assert.Equal(TutorialStage.KingsShopComplete, GameData.TutorialStage);
			Field<Button>(tutorial, "_rewardWindowCloseButton").onClick.Invoke();
			Assert.Equal(TutorialStage.None, GameData.TutorialStage);

			// the helmets stage while the tutorial chest's helmet is not unlocked: the helmets screen is not left locked
			GameData.Characters.Unlock(GameSettings.CharactersList[1].Id);
			GameData.Tutorial.TutorialChestCharacterId = GameSettings.CharactersList[2].Id;
			GameData.TutorialStage = TutorialStage.Helmets;
			startMenu.Show(true);
			Field<Button>(tutorial, "_helmetsButton").onClick.Invoke();
			((Action)typeof(LevelController).GetField("ZoomedIn", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))(); // the zoom to the helmets screen is over
			Assert.True(Field<ScrollRect>(tutorial, "_helmetsScrollRect").enabled);
			// These buttons all stay usable, so the helmets screen can be left.
			Assert.All(new[] { "_closeHelmetsScreenButton", "_buyHelmetButton", "_useHelmetButton" }, b => Assert.True(Field<Button>(tutorial, b).interactable));
		}
	}
}
