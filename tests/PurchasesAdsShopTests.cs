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
	/// a new object for every other field), under a root that is activated once everything is wired, as a scene loads.
	/// </summary>
	sealed class ShopScene
	{
		const int MaxDepth = 4;
		readonly GameObject _root = new GameObject("scene", typeof(RectTransform));
		readonly Dictionary<Type, Component> _shared = new Dictionary<Type, Component>();

		public ShopScene() { _root.SetActive(false); }

		public T Get<T>() where T : Component => (T)Shared(typeof(T));

		/// <summary>A new object of its own (not shared), filled.</summary>
		public T Add<T>() where T : Component => (T)Create(typeof(T), 0);

		public void Load() => _root.SetActive(true);

		Component Shared(Type type)
		{
			if (!_shared.TryGetValue(type, out var c))
			{
				c = Create(type, 0, share: true);
			}
			return c;
		}

		static bool IsSingleton(Type type) =>
			type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.PropertyType == type ||
			type.GetField("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.FieldType == type;

		Component Create(Type type, int depth, bool share = false)
		{
			var go = new GameObject(type.Name, typeof(RectTransform));
			go.SetActive(false);
			go.transform.SetParent(_root.transform, false);
			var c = type == typeof(RectTransform) || type == typeof(Transform) ? go.transform : go.AddComponent(type);
			if (share) _shared[type] = c;
			if (!(type.Namespace ?? "").StartsWith("UnityEngine") && !(type.Namespace ?? "").StartsWith("TMPro")) Fill(c, depth + 1);
			go.SetActive(true);
			return c;
		}

		void Fill(object target, int depth)
		{
			for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(target) != null && !f.FieldType.IsValueType) continue;
				var v = Value(f.FieldType, depth);
				if (v != null) f.SetValue(target, v);
			}
		}

		object Value(Type type, int depth)
		{
			if (type == typeof(string)) return "";
			if (type == typeof(GameObject)) { var go = new GameObject("object", typeof(RectTransform)); go.transform.SetParent(_root.transform, false); return go; }
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type == typeof(Component) || type == typeof(MonoBehaviour) || type == typeof(Behaviour)) return null;
				if (_shared.TryGetValue(type, out var shared)) return shared;
				if (IsSingleton(type)) return Shared(type);
				return depth > MaxDepth ? null : Create(type, depth);
			}
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type == typeof(AnimationCurve)) return new AnimationCurve(new Keyframe(0, 100000), new Keyframe(1, 100000));
			if (type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var o = Activator.CreateInstance(type);
				if (depth <= MaxDepth) Fill(o, depth + 1);
				return o;
			}
			return null;
		}
	}

	/// <summary>Jobs 13, 18, 19, 20 and the revive of 11: helmets, store purchases, rewarded ads, crowns sinks.</summary>
	public class PurchasesAdsShopTests : GameTest
	{
		readonly ShopScene _scene = new ShopScene();

		public PurchasesAdsShopTests()
		{
			ForgetCachedSaveData();
			LocalStore.Reset();
		}

		public override void Dispose()
		{
			base.Dispose();
			ForgetCachedSaveData();
			LocalStore.Reset();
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
			SetPrivate(shop, "_shopItemPrefab", _scene.Add<ShopItem>());
			_scene.Get<UIController>();
			_scene.Get<ResourcesSpawner>();
			_scene.Get<Purchaser>();
			_scene.Load();
			Frames(2);
		}

		[Fact]
		public void StoreProductsAskedForFailUnpaidGrantNothingAndCloseTheProcessingOverlay()
		{
			var packs = LoadPremiumPackManager();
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
				Frames(60);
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
	}
}
