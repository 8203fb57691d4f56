/*
 * Drives whole runs of the game in a scene that MainScene builds, adding the controllers, managers
 * and prefabs and filling their references before the first frame. Tests feed input through
 * simulated touches and keys, and send OnCollisionEnter2D and OnTriggerEnter2D messages with
 * hand-built contacts to reproduce what the physics engine reports. Helpers such as StartRun, Tap,
 * Walk, Land and CastAndUse chain these into game actions and advance frames between them. The run
 * keeps its state in static fields, so ForgetStatics resets them both when a test object is built
 * and when it is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Enviroment;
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
		/// <summary>
		/// xUnit builds a new instance for each test, so resetting here keeps any test from
		/// starting with statics another test left behind.
		/// </summary>
		public GameplayTests()
		{
			ForgetStatics();
			// Sounds are switched off in the saved settings for every test.
			GameData.Settings.IsSoundsTurnedOff = true;
		}

		public override void Dispose()
		{
			base.Dispose();
			// Reset again after the scene is torn down, so values left by this run don't reach the
			// next test.
			ForgetStatics();
		}

		/// <summary>The run keeps its state in statics: drop them.</summary>
		static void ForgetStatics()
		{
			// Each line puts one static back to where a fresh run starts: Summerland as the world,
			// zero combo, points and coins, no run started, the Go button inactive and no monsters
			// listed.
			LevelController.CurrentWorldName.Value = WorldName.Summerland;
			Combo.Points.Value = 0;
			GameController.isGameStarted = false;
			GameController.Points = 0;
			GameController.Coins = 0;
			GameController.IsGoButtonActive = false;
			SpawnController.AllMonsters.Clear();
		}

		// ---------- the scene ----------

		static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

		/// <summary>The main scene's run objects: game, UI and level controllers, camera, tower, pools and managers.</summary>
		sealed class MainScene
		{
			public readonly Scene Scene = new Scene();
			public GameController Game;
			public UIController UI;
			public LevelController Level;
			public CameraScript Camera;
			public HeroTower Tower;
			public ChestScript ChestPrefab;

			public MainScene(string heroId = "knight_armor")
			{
				// Each Add names an object and lists the components its script needs beside it,
				// such as the UI's AudioSource or the camera's Camera and CameraShake.
				Game = Scene.Add<GameController>("GameController");
				UI = Scene.Add<UIController>("UI", typeof(AudioSource));
				Level = Scene.Add<LevelController>("LevelController");
				Camera = Scene.Add<CameraScript>("Camera", typeof(Camera), typeof(CameraShake));
				Tower = Scene.Add<HeroTower>("HeroTower");
				// The tower is parented under a DayNightSpritesController object, keeping its
				// local position.
				Tower.transform.SetParent(Scene.Add<DayNightSpritesController>("TowerHolder").transform, false);
				Scene.Add<ItemsManager>("ItemsManager");
				Scene.Add<InputManager>("InputManager");
				Scene.Add<CoroutinesHolder>("CoroutinesHolder");
				Scene.Add<SpeechControllerScript>("SpeechControllerScript");
				Scene.Add<MusicScript>("Music", typeof(AudioSource));
				Scene.Add<UiAudioManager>("UiAudio", typeof(AudioSource));
				Scene.Add<CoinPullScript>("CoinPullScript");
				Scene.Add<ParticlesManager>("ParticlesManager");
				Scene.Add<WeaponPalette>("WeaponPalette");
				Scene.Add<HeartsPanel>("HeartsPanel");
				Scene.Add<RoundProgressView>("RoundProgressView");
				Scene.Add<TeleportActivationBar>("TeleportActivationBar");
				// A timeout of 3600, far longer than any run here lasts.
				Scene.Add<Assets.Scripts.Player.Followers.FollowersManager>("FollowersManager").PrincessStealTimeout = 3600f;
				var combo = Scene.Add<Combo>("Combo", typeof(TextLocalizator), typeof(TMPro.TextMeshProUGUI), typeof(Animator));
				SetField(combo, "_displayTime", 1f);

				// The hero is unlocked, selected and marked as used before the scene loads, so the
				// hero the run spawns is this one.
				GameData.Characters.Unlock(heroId);
				GameData.Characters.SelectedCharacterId = heroId;
				GameData.Characters.Use(heroId);

				// One chest prefab serves as both the tower chest and the gift chest.
				ChestPrefab = Scene.Prefab<ChestScript>("Chest", typeof(Animator), typeof(BoxCollider2D));
				Game.TowerChestPref = ChestPrefab;
				Game.GiftTowerChestPref = ChestPrefab;
				// Ten phase borders, 20 apart, from 20 to 200; a chest and a scroll every 10
				// points, third-plan objects only at 1000.
				Game.PhaseBorders = new[] { 20, 40, 60, 80, 100, 120, 140, 160, 180, 200 };
				Game.PointsToChest = 10;
				Game.PointsToScroll = 10;
				Game.PointsToThirdPlanObj = 1000;
				Game.Exclam = Scene.Prefab<ExclamScript>("Exclam");
				Game.BigEyes = Scene.Prefab("BigEyes");

				var blockPrefab = Scene.Prefab<TowerBlock>("TowerBlock", typeof(Animator));
				// The connection point sits 1.9 above the block's origin; both Blocks entries are
				// this same prefab.
				blockPrefab.Connection = new GameObject("Connection");
				blockPrefab.Connection.transform.SetParent(blockPrefab.transform, false);
				blockPrefab.Connection.transform.localPosition = new Vector3(0f, 1.9f, 0f);
				Tower.Blocks = new[] { blockPrefab, blockPrefab };
				Tower.TowerCode = new[] { 0, 1, 1, 1, 1, 1, 1 };
				Tower.Tower = new List<TowerBlock>();
				Level.ThirdPlanIslands = new[] { Scene.Prefab<MountainScript>("Island") };

				var block = Scene.Add<LevelBlock>("Block0");
				Level.LevelBlocksList = new[] { block };
				Level.Speed = 0f;

				var coin = Scene.Prefab<CoinScript>("Coin", typeof(Rigidbody2D), typeof(Animator));
				// The coin prefab waits inactive, lives 0.5 and serves as both the small and the
				// big coin.
				coin.gameObject.SetActive(false);
				coin.LifeTime = 0.5f;
				var coins = FindShared<CoinPullScript>();
				SetField(coins, "_smallCoinPref", coin);
				SetField(coins, "_bigCoinPref", coin);

				// The four main controllers are filled first, the UI one level deeper (3) than the
				// rest (2); then every MonoBehaviour found under the root at that point is filled
				// with 1.
				foreach (var c in new Component[] { Game, UI, Level, Tower })
				{
					Scene.Fill(c, c == UI ? 3 : 2);
				}
				// The filled revive point is cleared again, so the first block has none.
				block.RevivePoint = null;
				var gameOver = Field<GameOverScreen>(UI, "_gameOverScreen");
				// The revive offer stays available for 5 seconds.
				SetField(Field<object>(gameOver, "_reviveOffer"), "_availableTime", 5f);
				foreach (var c in Scene.Root.GetComponentsInChildren<MonoBehaviour>(true).ToArray())
				{
					Scene.Fill(c, 1);
				}
				(Field<GameObject>(FindShared<RoundProgressView>(), "_hero")).AddComponent<UnityEngine.UI.Image>();
			}

			/// <summary>
			/// Read from the static PlayerCharacter each time, so after a restart it returns the
			/// new hero.
			/// </summary>
			public CharacterController Hero => GameController.PlayerCharacter;

			/// <summary>The first level block's checkpoint, far ahead: the run stays on it.</summary>
			public void FarCheckPoint() => Level.LevelBlocksList[0].CheckPoint.transform.position = new Vector3(1000f, 0f, 0f);

			public void Start()
			{
				// The checkpoint is moved after Load but before any frame runs, so the first
				// frames already see it far ahead.
				Scene.Load();
				FarCheckPoint();
				Frames(2);
			}

			/// <summary>
			/// Single throws unless exactly one such component exists under the root, inactive ones
			/// included.
			/// </summary>
			T FindShared<T>() where T : Component => Scene.Root.GetComponentsInChildren<T>(true).Single();
		}

		/// <summary>Runs the main scene's start and a first tap that starts the run.</summary>
		MainScene StartRun(string heroId = "knight_armor")
		{
			if (GameSettings.GameSessionsAmount == 0) GameSettings.GameSessionsAmount = 1; // not the first start: no intro tutorial
			// The stored next intro time is put a day ahead.
			Assets.Scripts.Services.PlayerPrefs.SetString("NextIntroTime", DateTime.Now.AddDays(1).ToString());
			var main = new MainScene(heroId);
			main.Start();
			// These flags are set after Start, once the scene's own start-up has run.
			main.Game.IsIntroPlayed = true;
			main.UI.IsUiActive = true;
			GameController.IsGoButtonActive = true;
			// One Began touch held for one frame is the tap that starts the run; clearing it keeps
			// later frames from seeing it again.
			Input.SimulateTouch(new Touch { phase = TouchPhase.Began, position = new Vector2(10, 10) });
			Frames(1);
			Input.ClearTouches();
			return main;
		}

		/// <summary>A monster standing in the run, as the spawner leaves it: body, flash, blood particles and a helmet.</summary>
		static Monster MakeMonster(float hitPoints, Vector3 position)
		{
			// The object starts inactive, so the Monster added below does not wake before its
			// fields are set.
			var go = new GameObject("Ork", typeof(Rigidbody2D), typeof(Animator), typeof(BoxCollider2D), typeof(AudioSource), typeof(SpriteRenderer));
			go.SetActive(false);
			go.layer = 9;
			go.transform.position = position;
			var monster = go.AddComponent<Monster>();
			monster.HitPoints = hitPoints;
			monster.Series = new float[0];
			monster.Flash = new GameObject("Flash", typeof(Animator));
			monster.Flash.transform.SetParent(go.transform, false);
			monster.WhiteBloodParticles = new GameObject("WhiteBlood").AddComponent<ParticleSystem>();
			monster.WhiteBloodParticles.transform.SetParent(go.transform, false);
			monster.Helm = new GameObject("Helm", typeof(Rigidbody2D), typeof(BoxCollider2D)).AddComponent<HelmScript>();
			monster.Helm.transform.SetParent(go.transform, false);
			SetField(monster, "_spriteRenderer", go.GetComponent<SpriteRenderer>());
			var spawned = UnityEngine.Object.Instantiate(monster); // as the spawner makes them
			// The template stays inactive; only the clone is activated and returned.
			spawned.gameObject.SetActive(true);
			return spawned;
		}

		/// <summary>What the physics engine tells both bodies when the hero runs into <paramref name="other"/> from the left.</summary>
		static void Collide(CharacterController hero, Component other)
		{
			var heroCollider = hero.GetComponent<Collider2D>();
			var otherCollider = other.GetComponent<Collider2D>();
			// Both messages use the other object's position as the contact point; the normal
			// points right for the object hit and left for the hero, two sides of one contact.
			var point = (Vector2)other.transform.position;
			other.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(heroCollider, new ContactPoint2D(point, Vector2.right)));
			hero.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(otherCollider, new ContactPoint2D(point, Vector2.left)));
		}

		/// <summary>What the physics engine tells <paramref name="trigger"/> when a monster of <paramref name="hitPoints"/> comes into it.</summary>
		static Monster MonsterEnters(Component trigger, float hitPoints)
		{
			// The monster is placed one unit right of the trigger and given a frame to start
			// before the trigger message.
			var monster = MakeMonster(hitPoints, trigger.transform.position + Vector3.right);
			Frames(1);
			trigger.gameObject.SendMessage("OnTriggerEnter2D", monster.GetComponent<Collider2D>());
			return monster;
		}

		static void Tap()
		{
			// Two frames in all, one with the touch Began and one with it Ended, each cleared
			// afterwards so no touch is seen on two frames.
			Input.SimulateTouch(new Touch { phase = TouchPhase.Began, position = new Vector2(10, 10) });
			Frames(1);
			Input.ClearTouches();
			Input.SimulateTouch(new Touch { phase = TouchPhase.Ended, position = new Vector2(10, 10) });
			Frames(1);
			Input.ClearTouches();
		}

		/// <summary>The hero lands on the floor.</summary>
		static void Land(CharacterController hero)
		{
			// A layer 8 floor one unit below the hero; the contact sits at the hero's position
			// with its normal pointing up.
			var floor = new GameObject("Floor", typeof(BoxCollider2D)) { layer = 8 };
			floor.transform.position = hero.transform.position - new Vector3(0f, 1f, 0f);
			hero.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(floor.GetComponent<Collider2D>(), new ContactPoint2D(hero.transform.position, Vector2.up)));
		}

		static ChestScript OpenChest(MainScene main)
		{
			// The chest is spawned one unit right of the hero and collided with at once, which
			// opens it.
			var chest = UnityEngine.Object.Instantiate(main.ChestPrefab, main.Hero.transform.position + Vector3.right, Quaternion.identity);
			Collide(main.Hero, chest);
			return chest;
		}

		// ---------- tests ----------

		[Fact]
		public void StartUpUnlocksTheBaseHelmetMigratesAnOlderSaveRestoresEnergyByTimeAndShowsTheStartMenu()
		{
			// Not a first start, and the intro is a day away, as in StartRun.
			GameSettings.GameSessionsAmount = 1;
			Assets.Scripts.Services.PlayerPrefs.SetString("NextIntroTime", DateTime.Now.AddDays(1).ToString());
			GameData.GameVersion = "1.2.0"; // saved by a version before the highscore check
			// A highscore of 9999 saved under the older version; start-up is expected to reset it
			// to 0.
			GameData.SetWorldHighscore(WorldName.Summerland, 9999);
			GameData.Resources.Energy.Value = 1;
			// With P the restore period, the next point was due P + 200 s ago: one point comes
			// then and one a period later, 200 s ago, giving 1 + 2 = 3; the next one falls due P -
			// 200 s from now.
			GameData.Resources.NextEnergyRestoreTime = DateTime.Now.AddSeconds(-GameSettings.EnergyRestorePeriod - 200);
			GameSettings.IsLocalSocialAutoAuthenticationRequired = true; // a player signed in to the native leaderboards before
			Social.Active = new UnityEngine.SocialPlatforms.Local(); // signed out at start-up
			// The chosen hero is CharactersList[2], not the base one, yet the base helmet must end
			// up unlocked.
			var main = new MainScene(GameSettings.CharactersList[2].Id);
			// Added after the constructor's fill pass, so it is filled on its own.
			main.Scene.Add<WillHero.VersionHandler>("VersionHandler");
			main.Scene.Fill(main.Scene.Get<WillHero.VersionHandler>());

			main.Start();

			Assert.True(GameData.Characters.IsUnlocked(GameSettings.CharactersList[0].Id, false));
			Assert.Equal(0, GameData.GetWorldHighscore(WorldName.Summerland));
			Assert.False(Social.localUser.authenticated); // the reset score is not reported: no sign-in is asked to report it
			// The saved version is brought up to the running one.
			Assert.Equal(Application.version, GameData.GameVersion);
			Assert.Equal(3, (int)GameData.Resources.Energy);
			GameController.UpdateEnergy(); // the time away is counted once: the next point comes in what is left of a period
			Assert.Equal(3, (int)GameData.Resources.Energy);
			// P - 200 seconds, give or take 5 for the time the test itself takes.
			Assert.InRange((GameData.Resources.NextEnergyRestoreTime.Value - DateTime.Now).TotalSeconds, GameSettings.EnergyRestorePeriod - 205, GameSettings.EnergyRestorePeriod - 195);
			Assert.True(main.UI.TapText.gameObject.activeSelf);
		}

		[Fact]
		public void TheBackButtonOpensTheQuitDialogAndASecondPressClosesIt()
		{
			GameSettings.GameSessionsAmount = 1;
			Assets.Scripts.Services.PlayerPrefs.SetString("NextIntroTime", DateTime.Now.AddDays(1).ToString());
			var main = new MainScene();
			main.Start();
			var quitDialog = main.UI.QuitDialog;
			// The game controller's own back-button handler, read from its private field.
			var gameHandler = Field<BackButtonHandler>(main.Game, "_backButtonHandler");
			foreach (var handler in main.Scene.Root.GetComponentsInChildren<BackButtonHandler>())
				handler.enabled = handler == gameHandler; // the other screens' handlers wait on hidden screens

			// One Escape press and one frame open the quit dialog.
			Input.SimulateKeyDown(KeyCode.Escape);
			Frames(1);
			Assert.True(quitDialog.gameObject.activeSelf);

			Input.SimulateKeyDown(KeyCode.Escape);
			// The second press gets 60 frames to close it.
			Frames(60);
			Assert.False(quitDialog.gameObject.activeSelf);
		}

		[Fact]
		public void ATapStartsTheRun()
		{
			var main = StartRun();

			Assert.True(GameController.isGameStarted);
			Assert.True(main.Game.TowerJump);
			// On a save with no sessions StartRun sets the count to 1, so the run the tap starts
			// makes it 2.
			Assert.Equal(2, GameSettings.GameSessionsAmount);
			Assert.False(main.UI.TapText.gameObject.activeSelf);
			Assert.NotNull(main.Hero);
		}

		[Fact]
		public void ADashIntoAMonsterDamagesItAndAKillAppliesTheWornHelmetsDeathEffectAndCountsInTheCombo()
		{
			var main = StartRun("santa_armor");
			var hero = main.Hero;
			while (hero.GetActiveWeapon().Type != WeaponType.Sword) OpenChest(main);
			// Two hit points, one unit ahead of the hero.
			var monster = MakeMonster(2f, hero.transform.position + new Vector3(1f, 0f, 0f));
			var helm = monster.Helm;
			Frames(1);

			// The tap makes the hero dash.
			Tap();
			Assert.True(hero.IsDashing);
			Collide(hero, monster);
			// One dash hit takes one of the two hit points.
			Assert.Equal(1f, monster.HitPoints);
			Assert.False(hero.IsDashing); // bumped back
			Assert.Null(helm.transform.parent); // knocked off at the last hit point
			Frames(1);
			Assert.True(hero.GetComponent<Rigidbody2D>().velocity.x < 0f); // thrown back off the monster

			// Ten frames pass before the next dash.
			Frames(10);
			Tap();
			Collide(hero, monster);
			Assert.True(monster.IsDead);
			// The santa_armor helmet gives a GiftDeathEffect, which turns the dead monster into
			// the gift_box sprite.
			Assert.NotNull(monster.GetComponent<GiftDeathEffect>());
			Assert.True(monster.IsDisappeared);
			Assert.Equal("gift_box", monster.SpriteRenderer.sprite.name);
			Assert.Equal(1, Combo.Points.Value);

			// A second kill ten frames later raises the combo to 2.
			var second = MakeMonster(1f, hero.transform.position + new Vector3(1f, 0f, 0f));
			Frames(10);
			Tap();
			Collide(hero, second);
			Assert.True(second.IsDead);
			Assert.Equal(2, Combo.Points.Value);
		}

		[Fact]
		public void ABoulderLosesOneHitPointPerCollisionAndASheepWithoutAFlashDiesUnderAMonster()
		{
			var main = StartRun();
			var heroCollider = main.Hero.GetComponent<Collider2D>();
			var boulder = Part<BoulderScript>(main.Scene.Root.transform, "Boulder", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(AudioSource), typeof(Rigidbody2D));
			// Three hit points.
			SetField(boulder, "_hitPoints", 3);
			main.Scene.Fill(boulder, 1);
			var sheep = Part<SheepScript>(main.Scene.Root.transform, "Sheep", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(AudioSource), typeof(Animator));
			Frames(1);

			// the hero jumps into the boulder from below: one collision, two contact points
			var p = (Vector2)boulder.transform.position;
			// Two contact points in one collision take the hit points from 3 to 2: one per
			// collision, not per contact.
			boulder.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(heroCollider, new ContactPoint2D(p - Vector2.right * 0.3f, Vector2.up), new ContactPoint2D(p + Vector2.right * 0.3f, Vector2.up)));
			Assert.Equal(2, Field<int>(boulder, "_hitPoints"));
			// With hit points left, the solid part stays active.
			Assert.True(Field<GameObject>(boulder, "_solid").activeSelf);

			// a monster lands on the sheep
			var ork = MakeMonster(1f, sheep.transform.position + Vector3.up);
			// The normal points down, the ork pressing from above; the sheep has no Flash
			// assigned.
			sheep.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(ork.GetComponent<Collider2D>(), new ContactPoint2D(sheep.transform.position, new Vector2(0f, -1f))));
			Assert.True(sheep.IsDead);
			// Once dead, the sheep's collider becomes a trigger.
			Assert.True(sheep.GetComponent<BoxCollider2D>().isTrigger);
		}

		[Fact]
		public void PointsAndCoinsRiseInARun()
		{
			var main = StartRun();
			var hero = main.Hero;

			// The hero is moved 20 units forward and landed; the run turns that distance into 5
			// points, which the score script shows too.
			hero.transform.position += new Vector3(20f, 0f, 0f);
			Land(hero);
			Frames(10);
			Assert.Equal(5, (int)GameController.Points);
			Assert.Equal(5, main.Game.ScoreScript.Score);

			// Two coins of 5 each, so opening one chest adds 10.
			SetField(main.ChestPrefab, "_coinsNum", 2);
			SetField(main.ChestPrefab, "_coinValue", 5);
			var coins = (int)GameController.Coins;
			OpenChest(main);
			Frames(60); // the chest's coins fly for 1.8 s
			Assert.Equal(coins + 10, (int)GameController.Coins);
			// The coin counter text shows the same sum.
			Assert.Equal((coins + 10).ToString(), main.UI.CoinCounter.text);
		}

		[Fact]
		public void ABirdFliesOffFromTheHero_ABalloonTopSqueezesUnderEachLanding_AndThePiggyCoinStaysAboveTheHero()
		{
			var main = StartRun("piggy_bank_armor");
			var hero = main.Hero;
			var heroCollider = hero.GetComponent<Collider2D>();
			var bird = Part<BirdScript>(main.Scene.Root.transform, "Bird", typeof(BoxCollider2D));
			main.Scene.Fill(bird, 1);
			var top = Part<BaloonTopScript>(main.Scene.Root.transform, "BalloonTop", typeof(Animator), typeof(BoxCollider2D));
			var piggy = main.Scene.Prefab<PiggyCoinEffectScript>("PiggyCoin", typeof(SpriteRenderer));
			main.Scene.Fill(piggy, 1);
			// The piggy coin falls with acceleration 20.
			piggy.Acceleration = 20f;
			// The EffectController on the hero is given the piggy prefab, and its spawned copy is
			// what the checks below follow.
			var effects = hero.gameObject.AddComponent<EffectController>();
			effects.Player = hero;
			effects.PiggyCoin = piggy;
			Frames(1);

			// The hero enters the bird's trigger.
			bird.gameObject.SendMessage("OnTriggerEnter2D", heroCollider);
			Frames(10);
			Assert.True(bird.transform.position.y > 1f); // flies up

			var landing = new Collision2D(heroCollider, new ContactPoint2D(top.transform.position, new Vector2(0f, -1f)));
			// Land, leave, wait five frames, land again: the animator must be in Squeeze after the
			// second landing too.
			top.SendMessage("OnCollisionEnter2D", landing);
			top.SendMessage("OnCollisionExit2D", landing);
			Frames(5); // unsqueezes
			top.SendMessage("OnCollisionEnter2D", landing);
			Frames(5);
			Assert.Equal(Animator.StringToHash("Squeeze"), top.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash);

			// Exactly one coin besides the prefab exists: the one spawned above the hero.
			var coin = UnityEngine.Object.FindObjectsOfType<PiggyCoinEffectScript>().Single(c => c != piggy);
			// 0.6 above the hero, compared to 2 decimal places.
			Assert.Equal(hero.transform.position.y + 0.6f, coin.transform.position.y, 2); // fell onto the hero
			var height = hero.transform.position.y;
			hero.Revive(); // back up on the island, standing
			Frames(60);
			// After 60 frames the hero stands more than one unit higher, and the coin is still 0.6
			// above him.
			Assert.True(hero.transform.position.y > height + 1f);
			Assert.Equal(hero.transform.position.y + 0.6f, coin.transform.position.y, 2);
		}

		/// <summary>The main scene's pools as it loads them: the death effects' pools from their creator, the knives' pool in the scene.</summary>
		static Component[] LoadPools()
		{
			var scene = new Scene();
			var rabbit = scene.Prefab<SheepScript>("Rabbit", typeof(Rigidbody2D), typeof(Animator), typeof(AudioSource), typeof(BoxCollider2D));
			var bubble = scene.Prefab<BloodScript>("Bubble", typeof(Rigidbody2D));
			rabbit.gameObject.SetActive(false); // pooled items wait hidden
			bubble.gameObject.SetActive(false);
			// The pool prefabs get their item prefabs; the bubble pool is sized 10, while the
			// rabbit pool keeps its own size, which the test expects to be 50.
			var rabbits = scene.Prefab<RabbitPullScript>("RabbitPull");
			var bubbles = scene.Prefab<BubblesPull>("BubblePull");
			SetField(rabbits, "Object", rabbit);
			SetField(bubbles, "Object", bubble);
			SetField(bubbles, "_pullSize", 10);
			// The creator holds the pool prefabs; afterwards BloodManagerScript's statics must
			// point at the pools it made.
			var creator = scene.Add<ObjectPullCreator>("ObjectPullCreator");
			SetField(creator, "_rabbitPullPref", rabbits);
			SetField(creator, "_bubblePullPref", bubbles);
			var knives = scene.Add<KnifesPull>("KnifesPull");
			SetField(knives, "_knife", scene.Prefab<ThrowingKnifeShellScript>("Knife", typeof(Rigidbody2D)));
			// The root is activated and given two frames, so the creator and the knife pool set up
			// their items.
			scene.Root.SetActive(true);
			Frames(2);
			// Two pools come from BloodManagerScript's statics, the third is the knife pool in
			// this scene.
			return new Component[] { BloodManagerScript.RabbitsPull, BloodManagerScript.BubblePull, knives };
		}

		[Fact]
		public void ThePoolsServeTheSceneLoadedAgain()
		{
			foreach (var pool in LoadPools()) UnityEngine.Object.Destroy(pool.transform.root.gameObject); // the scene goes, the pools' statics stay
			// Destroy takes effect at the end of the frame, so one frame passes before the second
			// load.
			Frames(1);
			var pools = LoadPools();

			// One item is spawned through each pool's static entry point, which must now reach the
			// new pools.
			RabbitPullScript.Spawn(1, Vector3.zero);
			BubblesPull.Spawn(1, Vector3.zero);
			KnifesPull.KnifeSpawn(1, Vector3.zero);
			foreach (var pool in pools)
			{
				var items = pool.transform.Cast<Transform>().Where(t => t != null).ToArray(); // the new items, none of the scene before
				// Bubbles hold 10 items and the other two 50 each, with at least one item active
				// from the spawn.
				Assert.Equal(pool is BubblesPull ? 10 : 50, items.Length);
				Assert.Contains(items, t => t.gameObject.activeSelf);
			}
		}

		/// <summary>The hero goes on by <paramref name="meters"/> and lands: the run counts the distance.</summary>
		static void Walk(CharacterController hero, float meters)
		{
			// Frames after landing equal the distance rounded up: 4 units give 4 frames, 60 give
			// 60.
			Frames(5); // pushes off and jumps
			hero.transform.position += new Vector3(meters, 0f, 0f);
			Land(hero);
			Frames(Mathf.CeilToInt(meters));
		}

		/// <summary>The hero runs through a scroll item of <paramref name="spell"/>, as the level holds one.</summary>
		static void PickUpScroll(MainScene main, Assets.Scripts.Player.Spells.SpellType spell)
		{
			// Tower level 1 and the spell acquired; the item is then built inactive so its fields
			// are set before it wakes.
			GameData.Tower.CurrentLevel.Value = 1;
			GameData.Tower.SetSpellAcquisitionState(spell, true);
			var item = Part<ScrollItem>(main.Scene.Root.transform, "ScrollItem", typeof(Animator), typeof(BoxCollider2D));
			item.gameObject.SetActive(false);
			SetField(item, "_spellType", spell);
			SetField(item, "_icon", Part<SpriteRenderer>(item, "Icon"));
			SetField(item, "_backgroundImage", Part<SpriteRenderer>(item, "Background"));
			item.gameObject.SetActive(true);
			Frames(1);
			// The hero enters the item's trigger.
			item.gameObject.SendMessage("OnTriggerEnter2D", main.Hero.GetComponent<Collider2D>());
		}

		/// <summary>A touch held while the spell is cast, then released: the spell is used.</summary>
		static void CastAndUse(Action whileCast = null)
		{
			// The touch is held for 20 frames while the spell is cast, whileCast runs with it
			// still held, then Ended lasts one frame.
			Input.SimulateTouch(new Touch { phase = TouchPhase.Began, position = new Vector2(10, 10) });
			Frames(20);
			whileCast?.Invoke();
			Input.SimulateTouch(new Touch { phase = TouchPhase.Ended, position = new Vector2(10, 10) });
			Frames(1);
			Input.ClearTouches();
		}

		[Fact]
		public void AScrollPickedUpIsCastAndItsEnergyRefills()
		{
			var main = StartRun();
			var hero = main.Hero;
			PickUpScroll(main, Assets.Scripts.Player.Spells.SpellType.MagicSword);
			// Picking up the MagicSword scroll puts a GreatSwordScroll under the hero, not yet
			// ready.
			var scroll = hero.GetComponentInChildren<GreatSwordScroll>();
			Assert.NotNull(scroll);
			Assert.False(scroll.IsReady);

			Walk(hero, 4f); // a point: energy counted, the scroll is ready
			Assert.True(scroll.IsReady);

			// hold the touch: the spell is cast; release: it is used and spends its energy
			var sword = Field<GameObject>(scroll, "_sword");
			// The sword is out while the touch is held.
			CastAndUse(() => Assert.True(sword.activeSelf));
			Assert.False(scroll.IsReady);
			// A 3 HP monster entering the blade's trigger loses hit points.
			Assert.True(MonsterEnters(sword.GetComponentInChildren<GreatSwordBladeTrigger>(), 3f).HitPoints < 3f);

			Walk(hero, 60f); // ten more points refill it
			Assert.True(scroll.IsReady);
		}

		[Fact]
		public void ASpellUsedAgainLastsItsFullTime()
		{
			var main = StartRun();
			var hero = main.Hero;
			PickUpScroll(main, Assets.Scripts.Player.Spells.SpellType.GreatHelm);
			var helm = hero.GetComponentInChildren<GreatHelm>();
			// The helm's collider object shows whether the helm is on.
			var helmCollider = Field<GameObject>(helm, "_collider");
			Walk(hero, 4f);
			CastAndUse();
			Walk(hero, 60f); // refilled within the helm's five seconds
			CastAndUse();
			Frames(75); // five seconds after the first use, 2.5 after the second
			Assert.True(helmCollider.activeSelf);
			// 90 more frames, 3 s at 30 a second, take the second use to 5.5 s, past its five, and
			// the collider is off.
			Frames(90);
			Assert.False(helmCollider.activeSelf);
		}

		[Fact]
		public void TheDiveKillsAMonsterInItsWayAndEndsOnLanding()
		{
			var main = StartRun();
			var hero = main.Hero;
			PickUpScroll(main, Assets.Scripts.Player.Spells.SpellType.Dive);
			var scroll = hero.GetComponentInChildren<DiveScroll>();
			Walk(hero, 4f);

			CastAndUse();
			var axes = Field<GameObject>(scroll, "_collider");
			// After the cast the axes' collider is on.
			Assert.True(axes.activeSelf);
			// A 2 HP monster one unit below the hero dies from a single trigger contact.
			var monster = MakeMonster(2f, hero.transform.position - Vector3.up);
			Frames(1);
			monster.gameObject.SendMessage("OnTriggerEnter2D", axes.GetComponent<Collider2D>());
			Assert.True(monster.IsDead);

			Land(hero); // the axes strike the ground and leave their ghosts
			Assert.False(axes.activeSelf);
			// Two ghost axes are left behind.
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<GhostAxeScript>().Length);
		}

		static void DeathZone(CharacterController hero)
		{
			// A layer 15 object entering the hero's trigger kills him.
			var zone = new GameObject("Deathzone", typeof(BoxCollider2D)) { layer = 15 };
			hero.gameObject.SendMessage("OnTriggerEnter2D", zone.GetComponent<Collider2D>());
		}

		[Fact]
		public void TheHerosDeathOffersARevive_ThenGameOverKeepsTheBestScore_AndARestartResetsTheRun()
		{
			GameSettings.GameSessionsAmount = 3; // past the revive unlock round
			var main = StartRun();
			// Phase 2 for the run.
			main.Game.Phase = 2;
			var hero = main.Hero;
			Walk(hero, 20f);
			var points = (int)GameController.Points;
			// The walk must have scored, so the later highscore check has something to keep.
			Assert.True(points > 0);

			DeathZone(hero);
			Assert.True(hero.IsDead);
			Frames(90); // slow motion, then the offer
			var gameOver = main.UI.GameOverScreen;
			var revive = Field<ReviveOffer>(gameOver, "_reviveOffer");
			Assert.True(revive.gameObject.activeSelf);
			// The run is stopped while the offer is shown.
			Assert.False(GameController.isGameStarted);

			(Field<UnityEngine.UI.Button>(revive, "_yesButton")).onClick.Invoke(); // the first revive is free
			// Accepting hides the offer, brings the hero back and restarts the run.
			Assert.False(revive.gameObject.activeSelf);
			Assert.False(hero.IsDead);
			Assert.True(GameController.isGameStarted);
			Frames(60);
			Assert.True(hero.gameObject.activeSelf);
			Frames(160); // invulnerable for five seconds after a revive

			// A second death within the run leads to game over within 150 frames, and the points
			// become Summerland's highscore.
			DeathZone(hero);
			Frames(150);
			Assert.True(main.Game.isGameOver);
			Assert.Equal(points, GameData.GetWorldHighscore(WorldName.Summerland));

			// Restart resets points to 0 and spawns a new hero; the highscore stays.
			Click(Field<ButtonComponent>(gameOver, "_restartButton"));
			Assert.False(main.Game.isGameOver);
			Assert.Equal(0, (int)GameController.Points);
			Assert.NotSame(hero, main.Hero);
			Assert.False(main.Hero.IsDead);
			Assert.Equal(points, GameData.GetWorldHighscore(WorldName.Summerland));
		}

		[Fact]
		public void TheVolcanoPortalTakesTheRunToVolcanoAndTheAdventuresPortalSpendsEnergyToStartTropics()
		{
			var main = StartRun();
			var hero = main.Hero;
			// A volcano block prefab with its own checkpoint becomes the only Volcano block; the
			// portal back is a bare prefab.
			var volcanoBlock = main.Scene.Prefab<LevelBlock>("VolcanoBlock");
			volcanoBlock.CheckPoint = new GameObject("CheckPoint");
			volcanoBlock.CheckPoint.transform.SetParent(volcanoBlock.transform, false);
			main.Scene.Fill(volcanoBlock, 1);
			SetField(main.Level, "_volcanoBlocks_1", new[] { volcanoBlock });
			SetField(main.Level, "_portalFromSummerlandPref", main.Scene.Prefab<PortalScript>("PortalBack", typeof(Animator), typeof(AudioSource)));
			var portal = Part<PortalScript>(main.Scene.Root.transform, "VolcanoPortal", typeof(Animator), typeof(AudioSource));
			SetField(portal, "_worldName", WorldName.Volcano);
			// Activation timeout 0.3.
			SetField(portal, "_activationTimout", 0.3f);
			Frames(1);

			// After 60 frames the world is Volcano, and after 30 more the hero is active and the
			// run going.
			portal.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
			Frames(60);
			Assert.Equal(WorldName.Volcano, LevelController.CurrentWorldName.Value);
			Frames(30);
			Assert.True(hero.gameObject.activeSelf);
			Assert.True(GameController.isGameStarted);

			// a new run at the adventures portal: the window it opens spends an energy to start Tropics
			LevelController.CurrentWorldName.Value = WorldName.Summerland;
			// Two energy for the Tropics start.
			GameData.Resources.Energy.Value = 2;
			var window = main.UI.AdventuresWindow;
			window.Show();
			Assert.Equal(0f, Time.timeScale); // the run waits
			Click(Field<ButtonComponent>(window, "_startTropics"));
			// Tropics costs one energy, the window closes, and the level records Tropics as the
			// teleport destination.
			Assert.Equal(1, (int)GameData.Resources.Energy);
			Assert.False(window.gameObject.activeSelf);
			Assert.False(GameController.isGameStarted); // teleporting
			Assert.Equal(WorldName.Tropics, Field<WorldName>(main.Level, "_teleportDestinationWorldName"));

			GameData.Resources.Energy.Value = 0; // no energy: it offers to restore some instead
			window.Show();
			Click(Field<ButtonComponent>(window, "_startGhostland"));
			// With 0 energy the window stays, its restore-energy window opens, and the destination
			// is still Tropics from the earlier click.
			Assert.True(window.gameObject.activeSelf);
			Assert.True((Field<Component>(window, "_restoreEnergyWindow")).gameObject.activeSelf);
			Assert.Equal(WorldName.Tropics, Field<WorldName>(main.Level, "_teleportDestinationWorldName"));
		}

		[Fact]
		public void ThePrincessReachedInARunIsSavedAsAFollowerWhoThenAttacksAMonster()
		{
			var main = StartRun();
			var bossPrefab = main.Level.BossBlockPref = main.Scene.Prefab<LevelBlock>("BossBlock");
			// ExitPoint and CheckPoint are one object, 20 units right of the boss block's origin;
			// its spawn lists are empty.
			bossPrefab.ExitPoint = bossPrefab.CheckPoint = new GameObject("ExitPoint");
			bossPrefab.ExitPoint.transform.SetParent(bossPrefab.transform, false);
			bossPrefab.ExitPoint.transform.localPosition = new Vector3(20f, 0f, 0f);
			bossPrefab.SpawnPointList = new MonsterSpawnPoint[0];
			bossPrefab.GoldSpawnPointList = new GoldSpawnPoint[0];
			SetField(bossPrefab, "_thirdPlanSpwanPoints", new List<GameObject>());
			main.Game.Phase = 2; // the first boss's phase: its island, then the princess's
			main.Level.IsBossTime = true;
			// The first BlockSet places the boss block, the second the princess's island at the
			// boss block's exit point.
			main.Level.BlockSet();
			var boss = main.Level.BossBlock;
			main.Level.BlockSet();
			var island = main.Level.CurrentBlock;
			Assert.Equal("PrincessRescue(Clone)", island.name);
			Assert.Equal(boss.ExitPoint.transform.position, island.transform.position);
			var hero = main.Hero;
			var trigger = island.GetComponentInChildren<PrincessTriggerScript>();
			Frames(1);

			// Reaching the trigger saves the princess as a follower, stops the run and hides the
			// trigger.
			trigger.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<Collider2D>());
			Assert.True(GameData.Followers.GetWasFollowerSaved(Assets.Scripts.Player.Followers.FollowerType.Princess));
			Assert.False(GameController.isGameStarted); // the run stops for the rescue
			Assert.False(trigger.gameObject.activeSelf);

			// Exactly one Princess must exist, and her attack takes a 2 HP monster to 1.
			main.Game.GameReset(); // the next run: the princess stands beside the hero
			var princess = UnityEngine.Object.FindObjectsOfType<Assets.Scripts.Player.Followers.Princess>().Single();
			Assert.Equal(1f, MonsterEnters(princess, 2f).HitPoints);
		}

		[Fact]
		public void TheChosenWizardShootsAtTheHerosDashAndHisShotHurtsAMonster()
		{
			// The wizard is saved and selected before the run so that he joins it.
			GameData.Followers.SetWasFollowerSaved(Assets.Scripts.Player.Followers.FollowerType.Wizard, true);
			GameData.Followers.SelectedFollowerType.Value = Assets.Scripts.Player.Followers.FollowerType.Wizard;
			StartRun();
			Frames(1);

			// The dash tap makes him fire exactly one shot, which takes a 2 HP monster to 1.
			Tap();
			var shot = UnityEngine.Object.FindObjectsOfType<Assets.Scripts.Player.Followers.WizardProjectile>().Single();
			Assert.Equal(1f, MonsterEnters(shot, 2f).HitPoints);

			// left behind, he dashes after the hero; his dash lasts its half second at 30 frames a second too
			var wizard = UnityEngine.Object.FindObjectsOfType<Assets.Scripts.Player.Followers.Wizard>().Single();
			var body = wizard.GetComponent<Rigidbody2D>();
			// Six units behind the hero, he moves right within a frame.
			wizard.transform.position = GameController.PlayerCharacter.transform.position - new Vector3(6f, 0f, 0f);
			Frames(1);
			Assert.True(body.velocity.x > 0f);
			wizard.transform.position += new Vector3(5f, 0f, 0f); // the dash carries him up to the hero
			// 20 frames, about 0.67 s at 30 a second, outlast the half-second dash, and his
			// horizontal speed is 0 again.
			Frames(20);
			Assert.Equal(0f, body.velocity.x);
		}

		[Fact]
		public void AFirstStartPlaysTheTutorialRunThenShowsTheIntroIslandAndTheStartMenu()
		{
			var main = new MainScene(); // no round played yet, no intro seen
			var end = Part<StartTrigger>(main.Scene.Root.transform, "StartTrigger", typeof(BoxCollider2D)); // at the tutorial run's end
			end.GameController = main.Game;
			main.Start();
			// With no round played, Start runs the tutorial.
			Assert.True(main.Game.IsTutorial);

			// The hero staying in the end trigger finishes the tutorial; 60 frames later the intro
			// island exists.
			end.gameObject.SendMessage("OnTriggerStay2D", main.Hero.GetComponent<Collider2D>());
			Frames(60);
			var island = main.Level.IntroBlock;
			Assert.Equal("PrincessIntro(Clone)", island.name);
			Frames(90); // the camera flies to the island and waits for a tap
			// The camera waits at the island for a tap.
			Assert.True(main.Game.IsIntroPause);

			Tap();
			Frames(90); // and back to the hero
			// Unity's == reports the destroyed island as null; the start menu is shown after it.
			Assert.True(island == null);
			Assert.True(Field<StartMenuScreen>(main.UI, "_startMenuScreen").gameObject.activeSelf);
		}

		[Fact]
		public void AnOpenedChestGivesOrImprovesAWeaponAndTheWeaponBarSwitchesIt()
		{
			var main = StartRun();
			var hero = main.Hero;
			var weapons = hero.GetComponentsInChildren<Weapon>(true);
			var sword = weapons.Single(w => w.Type == WeaponType.Sword);
			var lance = weapons.Single(w => w.Type == WeaponType.Lance);

			var chest = OpenChest(main);
			// The first chest gives some weapon at level 1, moves to layer 12, and GameData
			// records that a weapon was had.
			var taken = hero.GetActiveWeapon();
			Assert.NotEqual(WeaponType.None, taken.Type);
			Assert.Equal(1, taken.Level.Value);
			Assert.Equal(12, chest.gameObject.layer); // opened
			Assert.True(GameData.HadWeapon);

			// Up to 30 more chests, stopping once both sword and lance reach level 1.
			for (int i = 0; i < 30 && (sword.Level.Value == 0 || lance.Level.Value == 0); i++) OpenChest(main);
			Assert.True(sword.Level.Value >= 1 && lance.Level.Value >= 1);

			// The slot of the weapon not in hand is found by comparing its private _weapon
			// reference.
			var other = hero.GetActiveWeapon() == sword ? lance : sword;
			var slot = UnityEngine.Object.FindObjectsOfType<WeaponSlot>().Single(s => Field<object>(s, "_weapon") == other);
			var button = Field<UnityEngine.UI.Button>(slot, "_button");
			Assert.True(button.interactable);
			// Its button must be interactable; clicking makes that weapon the active one.
			button.onClick.Invoke();
			Assert.Same(other, hero.GetActiveWeapon());
			Assert.True(other.IsActive.Value);

			// another hero's death leaves this hero's weapons with him
			var stranger = UnityEngine.Object.Instantiate(GameSettings.CharactersList[1], hero.transform.position, Quaternion.identity);
			Frames(1);
			stranger.DeathAbove();
			Assert.True(Field<GameObject>(other, "_active").activeSelf);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<WastedWeapon>());
		}

		static T Part<T>(Component parent, string name, params Type[] others) where T : Component
		{
			// The extra components come with the GameObject and T is added last, so T finds them
			// when it wakes; parenting keeps the local position.
			var go = new GameObject(name, others);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		static ButtonComponent ButtonPart(Component parent, string name)
		{
			var button = Part<ButtonComponent>(parent, name, typeof(UnityEngine.UI.Button));
			// The ButtonComponent's _button is wired to the Button on the same object.
			SetField(button, "_button", button.GetComponent<UnityEngine.UI.Button>());
			return button;
		}


		/// <summary>The tower screen as the main scene holds it (inactive until opened): a block per tower level, each with its spell toggles.</summary>
		static TowerScreen MakeTowerScreen(MainScene main)
		{
			// Built inactive, so the screen and its blocks wake only when Show activates it.
			var go = new GameObject("TowerScreen");
			go.SetActive(false);
			var screen = go.AddComponent<TowerScreen>();
			SetField(screen, "_closeButton", ButtonPart(screen, "Close"));
			SetField(screen, "_upgradePowerButton", ButtonPart(screen, "UpgradePower"));
			SetField(screen, "_powerLabel", Part<TMPro.TextMeshProUGUI>(screen, "Power"));
			SetField(screen, "_powerPriceLabel", Part<TMPro.TextMeshProUGUI>(screen, "PowerPrice"));
			SetField(screen, "_scrollRect", Part<UnityEngine.UI.ScrollRect>(screen, "Scroll"));
			var container = new GameObject("Levels");
			container.transform.SetParent(go.transform, false);
			SetField(screen, "_levelBlocksContainer", container.transform);
			// One TowerLevelBlock for each level from 0 to MaxLevel - 1, each with 4 spell
			// toggles, icons and info buttons.
			for (int level = 0; level < GameData.Tower.MaxLevel; level++)
			{
				var block = Part<TowerLevelBlock>(container.transform, "Level" + level);
				SetField(block, "_level", level);
				SetField(block, "_buildButton", ButtonPart(block, "Build"));
				SetField(block, "_priceLabel", Part<TMPro.TextMeshProUGUI>(block, "Price"));
				SetField(block, "_spellToggles", Enumerable.Range(0, 4).Select(i => Part<ToggleComponent>(block, "Spell" + i, typeof(Animator))).ToArray());
				SetField(block, "_spellIcons", Enumerable.Range(0, 4).Select(i => Part<UnityEngine.UI.Image>(block, "Icon" + i)).ToArray());
				SetField(block, "_spellInfoButtons", Enumerable.Range(0, 4).Select(i => ButtonPart(block, "Info" + i)).ToArray());
			}
			return screen;
		}

		[Fact]
		public void BuildingATowerLevelTakesItsStarPriceAndRaisesTheLevelThenASpellIsChosenAndItsPowerUpgraded()
		{
			var main = new MainScene();
			main.Start();
			var screen = MakeTowerScreen(main);
			// 25 stars to spend.
			GameData.Resources.Stars.Value = 25;

			screen.Show();
			var blocks = screen.GetComponentsInChildren<TowerLevelBlock>(true);
			// Only the first level's build button is shown at first.
			Assert.True(blocks[0].BuildButton.gameObject.activeSelf);
			Assert.False(blocks[1].BuildButton.gameObject.activeSelf);

			// Building level 1 costs 10 stars, 25 to 15; it adds one block to the tower and shows
			// the next build button.
			Click(blocks[0].BuildButton);
			Assert.Equal(1, (int)GameData.Tower.CurrentLevel);
			Assert.Equal(15, (int)GameData.Resources.Stars);
			Assert.Single(main.Tower.Tower);
			Assert.True(blocks[1].BuildButton.gameObject.activeSelf);

			// the first spell of the level is free: chosen with its toggle
			var toggle = blocks[0].GetComponentInChildren<ToggleComponent>(true);
			((UnityEngine.EventSystems.IPointerClickHandler)toggle).OnPointerClick(null);
			// The first toggle of level 0 selects Dive and acquires it without spending stars.
			Assert.Equal(Assets.Scripts.Player.Spells.SpellType.Dive, GameData.Tower.SelectedSpellType.Value);
			Assert.True(GameData.Tower.GetSpellAcquisitionState(Assets.Scripts.Player.Spells.SpellType.Dive));

			// The power upgrade raises power to 2 for another 10 stars, 15 to 5.
			Click(Field<ButtonComponent>(screen, "_upgradePowerButton"));
			Assert.Equal(2, (int)GameData.Tower.Power);
			Assert.Equal(5, (int)GameData.Resources.Stars);

			// the next level costs 30 stars: not enough
			Click(blocks[1].BuildButton);
			// Level and stars are unchanged by the refused build.
			Assert.Equal(1, (int)GameData.Tower.CurrentLevel);
			Assert.Equal(5, (int)GameData.Resources.Stars);

			// a spell of an unbuilt level can't be chosen
			((UnityEngine.EventSystems.IPointerClickHandler)blocks[1].GetComponentInChildren<ToggleComponent>(true)).OnPointerClick(null);
			// The selection stays Dive.
			Assert.Equal(Assets.Scripts.Player.Spells.SpellType.Dive, GameData.Tower.SelectedSpellType.Value);
		}

		[Fact]
		public void DayNightControllerTintsARegisteredSprite()
		{
			var dayData = Make<DayData>();
			// Two day parts of 10 s each, white and then (0, 0, 0.5).
			JsonUtility.FromJsonOverwrite("{\"_dayPartDescriptions\":[{\"_spritesColor\":{\"r\":1,\"g\":1,\"b\":1,\"a\":1},\"_length\":10},{\"_spritesColor\":{\"r\":0,\"g\":0,\"b\":0.5,\"a\":1},\"_length\":10}]}", dayData);
			// Each part's four curves are replaced by Linear's straight line from (0, 0) to (1,
			// 1).
			foreach (var part in dayData.DayPartDescriptions)
				foreach (var curve in new[] { "_colorEffectCurve", "_particlesEffectCurve", "_trailEffectCurve", "_gradientOffset" })
					SetField(part, curve, Linear());
			var controller = new GameObject("DayNight");
			// Inactive while _dayData is set, so the controller wakes with it.
			controller.SetActive(false);
			SetField(controller.AddComponent<DayNightController>(), "_dayData", dayData);
			controller.SetActive(true);

			var tree = new GameObject("Tree");
			var sprite = tree.AddComponent<SpriteRenderer>();
			// This tree's sprite is the one that gets tinted.
			tree.AddComponent<DayNightSpritesController>();

			Frames(150, 0.1f); // 15 s: half way from day to night
			// Half way from (1, 1, 1) to (0, 0, 0.5): red is 1 - 0.5 = 0.5, blue 1 - 0.25 = 0.75.
			Assert.Equal(0.5f, sprite.color.r, 2);
			Assert.Equal(0.75f, sprite.color.b, 2);

			Frames(55, 0.1f); // 20.5 s: a new day
			// The two parts take 20 s, so at 20.5 s the cycle is back near white.
			Assert.True(sprite.color.r > 0.9f);
		}
	}
}
