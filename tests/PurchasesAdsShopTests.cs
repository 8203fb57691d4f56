using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
	/// <summary>
	/// The part of the main scene a test needs: the components asked for and, filled the same way, every object their
	/// serialized fields reference (one object per class that has an Instance, as the scene holds one UIController;
	/// a new child object for every other field; scene objects carry an Animator and a Rigidbody2D; a field named as a prefab gets an
	/// object that is never active; windows are hidden), under a root that is activated once everything is wired, as a scene loads.
	/// </summary>
	sealed class ShopScene
	{
		const int MaxDepth = 6;
		readonly GameObject _root = new GameObject("scene", typeof(RectTransform));
		readonly GameObject _prefabs = new GameObject("prefabs", typeof(RectTransform)); // never active: what its children hold are prefabs
		readonly Dictionary<Type, Component> _shared = new Dictionary<Type, Component>();

		/// <summary>What the scene holds beside a component that reads it with GetComponent.</summary>
		static readonly Dictionary<Type, Type> Companions = new Dictionary<Type, Type>
		{
			{ typeof(TextLocalizator), typeof(TMPro.TextMeshProUGUI) },
			{ typeof(UiAudioManager), typeof(AudioSource) },
			{ typeof(CameraScript), typeof(Camera) },
		};

		public ShopScene() { _root.SetActive(false); _prefabs.SetActive(false); }

		public T Get<T>() where T : Component => (T)Shared(typeof(T));

		/// <summary>A new object of its own (not shared), filled.</summary>
		public T Add<T>() where T : Component => (T)Create(typeof(T), 0, _root.transform);

		/// <summary>Fills what an object made from the game's data left empty, as the prefab holds it.</summary>
		public void Complete(Component component) => Fill(component, 1, component.transform);

		/// <summary>Activates the scene, with the objects the main scene holds for every screen.</summary>
		public void Load()
		{
			foreach (var type in new[] { typeof(UIController), typeof(GameController), typeof(ItemsManager), typeof(HeartsPanel), typeof(UiAudioManager),
				typeof(MusicScript), typeof(ScoreScript), typeof(RoundProgressView), typeof(NotEnoughCrownsScreen), typeof(ResourcesSpawner), typeof(Purchaser) })
				Shared(type);
			_root.SetActive(true);
		}

		Component Shared(Type type)
		{
			if (!_shared.TryGetValue(type, out var c))
			{
				c = Create(type, 0, _root.transform, share: true);
			}
			return c;
		}

		static bool IsSingleton(Type type) =>
			type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.PropertyType == type ||
			type.GetField("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.FieldType == type;

		Component Create(Type type, int depth, Transform parent, bool share = false)
		{
			var go = new GameObject(type.Name, typeof(RectTransform));
			go.SetActive(false);
			if (type != typeof(Animator)) go.AddComponent<Animator>();
			if (type != typeof(Rigidbody2D)) go.AddComponent<Rigidbody2D>();
			go.transform.SetParent(parent, false);
			var c = type == typeof(RectTransform) || type == typeof(Transform) ? go.transform : go.AddComponent(type);
			if (Companions.TryGetValue(type, out var companion)) go.AddComponent(companion);
			if (share) _shared[type] = c;
			if (!(type.Namespace ?? "").StartsWith("UnityEngine") && !(type.Namespace ?? "").StartsWith("TMPro")) Fill(c, depth + 1, c.transform);
			go.SetActive(!typeof(Window).IsAssignableFrom(type) && !type.Name.EndsWith("Dialog")); // windows stay hidden until shown
			return c;
		}

		void Fill(object target, int depth, Transform parent)
		{
			for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(target) != null && !f.FieldType.IsValueType) continue;
				var prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
				var v = Value(f.FieldType, depth, prefab ? _prefabs.transform : parent, prefab);
				if (v != null) f.SetValue(target, v);
			}
		}

		object Value(Type type, int depth, Transform parent, bool prefab = false)
		{
			if (type == typeof(string)) return "";
			if (type == typeof(GameObject)) { var go = new GameObject("object", typeof(RectTransform), typeof(Animator)); go.transform.SetParent(parent, false); return go; }
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type == typeof(Component) || type == typeof(MonoBehaviour) || type == typeof(Behaviour)) return null;
				if (!prefab && _shared.TryGetValue(type, out var shared)) return shared;
				if (IsSingleton(type) && !prefab) return Shared(type);
				return depth > MaxDepth ? null : Create(type, depth, parent);
			}
			if (type.IsArray && typeof(Component).IsAssignableFrom(type.GetElementType()) && depth <= MaxDepth)
			{
				var slots = Array.CreateInstance(type.GetElementType(), 4); // a row of slots, such as weapon icons
				for (var i = 0; i < slots.Length; i++) slots.SetValue(Value(type.GetElementType(), depth, parent), i);
				return slots;
			}
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type == typeof(AnimationCurve)) return new AnimationCurve(new Keyframe(0, 100000), new Keyframe(1, 100000));
			if (type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var o = Activator.CreateInstance(type);
				if (depth <= MaxDepth) Fill(o, depth + 1, parent);
				return o;
			}
			return null;
		}
	}

	/// <summary>Jobs 13, 18, 19, 20 and the revive of 11: helmets, store purchases, rewarded ads, crowns sinks.</summary>
	public class PurchasesAdsShopTests : GameTest
	{
		readonly ShopScene _scene;

		public PurchasesAdsShopTests()
		{
			ForgetCachedSaveData();
			ForgetListeners();
			LocalStore.Reset();
			_scene = new ShopScene();
		}

		public override void Dispose()
		{
			base.Dispose();
			ForgetCachedSaveData();
			LocalStore.Reset();
		}

		/// <summary>The store's and the ads' static events: drop the handlers of objects that earlier scenes destroyed.</summary>
		static void ForgetListeners()
		{
			foreach (var type in new[] { typeof(Purchaser), typeof(Assets.Scripts.Services.Ads.AdManager) })
			foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
			{
				var handlers = ((Delegate)field.GetValue(null))?.GetInvocationList()
					.Where(d => !(d.Target is UnityEngine.Object o) || o != null).ToArray();
				field.SetValue(null, handlers == null || handlers.Length == 0 ? null : Delegate.Combine(handlers));
			}
		}

		/// <summary>GameData keeps what it read from PlayerPrefs in static fields: drop them.</summary>
		static void ForgetCachedSaveData()
		{
			foreach (var type in typeof(GameData).GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public).Concat(new[] { typeof(GameData), typeof(GameSettings) }))
			foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			{
				if (field.IsLiteral || field.FieldType.IsValueType || field.Name == "_instance") continue;
				var value = field.GetValue(null);
				if (value is IDictionary dictionary) dictionary.Clear();
				else if (value is IList list && !list.IsFixedSize) list.Clear();
				else if (!field.IsInitOnly && !(value is Array)) field.SetValue(null, null);
			}
		}

		static void Click(Component button)
		{
			var field = typeof(ButtonComponent).GetField("_button", BindingFlags.Instance | BindingFlags.NonPublic);
			((Button)field.GetValue(button)).onClick.Invoke();
		}

		static T Private<T>(object target, string name)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) return (T)f.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		static void SetPrivate(object target, string name, object value)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		/// <summary>The scene's premium pack manager, its descriptions as the game data ships them.</summary>
		static PremiumPackManager LoadPremiumPackManager() =>
			UnityEngine.Object.Instantiate(Resources.Load<PremiumPackManager>("PremiumPackManager"));

		ShopItem ShopItemFor(string productId)
		{
			var shop = _scene.Get<ShopController>();
			var items = Private<List<ShopItem>>(shop, "_shopItems");
			return items.Single(i => Private<ShopItemDescription>(i, "_description").ProductId == productId);
		}

		void LoadShopScene()
		{
			var shop = _scene.Get<ShopController>();
			SetPrivate(shop, "_grid", new GameObject("grid", typeof(RectTransform)).transform);
			_scene.Load();
			Frames(2);
		}

		[Fact]
		public void StoreProductsAskedForFailUnpaidGrantNothingAndCloseTheProcessingOverlay()
		{
			LoadPremiumPackManager();
			LoadShopScene();
			var ui = _scene.Get<UIController>();
			var overlay = Private<GameObject>(ui, "_purchaseProcessPopOver");
			var failed = new List<string>();
			var started = 0;
			Action<string> onStarted = id => { started++; Assert.True(overlay.activeSelf); };
			Action<Product, PurchaseFailureReason> onFailed = (p, r) => failed.Add(p.definition.id);
			Purchaser.PurchaseStarted += onStarted;
			Purchaser.PurchaseFailed += onFailed;
			try
			{
				Assert.True(Purchaser.Instance.IsInitialized());

				Click(ShopItemFor("crowns_pack_small"));
				var pack = _scene.Add<PremiumPack>();
				pack.SetDescription(PremiumPackManager.TempOffer);
				SetPrivate(pack, "_productId", PremiumPackManager.TempOffer.ProductId);
				Click(pack);
				SetPrivate(ui, "_armorWindowSelectedHelmetId", "unicorn_armor");
				ui.BuyArmor();
				Frames(5);
			}
			finally
			{
				Purchaser.PurchaseStarted -= onStarted;
				Purchaser.PurchaseFailed -= onFailed;
			}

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
			LoadPremiumPackManager();
			LoadShopScene();

			LocalStore.AnswerNextPurchasePaid();
			Click(ShopItemFor("crowns_pack_small"));
			Frames(5);
			Assert.Equal(60, (int)GameData.Resources.Crowns);

			var pack = _scene.Add<PremiumPack>();
			pack.SetDescription(PremiumPackManager.TempOffer);
			SetPrivate(pack, "_productId", PremiumPackManager.TempOffer.ProductId);
			LocalStore.AnswerNextPurchasePaid();
			Click(pack);
			Frames(5);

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

			GameData.Resources.Stars.Value = 299;
			Click(button);
			Assert.Equal(299, (int)GameData.Resources.Stars);
			Assert.False(GameData.Characters.IsUnlocked("red_dragon_armor", false));
			Assert.True(Private<GameObject>(notEnough, "_screen").activeSelf);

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
			Assert.True(GameData.Characters.IsUnlocked("samurai_armor", false));
			Assert.False(GameData.Characters.IsCollected("samurai_armor", false));
			Assert.Equal(GameSettings.NormalTestDriveCount, game.TestDriveCounter);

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
				Assert.False(Assets.Scripts.Services.Ads.AdManager.Instance.IsRewardedVideoAdReady);
				Click(offer);
				Click(testDrive);
				Frames(5);
			}
			finally
			{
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
			GameController.PlayerCharacter.gameObject.AddComponent<Rigidbody2D>(); // the hero prefab's body and parts
			_scene.Complete(GameController.PlayerCharacter);
			Frames(1);
			foreach (var weapon in UnityEngine.Object.FindObjectsOfType<Assets.Scripts.Player.Weapons.Weapon>()) _scene.Complete(weapon);
			LevelController.Instance.CurrentBlock = _scene.Add<LevelBlock>();
			LevelController.Instance.CurrentBlock.RevivePoint = null;
			var yes = Private<Button>(offer, "_yesButton");

			GameData.Resources.Crowns.Value = 4;
			offer.Show();
			yes.onClick.Invoke();
			Assert.Equal(4, (int)GameData.Resources.Crowns);
			Assert.True(offer.gameObject.activeSelf);
			Assert.True(Private<GameObject>(notEnough, "_screen").activeSelf);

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
			SetPrivate(energy, "_smallRestoreEnergyCost", 10);
			SetPrivate(energy, "_smallRestoreEnergyCount", 1);
			SetPrivate(energy, "_hugeRestoreEnergyCost", 50);
			SetPrivate(energy, "_hugeRestoreEnergyCount", 5);
			var hearts = _scene.Get<HeartsPanel>();
			SetPrivate(hearts, "_recoveryTime", 600);
			SetPrivate(hearts, "_maxHeart", 5);
			var buyHearts = _scene.Add<BuyHeartsConfirmationWindow>();
			SetPrivate(buyHearts, "_recoverPrice", 20);
			var notEnough = _scene.Get<NotEnoughCrownsScreen>();
			_scene.Load();
			Frames(1);
			GameData.TutorialStage = Assets.Scripts.Tutorial.TutorialStage.Helmets;
			GameData.Resources.Crowns.Value = 30;
			GameData.Resources.Energy.Value = 0;
			energy.Show();

			Click(Private<ButtonComponent>(energy, "_smallRestoreButton"));
			Click(Private<ButtonComponent>(energy, "_hugeRestoreButton"));
			Assert.Equal(1, (int)GameData.Resources.Energy);
			Assert.Equal(20, (int)GameData.Resources.Crowns);
			Assert.True(Private<GameObject>(notEnough, "_screen").activeSelf);

			hearts.Revive();
			Assert.Equal(4, hearts.RequestHearts());
			buyHearts.Buy();
			Assert.Equal(0, (int)GameData.Resources.Crowns);
			Assert.Equal(5, hearts.RequestHearts());
		}
	}
}
