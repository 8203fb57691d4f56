using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Enviroment;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.HeroTower;
using Assets.Scripts.Monsters.DeathEffects;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Tower;
using Assets.Scripts.UI.Weapons;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 3 to 11 and 30: the run itself, with the GameObjects set up as the main scene holds them.</summary>
	public class GameplayTests : GameTest
	{
		public GameplayTests()
		{
			ForgetStatics();
			GameData.Settings.IsSoundsTurnedOff = true;
		}

		public override void Dispose()
		{
			base.Dispose();
			ForgetStatics();
		}

		/// <summary>GameData keeps what it read from PlayerPrefs in static fields, the run keeps its state in statics: drop them.</summary>
		static void ForgetStatics()
		{
			var types = typeof(GameData).GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public).Concat(new[] { typeof(GameData) });
			foreach (var type in types)
			foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			{
				if (field.IsLiteral || field.FieldType.IsValueType || field.Name == "_instance") continue;
				var value = field.GetValue(null);
				if (value is IDictionary dictionary) dictionary.Clear();
				else if (value is IList list && !list.IsFixedSize) list.Clear();
				else if (!field.IsInitOnly && !(value is Array)) field.SetValue(null, null);
			}
			LevelController.CurrentWorldName.Value = WorldName.Summerland;
			Combo.Points.Value = 0;
			GameController.isGameStarted = false;
			GameController.Points = 0;
			GameController.Coins = 0;
			GameController.IsGoButtonActive = false;
			SpawnController.AllMonsters.Clear();
		}

		// ---------- the scene ----------

		/// <summary>Sets a field by name, public or serialized private, as the inspector does.</summary>
		static T Set<T>(T target, string field, object value)
		{
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return target; }
			}
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}

		static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

		static object Get(object target, string field)
		{
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f.GetValue(target);
			}
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}

		/// <summary>
		/// A scene under construction: objects are made under an inactive root (no Awake yet), their inspector fields filled
		/// with blank parts as the scene holds them, then the root is activated.
		/// </summary>
		sealed class Scene
		{
			public readonly GameObject Root = new GameObject("Scene");
			public readonly GameObject Prefabs = new GameObject("Prefabs");
			readonly Dictionary<Type, Component> _shared = new Dictionary<Type, Component>();

			public Scene()
			{
				Root.SetActive(false);
				Prefabs.SetActive(false);
			}

			/// <summary>A scene object holding <typeparamref name="T"/> (and the other components named), shared by every field of that type.</summary>
			public T Add<T>(string name = null, params Type[] others) where T : Component
			{
				var go = new GameObject(name ?? typeof(T).Name);
				go.transform.SetParent(Root.transform, false);
				foreach (var other in others) go.AddComponent(other);
				var c = go.AddComponent<T>();
				_shared[typeof(T)] = c;
				return c;
			}

			/// <summary>A prefab: held under an inactive root, it lives only once instantiated.</summary>
			public T Prefab<T>(string name = null, params Type[] others) where T : Component
			{
				var go = new GameObject(name ?? typeof(T).Name);
				go.transform.SetParent(Prefabs.transform, false);
				foreach (var other in others) go.AddComponent(other);
				return go.AddComponent<T>();
			}

			/// <summary>Fills every empty inspector field of the component (and of the parts it gets, to the given depth) with a blank part.</summary>
			public T Fill<T>(T component, int depth = 2) where T : Component
			{
				for (var type = component.GetType(); type != null && type.Assembly == component.GetType().Assembly || type != null && type.Assembly.GetName().Name == "Assets"; type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
					var value = f.GetValue(component);
					if (value is UnityEngine.Object o ? o : value != null) continue;
					var ft = f.FieldType;
					if (ft == typeof(GameObject))
					{
						var go = new GameObject(f.Name);
						go.transform.SetParent(component.transform, false);
						f.SetValue(component, go);
					}
					else if (ft == typeof(Transform) || ft == typeof(RectTransform))
					{
						var go = new GameObject(f.Name);
						go.transform.SetParent(component.transform, false);
						f.SetValue(component, go.transform);
					}
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
					{
						if (_shared.TryGetValue(ft, out var shared)) { f.SetValue(component, shared); continue; }
						var go = new GameObject(f.Name);
						go.transform.SetParent(component.transform, false);
						var part = go.AddComponent(ft);
						if (IsSingleton(ft)) _shared[ft] = part;
						f.SetValue(component, part);
						if (depth > 0) Fill(part, depth - 1);
					}
					else if (ft.IsArray) f.SetValue(component, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(component, Activator.CreateInstance(ft));
					else if (ft == typeof(string)) f.SetValue(component, "");
					else if (ft == typeof(AnimationCurve)) f.SetValue(component, Linear());
				}
				return component;
			}

			static bool IsSingleton(Type type)
			{
				for (var t = type; t != null; t = t.BaseType)
					if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(MonoSingleton<>)) return true;
				return type.GetField("Instance", BindingFlags.Static | BindingFlags.Public) != null;
			}

			public void Start()
			{
				Root.SetActive(true);
			}
		}

		/// <summary>A hero prefab as the characters list holds it: its weapons (none and a sword), flash, particles and trail.</summary>
		static CharacterController HeroPrefab(Scene scene, string id)
		{
			var hero = scene.Prefab<CharacterController>(id, typeof(Rigidbody2D), typeof(Animator), typeof(AudioSource), typeof(SpriteRenderer), typeof(BoxCollider2D));
			hero.gameObject.layer = 16;
			hero.Id = id;
			hero.VertForce = 600;
			hero.PushTime = 0.1f;
			hero.BumpTime = 0.1f;
			hero.FlyingFollowers = new List<FlyingFollower>();
			Set(hero, "_passiveSpells", new List<Scroll>());
			Set(hero, "_flashPrefab", new GameObject("Flash", typeof(Animator)));
			((GameObject)Get(hero, "_flashPrefab")).transform.SetParent(scene.Prefabs.transform, false);
			Set(hero, "_reviveLight", scene.Prefab<Transform>("ReviveLight").gameObject);
			hero.WhiteParticles = new GameObject("WhiteParticles").AddComponent<ParticleSystem>();
			hero.WhiteParticles.transform.SetParent(hero.transform, false);
			var trail = new GameObject("Trail").AddComponent<TrailRenderer>();
			trail.transform.SetParent(hero.transform, false);
			Set(hero, "_shortTrail", trail);

			var weapons = scene.Prefab<WeaponsController>("Weapons");
			var noWeapon = scene.Prefab<NoWeapon>("NoWeapon");
			var sword = scene.Prefab<Sword>("Sword", typeof(Animator), typeof(AudioSource), typeof(CircleCollider2D));
			foreach (Weapon weapon in new Weapon[] { noWeapon, sword })
			{
				foreach (var part in new[] { "_active", "_backpacked" })
				{
					var go = new GameObject(part);
					go.transform.SetParent(weapon.transform, false);
					Set(weapon, part, go);
				}
				Set(weapon, "_localizationKey", weapon.GetType().Name);
			}
			Set(sword, "_animator", sword.GetComponent<Animator>());
			Set(sword, "_collider", sword.GetComponent<CircleCollider2D>());
			Set(sword, "_sword", ((GameObject)Get(sword, "_active")));
			JsonUtility.FromJsonOverwrite("{\"_levelParameters\":[{\"_damage\":1,\"_animationName\":\"Hit1\",\"_swipeDuration\":0.1},{\"_damage\":2,\"_animationName\":\"Hit2\",\"_swipeDuration\":0.1}]}", sword);
			Set(weapons, "_availableWeapons", new List<Weapon> { noWeapon, sword });
			Set(hero, "_weaponsPrefab", weapons);
			return hero;
		}

		/// <summary>The main scene's run objects: game, UI and level controllers, camera, tower, pools and managers.</summary>
		sealed class MainScene
		{
			public readonly Scene Scene = new Scene();
			public GameController Game;
			public UIController UI;
			public LevelController Level;
			public CameraScript Camera;
			public HeroTower Tower;
			public CharacterController HeroPrefab;
			public ChestScript ChestPrefab;
			readonly List<CharacterController> _savedCharacters;

			public MainScene(string heroId = "knight_armor")
			{
				Game = Scene.Add<GameController>();
				UI = Scene.Add<UIController>("UI", typeof(AudioSource));
				Level = Scene.Add<LevelController>();
				Camera = Scene.Add<CameraScript>("Camera", typeof(Camera), typeof(CameraShake));
				Tower = Scene.Add<HeroTower>();
				Tower.transform.SetParent(Scene.Add<DayNightSpritesController>("TowerHolder").transform, false);
				Scene.Add<ItemsManager>();
				Scene.Add<InputManager>();
				Scene.Add<CoroutinesHolder>();
				Scene.Add<SpeechControllerScript>();
				Scene.Add<MusicScript>("Music", typeof(AudioSource));
				Scene.Add<UiAudioManager>("UiAudio", typeof(AudioSource));
				Scene.Add<CoinPullScript>();
				Scene.Add<ParticlesManager>();
				Scene.Add<WeaponPalette>();
				Scene.Add<HeartsPanel>();
				var combo = Scene.Add<Combo>("Combo", typeof(TextLocalizator), typeof(TMPro.TextMeshProUGUI), typeof(Animator));
				Set(combo, "_displayTime", 1f);

				HeroPrefab = HeroPrefab(Scene, heroId);
				_savedCharacters = GameSettings.CharactersList.ToList();
				var index = GameSettings.CharactersList.FindIndex(c => c.Id == heroId);
				GameSettings.CharactersList[index] = HeroPrefab;
				GameData.Characters.Unlock(heroId);
				GameData.Characters.SelectedCharacterId = heroId;
				GameData.Characters.Use(heroId);

				ChestPrefab = Scene.Prefab<ChestScript>("Chest", typeof(Animator), typeof(BoxCollider2D));
				Game.TowerChestPref = ChestPrefab;
				Game.GiftTowerChestPref = ChestPrefab;
				Game.PhaseBorders = new[] { 20, 40, 60, 80, 100, 120, 140, 160, 180, 200 };
				Game.PointsToChest = 10;
				Game.PointsToScroll = 10;
				Game.PointsToThirdPlanObj = 1000;
				Game.Exclam = Scene.Prefab<ExclamScript>("Exclam");
				Game.BigEyes = Scene.Prefab<Transform>("BigEyes").gameObject;

				var block = Scene.Add<LevelBlock>("Block0");
				Level.LevelBlocksList = new[] { block };
				Level.Speed = 0f;

				foreach (var c in new Component[] { Game, UI, Level, Tower })
				{
					Scene.Fill(c);
				}
				foreach (var c in Scene.Root.GetComponentsInChildren<MonoBehaviour>(true).ToArray())
				{
					Scene.Fill(c, 1);
				}
			}

			public CharacterController Hero => GameController.PlayerCharacter;

			public void Start()
			{
				Scene.Start();
				Frames(2);
			}

			public void Restore()
			{
				for (int i = 0; i < _savedCharacters.Count; i++) GameSettings.CharactersList[i] = _savedCharacters[i];
			}
		}

		/// <summary>Runs the main scene's start and a first tap that starts the run.</summary>
		MainScene StartRun(string heroId = "knight_armor")
		{
			GameSettings.GameSessionsAmount = 1;
			Assets.Scripts.Services.PlayerPrefs.SetString("NextIntroTime", DateTime.Now.AddDays(1).ToString());
			var main = new MainScene(heroId);
			_main = main;
			main.Start();
			main.Game.IsIntroPlayed = true;
			main.UI.IsUiActive = true;
			GameController.IsGoButtonActive = true;
			Input.SimulateTouch(new Touch { phase = TouchPhase.Began, position = new Vector2(10, 10) });
			Frames(1);
			Input.ClearTouches();
			return main;
		}

		MainScene _main;

		// ---------- tests ----------

		[Fact]
		public void DayNightControllerTintsARegisteredSprite()
		{
			var dayData = Make<DayData>();
			JsonUtility.FromJsonOverwrite("{\"_dayPartDescriptions\":[{\"_spritesColor\":{\"r\":1,\"g\":1,\"b\":1,\"a\":1},\"_length\":10},{\"_spritesColor\":{\"r\":0,\"g\":0,\"b\":0.5,\"a\":1},\"_length\":10}]}", dayData);
			foreach (var part in dayData.DayPartDescriptions)
				foreach (var curve in new[] { "_colorEffectCurve", "_particlesEffectCurve", "_trailEffectCurve", "_gradientOffset" })
					Set(part, curve, Linear());
			var controller = new GameObject("DayNight");
			controller.SetActive(false);
			Set(controller.AddComponent<DayNightController>(), "_dayData", dayData);
			controller.SetActive(true);

			var tree = new GameObject("Tree");
			var sprite = tree.AddComponent<SpriteRenderer>();
			tree.AddComponent<DayNightSpritesController>();

			Frames(150, 0.1f); // 15 s: half way from day to night
			Assert.Equal(0.5f, sprite.color.r, 2);
			Assert.Equal(0.75f, sprite.color.b, 2);

			Frames(55, 0.1f); // 20.5 s: a new day
			Assert.True(sprite.color.r > 0.9f);
		}
	}
}
