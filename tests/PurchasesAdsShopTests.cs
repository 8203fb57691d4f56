/*
 * Checks what the game grants and refuses when paying with the store, crowns, stars or rewarded
 * ads. Purchases go through LocalStore, which declines each purchase unless AnswerNextPurchasePaid
 * was called just before it. The purchase paths covered are a shop item, a premium pack and an
 * armor helmet. Other tests cover buying a helmet for stars, equipping a helmet, a test drive,
 * rewarded-ad buttons while no ad is ready, a revive paid in crowns, and energy and hearts bought
 * with crowns. LocalStore is static, so it is reset around each test, and static Purchaser and
 * AdManager events are unsubscribed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.PremiumPacks;
using Assets.Scripts.Services;
using Assets.Scripts.Shop;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Effects;
using Assets.Scripts.UI.Shop;
using Assets.Scripts.UI.Windows;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 13, 18, 19, 20 and the revive of 11: helmets, store purchases, rewarded ads, crowns sinks.</summary>
	public class PurchasesAdsShopTests : GameTest
	{
		readonly Scene _scene;

		public PurchasesAdsShopTests()
		{
			// Resetting LocalStore before the scene exists gives every test the store's default
			// unpaid answer.
			LocalStore.Reset();
			_scene = new Scene();
		}

		public override void Dispose()
		{
			base.Dispose();
			// LocalStore is reset here too, so a paid answer that was set up but never used cannot
			// turn a later test's purchase into a paid one.
			LocalStore.Reset();
		}

		/// <summary>
		/// Finds the item whose private description carries this ProductId among the shop
		/// controller's private item list. Single throws if the product is listed zero times or
		/// more than once. Tests call this after LoadShopScene has filled the list.
		/// </summary>
		ShopItem ShopItemFor(string productId)
		{
			var shop = _scene.Get<ShopController>();
			var items = Field<List<ShopItem>>(shop, "_shopItems");
			return items.Single(i => Field<ShopItemDescription>(i, "_description").ProductId == productId);
		}

		void LoadShopScene()
		{
			var shop = _scene.Get<ShopController>();
			// The shop is given a parent transform for its grid before the scene loads. Frames(2)
			// then lets start-up run.
			SetField(shop, "_grid", new GameObject("grid", typeof(RectTransform)).transform);
			_scene.Load();
			Frames(2);
		}

		[Fact]
		public void StoreProductsAskedForFailUnpaidGrantNothingAndCloseTheProcessingOverlay()
		{
			LoadShopScene();
			var ui = _scene.Get<UIController>();
			var overlay = Field<GameObject>(ui, "_purchaseProcessPopOver");
			var failed = new List<string>();
			var started = 0;
			// This assertion runs at the moment each purchase starts, so the processing overlay
			// must already be showing by then.
			Action<string> onStarted = id => { started++; Assert.True(overlay.activeSelf); };
			Action<Product, PurchaseFailureReason> onFailed = (p, r) => failed.Add(p.definition.id);
			// The Purchaser events are static. They are unsubscribed in finally, so these lambdas
			// never fire into a later test.
			Purchaser.PurchaseStarted += onStarted;
			Purchaser.PurchaseFailed += onFailed;
			try
			{
				Assert.True(Purchaser.Instance.IsInitialized());

				Click(ShopItemFor("crowns_pack_small"));
				var pack = _scene.Add<PremiumPack>();
				pack.SetDescription(PremiumPackManager.TempOffer);
				SetField(pack, "_productId", PremiumPackManager.TempOffer.ProductId);
				pack.Show();
				Click(pack);
				// Setting this private field selects a helmet in the armor window without opening
				// it.
				SetField(ui, "_armorWindowSelectedHelmetId", "unicorn_armor");
				ui.BuyArmor();
				Frames(5);
			}
			finally
			{
				Purchaser.PurchaseStarted -= onStarted;
				Purchaser.PurchaseFailed -= onFailed;
			}

			// One start per path: shop item, pack and armor. The failures arrive in the same order
			// as the clicks.
			Assert.Equal(3, started);
			Assert.Equal(new[] { "crowns_pack_small", "temp_offer_pack", "unicorn_armor" }, failed);
			Assert.False(overlay.activeSelf);
			Assert.Equal(0, (int)GameData.Resources.Crowns);
			Assert.Equal(0, (int)GameData.Resources.Coins);
			Assert.False(GameData.Characters.IsUnlocked("unicorn_armor", false));
			Assert.False(GameData.Characters.IsUnlocked("samurai_armor", false));
			Assert.False(GameData.HasSomethingPurchased);
		}

		[Fact]
		public void StoreAnsweringPaidGrantsTheCrownsOfTheItemAndTheContentsOfThePack()
		{
			LoadShopScene();

			// Each paid answer covers one purchase, so it is set again before the pack is bought.
			LocalStore.AnswerNextPurchasePaid();
			Click(ShopItemFor("crowns_pack_small"));
			Frames(5);
			Assert.Equal(60, (int)GameData.Resources.Crowns);

			var pack = _scene.Add<PremiumPack>();
			pack.SetDescription(PremiumPackManager.TempOffer);
			SetField(pack, "_productId", PremiumPackManager.TempOffer.ProductId);
			pack.Show();
			LocalStore.AnswerNextPurchasePaid();
			Click(pack);
			Frames(5);

			// The earlier 60 crowns plus the pack's 100 gives 160.
			Assert.Equal(60 + 100, (int)GameData.Resources.Crowns);
			Assert.Equal(2000, (int)GameData.Resources.Coins);
			Assert.True(GameData.Characters.IsCollected("samurai_armor", false));
			Assert.DoesNotContain(PremiumPackManager.TempOffer, PremiumPackManager.Instance.AvailablePackDescriptions);
			Assert.True(GameData.HasSomethingPurchased);
		}

		[Fact]
		public void HelmetForStarsIsBoughtWhenAffordableAndRefusedOtherwise()
		{
			var button = _scene.Add<BuySkinButton>();
			var notEnough = _scene.Get<NotEnoughCrownsScreen>();
			_scene.Load();
			Frames(1);
			button.SetData("red_dragon_armor");

			// 299 stars is refused, and 350 leaves 50, so the helmet costs 300 stars. The refusal
			// opens the not-enough screen even though the currency is stars.
			GameData.Resources.Stars.Value = 299;
			Click(button);
			Assert.Equal(299, (int)GameData.Resources.Stars);
			Assert.False(GameData.Characters.IsUnlocked("red_dragon_armor", false));
			Assert.True(Field<GameObject>(notEnough, "_screen").activeSelf);

			GameData.Resources.Stars.Value = 350;
			Click(button);
			Assert.Equal(50, (int)GameData.Resources.Stars);
			Assert.True(GameData.Characters.IsCollected("red_dragon_armor", false));
		}

		[Fact]
		public void OwnedHelmetIsEquippedFromTheArmorWindow()
		{
			var ui = _scene.Get<UIController>();
			_scene.Load();
			Frames(1);

			GameData.Characters.Unlock("viking_armor");
			ui.ShowArmor();
			// CheckArmor shows the play button only for a helmet that is owned. HideArmor(true) is
			// what makes it the selected character.
			ui.CheckArmor("viking_armor");
			Assert.True(ui.ArmorWindowPlayButton.gameObject.activeSelf);
			ui.HideArmor(true);
			Assert.Equal("viking_armor", GameData.Characters.SelectedCharacterId);
		}

		[Fact]
		public void TestDriveLendsALockedHelmetForItsRounds()
		{
			var game = _scene.Get<GameController>();
			_scene.Get<LevelController>();
			_scene.Load();
			Frames(1);
			GameData.Characters.Unlock("viking_armor");
			GameData.Characters.SelectedCharacterId = "viking_armor";
			game.PhaseBorders = new[] { 100, 200, 400 };

			game.StartTestDrive("samurai_armor");
			Assert.Equal("samurai_armor", GameData.Characters.SelectedCharacterId);
			// While a helmet is lent, it is unlocked but not collected. The next assertion shows
			// the test drive runs NormalTestDriveCount rounds.
			Assert.True(GameData.Characters.IsUnlocked("samurai_armor", false));
			Assert.False(GameData.Characters.IsCollected("samurai_armor", false));
			Assert.Equal(GameSettings.NormalTestDriveCount, game.TestDriveCounter);

			// A counter of 0 stands for all lent rounds being used up. GameReset then locks the
			// helmet again and returns to the helmet selected before, viking_armor.
			game.TestDriveCounter = 0; // each round started takes one
			game.GameReset();
			Assert.False(GameData.Characters.IsUnlocked("samurai_armor", false));
			Assert.Equal("viking_armor", GameData.Characters.SelectedCharacterId);
		}

		[Fact]
		public void RewardedAdButtonsCallBackWithNoRewardAndEnableThemselvesAgain()
		{
			var offer = _scene.Add<DailyOffer>();
			var testDrive = _scene.Add<TestDriveButton>();
			_scene.Load();
			Frames(1);
			testDrive.SetData("viking_armor", "TestDrive0");
			var finished = new List<string>();
			Action<string> onFinished = finished.Add;
			Assets.Scripts.Services.Ads.AdManager.AdFinished += onFinished;
			try
			{
				// No rewarded video is ready, so both clicks must end without an AdFinished call
				// and without a reward.
				Assert.False(Assets.Scripts.Services.Ads.AdManager.Instance.IsRewardedVideoAdReady);
				Click(offer);
				Click(testDrive);
				Frames(5);
			}
			finally
			{
				// AdFinished is static, so it is unsubscribed even if an assertion above throws.
				Assets.Scripts.Services.Ads.AdManager.AdFinished -= onFinished;
			}

			Assert.Empty(finished);
			Assert.True(offer.IsInteractable && offer.gameObject.activeSelf);
			Assert.True(testDrive.IsInteractable && testDrive.gameObject.activeSelf);
			Assert.False(GameData.Characters.IsTestDriveActive);
			Assert.Equal(0, (int)GameData.Resources.Crowns);
		}

		[Fact]
		public void ReviveWithCrownsTakesThePriceAndRevivesAndWithoutEnoughCrownsItDoesNot()
		{
			var offer = _scene.Add<ReviveOffer>();
			var game = _scene.Get<GameController>();
			var notEnough = _scene.Get<NotEnoughCrownsScreen>();
			_scene.Load();
			Frames(1);
			GameData.Tutorial.IsReviveUsed = true;
			GameController.Points = 50;
			game.CharacterFitting(GameData.Characters.SelectedCharacterId);
			// The hero needs a body and filled parts before it can be revived; its weapons are
			// filled after one frame.
			GameController.PlayerCharacter.gameObject.AddComponent<Rigidbody2D>(); // the hero prefab's body and parts
			_scene.Fill(GameController.PlayerCharacter);
			Frames(1);
			foreach (var weapon in UnityEngine.Object.FindObjectsOfType<Assets.Scripts.Player.Weapons.Weapon>()) _scene.Fill(weapon);
			LevelController.Instance.CurrentBlock = _scene.Add<LevelBlock>();
			// The current block has no revive point.
			LevelController.Instance.CurrentBlock.RevivePoint = null;
			var yes = Field<Button>(offer, "_yesButton");

			// With 4 crowns the revive is refused. With 12 crowns it leaves 7, so the price here
			// is 5. Only the paid attempt hides the offer and restarts the round.
			GameData.Resources.Crowns.Value = 4;
			offer.Show();
			yes.onClick.Invoke();
			Assert.Equal(4, (int)GameData.Resources.Crowns);
			Assert.True(offer.gameObject.activeSelf);
			Assert.True(Field<GameObject>(notEnough, "_screen").activeSelf);

			GameData.Resources.Crowns.Value = 12;
			yes.onClick.Invoke();
			Assert.Equal(7, (int)GameData.Resources.Crowns);
			Assert.False(offer.gameObject.activeSelf);
			Assert.False(game.isGameOver);
			Assert.True(GameController.isGameStarted);
		}

		[Fact]
		public void EnergyAndHeartsAreBoughtWithCrownsOnlyWhenAffordable()
		{
			var energy = _scene.Add<RestoreEnergyWindow>();
			// Small restore: 10 crowns for 1 energy. Huge restore: 50 crowns for 5 energy.
			SetField(energy, "_smallRestoreEnergyCost", 10);
			SetField(energy, "_smallRestoreEnergyCount", 1);
			SetField(energy, "_hugeRestoreEnergyCost", 50);
			SetField(energy, "_hugeRestoreEnergyCount", 5);
			var hearts = _scene.Get<HeartsPanel>();
			SetField(hearts, "_recoveryTime", 600);
			SetField(hearts, "_maxHeart", 5);
			var buyHearts = _scene.Add<BuyHeartsConfirmationWindow>();
			SetField(buyHearts, "_recoverPrice", 20);
			var notEnough = _scene.Get<NotEnoughCrownsScreen>();
			_scene.Load();
			Frames(1);
			GameData.TutorialStage = Assets.Scripts.Tutorial.TutorialStage.Helmets;
			GameData.Resources.Crowns.Value = 30;
			GameData.Resources.Energy.Value = 0;
			energy.Show();

			// With 30 crowns, the small restore leaves 20 crowns and 1 energy. The huge restore
			// needs 50, so it is refused and the not-enough screen opens.
			Click(Field<ButtonComponent>(energy, "_smallRestoreButton"));
			Click(Field<ButtonComponent>(energy, "_hugeRestoreButton"));
			Assert.Equal(1, (int)GameData.Resources.Energy);
			Assert.Equal(20, (int)GameData.Resources.Crowns);
			Assert.True(Field<GameObject>(notEnough, "_screen").activeSelf);

			// A revive uses one of the 5 hearts, leaving 4. Buying hearts at 20 crowns takes the
			// remaining 20 crowns and brings hearts back to the maximum of 5.
			hearts.Revive();
			Assert.Equal(4, hearts.RequestHearts());
			buyHearts.Buy();
			Assert.Equal(0, (int)GameData.Resources.Crowns);
			Assert.Equal(5, hearts.RequestHearts());
		}
	}
}
