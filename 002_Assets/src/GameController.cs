using Analytics;
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Extentions.SecureTypes;
using Assets.Scripts.Game;
using Assets.Scripts.HeroTower;
using Assets.Scripts.Localization;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Services;
using Assets.Scripts.Services.ContentSharing;
using Assets.Scripts.Services.Facebook;
using Assets.Scripts.Services.ServerAPI;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using GameAnalyticsSDK;
using ServerSharedCode.Highscores;
using System;
using System.Linq;
using UnityEngine;
using WillHero.PushNotificationsSystem;
using PlayerPrefs = Assets.Scripts.Services.PlayerPrefs;

public class GameController : Assets.Scripts.Extentions.MonoSingleton<GameController>
{

    public float Version;

    public ItemsManager ItemsManager;
    public GirlScript Princess;
    public float PrincessStealTimeout;
    public static CharacterController PlayerCharacter;
    public static bool isGameStarted;

    //GameOver
    public bool isGameOver;
    public static SecureInt32 Points;

    public ScoreScript ScoreScript;
    public int Phase;
    public int[] PhaseBorders;

    public CameraScript CameraScript;
    public static SecureInt32 Coins;
    public int PointsToChest;
    public int PointsToScroll;
    public int PointsToThirdPlanObj;
    public int PointsToThirdPlanObjVolcano;

    private int _curPointsToThirdPlanObj;
    private int _curPointsToChest = 10;
    private int _curPointsToScroll = 100;

    public UIController UIController;
    public bool IsTutorial;
    public bool IsCameraInertionOn;
    public HeroTower HeroTower;
    public bool TowerJump;

    public static event Action<CharacterController> PlayerDashed;

    public static event Action Reset;


    [SerializeField]
    private NativeLeaderboards _nativeLeaderboards;

    //Intro parameters

    public bool IsIntroPlayed;
    public bool IsIntroPlaying;
    public bool IsIntroPause;
    public int IntroBlock;

    //Start journey parameters

    public int TestDriveCounter;
    public int FollowersTestDriveCounter;

    //No Blood
    public static bool IsNoBlood;

    //Exclam parameters

    public ExclamScript Exclam;
    public GameObject BigEyes;

    //Prefabs to spawn

    public GameObject TowerChestSpawn;
    public ChestScript GiftTowerChestPref;
    public ChestScript TowerChestPref;
    public ChestScript TowerChest;

    //Tutorial

    public GameObject TutorialSpawn;

    public LevelBlock LevelBlock_Tutorial;
    public LevelBlock LevelBlock_Tutorial_Pref;

    [SerializeField]
    private ShareLastMomentsWindow _shareLastMomentsWindow;

    private DateTime? _pauseTimer;

    [SerializeField]
    private Color _volcanoColor;
    public static Color VolcanoColorStatic;

    [SerializeField]
    private Color _defaultColor;
    public static Color DefaultColorStatic;

    [SerializeField]
    private float _piggyBankEarnedGoldMultiplier;

    [SerializeField]
    private string _piggyBankId;

    [SerializeField]
    private TutorialController _tutorialController;

    public TutorialController TutorialController
    {
        get { return _tutorialController; }
    }

    public static bool IsGamePaused
    {
        get; set;
    }

    protected override void Awake()
    {
        base.Awake();

        //Unlocking base character if necessary
        if (!GameData.Characters.IsUnlocked(GameSettings.CharactersList[0].Id, false))
        {
            GameData.Characters.Unlock(GameSettings.CharactersList[0].Id);
        }

        //Stopping test drive
        for (int i = 0; i < GameSettings.CharactersList.Count; i++)
        {
            if (GameData.Characters.IsUnlocked(GameSettings.CharactersList[i].Id, false) &&
                GameData.Characters.IsInUse(GameSettings.CharactersList[i].Id) &&
                GameData.Characters.IsTestDriveActive)
            {
                StopTestDrive();
            }
        }
        if (GameData.Followers.TestDriveFollowerType != null)
        {
            GameData.Followers.SelectedFollowerType.Value = null;
            GameData.Followers.TestDriveFollowerType = null;
        }

        Coins = GameData.Resources.Coins;

        //Subscribing to events

        SingletonResourcesAsset<Client>.Instance.ReceivedSetHighscoreResponse += OnReceivedSetHighscoreResponse;
        InputManager.TouchStarted += InputManagerOnTouchStarted;

        //Visual initialization

        _backButtonHandler.CloseMethod = UIController.QuitDialog.Show;

        GameData.Resources.Energy.Changed += EnergyOnChanged;

        RoundFinished += UpdateEnergy;
        UpdateEnergy();

        StatisticsTracker.Initialize();
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();

        SingletonResourcesAsset<Client>.Instance.ReceivedSetHighscoreResponse -= OnReceivedSetHighscoreResponse;
        InputManager.TouchStarted -= InputManagerOnTouchStarted;

        RoundFinished -= UpdateEnergy;
        GameData.Resources.Energy.Changed -= EnergyOnChanged;
    }

    //Initial functions
    private void Start()
    {
        if (PlayerPrefs.GetInt("Version", 0) < Version)
        {
            PlayerPrefs.SetFloat("Version", Version);

            GameSettings.IsRateButtonPressed = false;
        }

        LocalizationText.Initialize();
        if (GameSettings.GameSessionsAmount == 0
            && !PlayerPrefs.HasKey("NextIntroTime"))
        {
            IsTutorial = true;

            isGameStarted = true;

            GameAnalytics.NewDesignEvent("Tutorial_started");
            Flurry.Instance.LogEvent("Tutorial_started");
        }
        if (GameSettings.GameSessionsAmount > 4)
        {
            Phase = 1;
        }
        _nextBorder = PhaseBorders[Phase];

        Application.targetFrameRate = 60;

        UIController.BestScore.SetParams(new object[] { GameData.GetWorldHighscore((WorldName)LevelController.CurrentWorldName) });

        IsNoBlood = GameData.Settings.IsBloodTurnedOff;

        if (!FollowersManager.Instance.CheckFollowers())
        {
            IsIntroPlayed = true;
            UIController.ShowStartMenu();
        }

        VolcanoColorStatic = _volcanoColor;
        DefaultColorStatic = _defaultColor;

        SetHero();

        FollowersManager.Instance.ResetFollowers();
    }

    public static bool IsGoButtonActive
    {
        get; set;
    }

    private void InputManagerOnTouchStarted(GameObject[] touchedObjects)
    {

        if (IsGoButtonActive)
        {
            if (touchedObjects.Length == 0 || (GameData.TutorialStage == TutorialStage.TowerWatchNewSpell && touchedObjects.Length == 1 && _tutorialController.IsBlocker(touchedObjects[0])))
            {
                Go();
            }
        }
    }

    void Update()
    {
        if ((PlayerCharacter.Dist / 2) > (int) Points*2)
        {   
            if (!IsTutorial)
            {
                PlayerCharacter.UpdateScrollCooldown();
                LevelController.Instance.BlockCheck();
                PlayerDashed.SafeInvoke(PlayerCharacter);
                Points += 1;
                MusicScript.Instance.DistUpdate((int)Points);
                ScoreScript.Score = (int)Points;


                _curPointsToChest--;
                _curPointsToScroll--;
                

                if (_curPointsToChest == 0)
                {
                    LevelController.Instance.SpawnController.IsChestTime = true;
                    _curPointsToChest = PointsToChest;
                }
                if (_curPointsToScroll == 0)
                {
                    if ((int) GameData.Tower.CurrentLevel > 0 && GameData.Tower.GetRandomAvailableSpellData() != null)
                    {
                        LevelController.Instance.SpawnController.IsScrollTime = true;
                    }
                    _curPointsToScroll = PointsToScroll;
                }

                _curPointsToThirdPlanObj--;
                if (_curPointsToThirdPlanObj <= 0)
                {
                    
                    LevelController.Instance.ThirdPlanObjSet();
                    _curPointsToThirdPlanObj = (WorldName) LevelController.CurrentWorldName == WorldName.Volcano ? UnityEngine.Random.Range(25, PointsToThirdPlanObjVolcano) : PointsToThirdPlanObj;
                }
            }
        }
        if (Points > (SecureInt32)_nextBorder && Phase != PhaseBorders.Length)
        {
            if (Phase == 1)
            {
                if ((WorldName)LevelController.CurrentWorldName == WorldName.Summerland ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Tropics)
                {
                    LevelController.Instance.IsUnlockableTime = true;
                }
                UpdatePhase();
            }
            else if (Phase == 2)
            {
                if ((WorldName)LevelController.CurrentWorldName == WorldName.Summerland ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Tropics ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Ghostland)
                {
                    LevelController.Instance.IsBossTime = true;
                }
                else
                {
                    UpdatePhase();
                }

            }
            else if (Phase == 3)
            {
                if ((WorldName)LevelController.CurrentWorldName == WorldName.Summerland ||
                   (WorldName)LevelController.CurrentWorldName == WorldName.Tropics)
                {
                    LevelController.Instance.IsUnlockableTime = true;
                }
                UpdatePhase();
            }
            else if (Phase == 4)
            {
                if ((WorldName)LevelController.CurrentWorldName == WorldName.Summerland ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Tropics ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Ghostland)
                {
                    LevelController.Instance.IsBossTime = true;

                }
                else
                {
                    UpdatePhase();
                }

            }
            else if (Phase == 5)
            {
                if ((WorldName)LevelController.CurrentWorldName == WorldName.Summerland ||
                      (WorldName)LevelController.CurrentWorldName == WorldName.Tropics)
                {
                    LevelController.Instance.IsUnlockableTime = true;
                }
                UpdatePhase();
            }
            else if (Phase == 6)
            {
                if ((WorldName)LevelController.CurrentWorldName == WorldName.Summerland ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Tropics ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Ghostland)
                {
                    LevelController.Instance.IsBossTime = true;

                }
                else
                {
                    UpdatePhase();
                }

            }
            else if (Phase == 7)
            {
                if ((WorldName)LevelController.CurrentWorldName == WorldName.Summerland ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Tropics ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Ghostland)
                {
                    LevelController.Instance.IsBossTime = true;

                }
                else
                {
                    UpdatePhase();
                }

            }
            else if (Phase == 8)
            {
                if ((WorldName)LevelController.CurrentWorldName == WorldName.Summerland ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Tropics ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Ghostland)
                {
                    LevelController.Instance.IsBossTime = true;

                }
                else
                {
                    UpdatePhase();
                }

            }
            else if (Phase == 9)
            {
                if ((WorldName)LevelController.CurrentWorldName == WorldName.Summerland ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Tropics ||
                    (WorldName)LevelController.CurrentWorldName == WorldName.Ghostland)
                {
                    LevelController.Instance.IsBossTime = true;

                }
                else
                {
                    UpdatePhase();
                }

            }
            else
            {
                UpdatePhase();
            }
        }
    }

    private void EnergyOnChanged(SecureInt32 value)
    {
        if (GameData.Resources.Energy < GameSettings.MaxEnergyCount)
        {
            float energyCompleteRestoreTime = GameSettings.EnergyRestorePeriod;
            DateTime? lastRestoreTime = GameData.Resources.NextEnergyRestoreTime;
            if (lastRestoreTime != null)
            {
                double elapsedSeconds = (UnbiasedTime.Instance.Now() - lastRestoreTime.Value).TotalSeconds;
                if (elapsedSeconds < -GameSettings.EnergyRestorePeriod)
                {
                    //Energy restore time was tampered, waiting until it reaches values that are reasonable for user
                    return;
                }
                energyCompleteRestoreTime -= elapsedSeconds < 0d ? GameSettings.EnergyRestorePeriod + (float)elapsedSeconds : (float)elapsedSeconds % GameSettings.EnergyRestorePeriod;
            }

            GameData.Resources.NextEnergyRestoreTime = UnbiasedTime.Instance.Now().AddSeconds(energyCompleteRestoreTime);

            PushNotifications.Instance.CancelNotification(PushNotificationId.EnergyRestoredCompletely);

            PushNotifications.Instance.RegisterNotification(PushNotificationId.EnergyRestoredCompletely, _energyRestoredKey, energyCompleteRestoreTime
                    + ((int)((SecureInt32)GameSettings.MaxEnergyCount - GameData.Resources.Energy.Value - 1) * GameSettings.EnergyRestorePeriod), 0L);

        }
        else
        {
            GameData.Resources.NextEnergyRestoreTime = null;
            PushNotifications.Instance.CancelNotification(PushNotificationId.EnergyRestoredCompletely);
            return;
        }
    }

    public static void UpdateEnergy()
    {
        DateTime? lastRestoreTime = GameData.Resources.NextEnergyRestoreTime;
        if (lastRestoreTime != null)
        {
            double elapsedSeconds = (UnbiasedTime.Instance.Now() - lastRestoreTime.Value).TotalSeconds;
            if (elapsedSeconds > 0d)
            {
                int newEnergy = Mathf.Min((int)GameData.Resources.Energy
                        + 1
                        + Mathf.FloorToInt((float)elapsedSeconds / GameSettings.EnergyRestorePeriod),
                    GameSettings.MaxEnergyCount);
                if (GameData.Resources.Energy.Value == newEnergy)
                {
                    Instance.EnergyOnChanged(GameData.Resources.Energy.Value);
                }
                else
                {
                    GameData.Resources.Energy.Value = newEnergy;
                }
            }
        }
    }

    public void UpdatePhase()
    {
        if (Phase < PhaseBorders.Length-1)
        {
            Phase++;
            _nextBorder = PhaseBorders[Phase];
        }
        else
        {
            _nextBorder += 100;
        }
    }

    private void OnReceivedSetHighscoreResponse(SetHighscoreResponseModel model)
    {
        if (model == null)
        {
            return;
        }
        try
        {
            WorldName worldName = (WorldName) Enum.Parse(typeof(WorldName), model.WorldName);
            GameData.SetWorldHighscore(worldName, model.SetValue);
            UIController.BestScore.SetParams(new object[] { model.SetValue.ToString() });
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public void OnGameOver(bool withDelay)
    {
        RoundFinished.SafeInvoke();

        if (IsTutorial)
        {
            CoroutinesHolder.Instance.AfterSeconds(0.7f, delegate
            {
                GameReset();
            });
        }
        else
        {
            if (Coins > GameData.Resources.Coins)
            {
                if (GameData.Characters.IsCollected(_piggyBankId, false))
                {
                    AddPiggyBankBonus(Mathf.FloorToInt((int)(Coins - GameData.Resources.Coins) * (_piggyBankEarnedGoldMultiplier - 1f)));
                }
                GameData.Resources.Coins.Value = Coins;
            }
            isGameStarted = false;
            isGameOver = true;
            UIController.IsUiActive = true;
            if (withDelay)
            {
                CoroutinesHolder.Instance.AfterSeconds(1, UIController.GameOver);
            }
            else
            {
                CoroutinesHolder.Instance.AfterSeconds(0.1f, UIController.GameOver);
            }
            MusicScript.Instance.GameOver();
        }
        
    }

    [SerializeField]
    private int _nextBorder;

    public void OfferRevive()
    {
        if (IsTutorial || ((Phase < 2 && (WorldName)LevelController.CurrentWorldName != WorldName.Tropics && (WorldName)LevelController.CurrentWorldName != WorldName.Ghostland) || GameSettings.GameSessionsAmount < GameSettings.ReviveUnlockRound))
        {
            OnGameOver(true);
            return;
        }

        isGameStarted = false;
        CoroutinesHolder.Instance.AfterSeconds(1, UIController.OfferRevive);
        MusicScript.Instance.GameOver();
    }

    public void OnRevive()
    {
        isGameStarted = true;
        isGameOver = false;
        UIController.IsUiActive = false;

        PlayerCharacter.Revive();

        MusicScript.Instance.GameStart();
    }

    public void ScoreApply()
    {
        if (Points > (SecureInt32) GameData.GetWorldHighscore((WorldName)LevelController.CurrentWorldName))
        {
            GameData.SetWorldHighscore((WorldName)LevelController.CurrentWorldName, (int)Points);

            if (GameSettings.IsLocalSocialAutoAuthenticationRequired)
            {
                _nativeLeaderboards.ReportScore((int) Points, (WorldName)LevelController.CurrentWorldName);
            }
            

            if (SingletonResourcesAsset<GameSettings>.Instance.IsConnectedToFacebook && FacebookManager.IsLoggedIn)
            {
                SingletonResourcesAsset<Client>.Instance.SetHighscore(FacebookManager.PlayerProfile.Id, (int) Points, (WorldName)LevelController.CurrentWorldName);
            }


            if (Points > 300)
            {
                GameAnalytics.NewDesignEvent("300_Score_Passed");
                Flurry.Instance.LogEvent("300_Score_Passed");
            }
            else if (Points > 250)
            {
                GameAnalytics.NewDesignEvent("250_Score_Passed");
                Flurry.Instance.LogEvent("250_Score_Passed");
            }
            else if (Points > 200)
            {
                GameAnalytics.NewDesignEvent("200_Score_Passed");
                Flurry.Instance.LogEvent("200_Score_Passed");
            }
            else if (Points > 150)
            {
                GameAnalytics.NewDesignEvent("150_Score_Passed");
                Flurry.Instance.LogEvent("150_Score_Passed");
            }
            else if (Points > 100)
            {
                GameAnalytics.NewDesignEvent("100_Score_Passed");
                Flurry.Instance.LogEvent("100_Score_Passed");
                AppsFlyer.trackEvent("100_Score_Passed", string.Empty);
            }
            else if (Points > 75)
            {
                GameAnalytics.NewDesignEvent("75_Score_Passed");
                Flurry.Instance.LogEvent("75_Score_Passed");
            }
            else if (Points > 50)
            {
                GameAnalytics.NewDesignEvent("50_Score_Passed");
                Flurry.Instance.LogEvent("50_Score_Passed");
            }
            else if (Points > 20)
            {
                GameAnalytics.NewDesignEvent("20_Score_Passed");
                Flurry.Instance.LogEvent("20_Score_Passed");
            }
        }
    }

    public void GameReset()
    {
        Reset.SafeInvoke();

        MusicScript.Instance.GameReset();
        if (GameData.Characters.IsTestDriveActive && TestDriveCounter == 0)
        {
            StopTestDrive();
        }
        SetHero();

        FollowersManager.Instance.ResetFollowers();

        if (Assets.Scripts.Services.GameSettings.GameSessionsAmount > 4)
        {
            Phase = 1;
            _nextBorder = PhaseBorders[Phase];
        }
        else
        {
            Phase = 0;
            _nextBorder = PhaseBorders[Phase];
        }
        isGameOver = false;
        Points = 0;
        ScoreScript.Score = (int) Points;

        TowerJump = false;

        Resources.UnloadUnusedAssets();

        if (Coins > GameData.Resources.Coins)
        {
            SecureInt32 coinsGot = Coins - GameData.Resources.Coins;

            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Coins", coinsGot, "Gameplay", "Coins");

            if (GameData.Characters.IsCollected(_piggyBankId, false))
            {
                AddPiggyBankBonus(Mathf.FloorToInt((int)coinsGot * (_piggyBankEarnedGoldMultiplier - 1f)));
            }
            GameData.Resources.Coins.Value = Coins;
        }
    }

    public void SetHero()
    {

        CharacterController characterPrefab = GameSettings.CharactersList.Find(c => c.Id == GameData.Characters.SelectedCharacterId);

        if (characterPrefab == null)
        {
            Debug.LogError("Not found characterId: " + GameData.Characters.SelectedCharacterId);
            return;
        }

        if (IsTutorial)
        {
            if (LevelBlock_Tutorial == null)
            {
                LevelBlock_Tutorial = Instantiate(LevelBlock_Tutorial_Pref, LevelBlock_Tutorial_Pref.transform.position, Quaternion.identity);
            }
            
            if (PlayerCharacter)
            {
                Destroy(PlayerCharacter.gameObject);
            }
            PlayerCharacter = Instantiate(characterPrefab, TutorialSpawn.transform.position, Quaternion.identity);
        }
        else
        {
            if (LevelBlock_Tutorial)
            {
                Destroy(LevelBlock_Tutorial.gameObject);
            }

            if (PlayerCharacter)
            {
                Destroy(PlayerCharacter.gameObject);
            }
            PlayerCharacter = Instantiate(characterPrefab, GetHeroStartPosition(), Quaternion.identity);
        }

        if (TowerChest != null) 
        {
            Destroy(TowerChest.gameObject);
        }

        if (GameData.IsTowerGiftChestOpened || GameSettings.CharactersList.Skip(2).All(c => GameData.Characters.IsUnlocked(c.Id, false)))
        {
            TowerChest = Instantiate(TowerChestPref, TowerChestSpawn.transform.position, Quaternion.identity);
        }
        else
        {
            TowerChest = Instantiate(GiftTowerChestPref, TowerChestSpawn.transform.position, Quaternion.identity);
            TowerChest.IsGiftTowerChest = true;
        }
        TowerChest.GameController = this;

        LevelController.Instance.SetRigidBody();
        CameraScript.PlayerCharacter = PlayerCharacter;

        if (!IsIntroPlayed && !IsTutorial)
        {
            SetExclam();
            IsGoButtonActive = true;
        }
    }

    public Vector3 GetHeroStartPosition()
    {
        if (GameData.Tower.CurrentLevel.Value == 0)
        {
            return new Vector3(-2.55f, -3f, -0.1f);
        }
        else
        {
            Vector3 towerPos = HeroTower.TowerPeak.Connection.transform.position;
            return new Vector3(towerPos.x - 0.7f, towerPos.y, -0.1f);
        }
    }



    public void StopTutorial()
    {
        isGameStarted = false;

        SetExclam();

        CoroutinesHolder.Instance.AfterSeconds(1.5f, delegate
        {
            ShowTapText();
        });
        LevelController.Instance.HeightCorrect();

        UIController.CoinCounter.gameObject.SetActive(false);
        UIController.CoinImage.gameObject.SetActive(false);
        UIController.ShowCurtains();
        TutorialFinished.SafeInvoke();
    }

    private void ShowTapText()
    {
        PlayerCharacter.StartX = PlayerCharacter.CachedTransform.position.x;
        PlayerCharacter.Dist = 0;
        IsTutorial = false;
        UIController.IsUiActive = true;
        Go();
        IsGoButtonActive = true;
        LevelController.Instance.StopVertCorrect();
        Points = 0;
    }

    #region Go game

    public void Go()
    {
        if (PlayerCharacter)
        {
            if (LevelController.Instance._zooming || LevelController.Instance._zoomingOut)
            {
                return;
            }

            //If Tutorial
            if (IsTutorial)
            {
                UIController.IsUiActive = false;
                UIController.GameStart();

                RoundStarted.SafeInvoke();
            }
            else
            {
                if (!IsIntroPlayed && !IsIntroPlaying && UIController.IsUiActive)
                {
                    UIController.HideStartMenu();

                    UIController.IsUiActive = false;

                    LevelController.Instance.ShowIntroBlock(IntroBlock);
                    IsIntroPlaying = true;
                    IsGoButtonActive = true;
                    MusicScript.Instance.GameStart();

                    UIController.HideBotPanel();


                    IntroBlock = 0;
                }
                else
                {
                    if (!IsIntroPlayed && IsIntroPlaying && IsIntroPause && UIController.IsUiActive)
                    {
                        LevelController.Instance.ReturnToBegin();
                        UIController.HideUnlockLine();

                        UIController.CustomShareButton.gameObject.SetActive(false);
                        UIController.IsUiActive = true;
                        UIController.HideStartMenu();

                        UIController.HideBotPanel();
                    }
                    else
                    {
                        //Going on if story is played or story is played before
                        if (!isGameStarted && !isGameOver && !TowerJump && IsIntroPlayed && UIController.IsUiActive)
                        {
                            UIController.IsUiActive = false;
                            UIController.GameStart();
                            LevelController.Instance.GameStart();

                            isGameStarted = true;
                            TowerJump = true;

                            GameSettings.GameSessionsAmount++;

                            MusicScript.Instance.GameStart();

                            RoundStarted.SafeInvoke();

                            ParticlesManager.Instance.GameStart();

                            if (TestDriveCounter > 0)
                            {
                                TestDriveCounter--;
                            }
                            else
                            {
                                GameData.Characters.SetPlayedRoundCount(PlayerCharacter.Id, GameData.Characters.GetPlayedRoundCount(PlayerCharacter.Id) + 1);
                            }

                            if (FollowersTestDriveCounter > 0)
                            {
                                FollowersTestDriveCounter--;
                                if (FollowersTestDriveCounter == 0)
                                {
                                    GameData.Followers.SelectedFollowerType.Value = null;
                                    GameData.Followers.TestDriveFollowerType = null;
                                }
                            }

                        }
                    }
                }
            }
        }
    }

    #endregion

    public static void AddCoin(int CoinsNum)
    {
            Coins += CoinsNum;
    }

    public static void AddPiggyBankBonus(int count)
    {
        Coins += count;

        Instance.UIController.PiggyBankBonus.Bonus = count;
        Instance.UIController.PiggyBankBonus.Show();
    }

    public void ScheduleGift()
    {
        GameSettings.KingChestsAmount.Value++;

        int restoreTime = PushNotifications.Instance.GetKingsChestSpawnInterval((int)GameSettings.KingChestsAmount);

        GameData.NextGiftTime.Value = UnbiasedTime.Instance.Now().AddSeconds(restoreTime);

        if (GameSettings.KingChestsAmount > 1)
        {
            PushNotifications.Instance.ScheduleNotifications(restoreTime);
        }
    }

    #region Character and TestDrive

    public void CharacterFitting(string characterId)
    {
        CharacterController characterPrefab = GameSettings.CharactersList.Find(c => c.Id == characterId);

        if (characterPrefab == null)
        {
            Debug.LogError("CharacterFitting: unable to find character with id: " + characterId);
            return;
        }

        if (PlayerCharacter)
        {
            Destroy(PlayerCharacter.gameObject);
        }
        PlayerCharacter = Instantiate(characterPrefab, GetHeroStartPosition(), Quaternion.identity);
        LevelController.Instance.SetRigidBody();
        CameraScript.PlayerCharacter = PlayerCharacter;
    }

    public void StartTestDrive(string characterId)
    {
        GameData.Characters.TestDriveCharacterId = characterId;
        GameData.Characters.Unlock(characterId);
        GameData.Characters.Use(characterId);
        TestDriveCounter = GameSettings.NormalTestDriveCount;
        GameReset();
        UIController.GameReset();

        GameAnalytics.NewDesignEvent("TestDrive", GameSettings.CharactersList.FindIndex(c => c.Id == characterId));
    }

    public void StopTestDrive()
    {
        if (!String.IsNullOrEmpty(GameData.Characters.TestDriveCharacterId))
        {
            GameData.Characters.Lock(GameData.Characters.TestDriveCharacterId);
        }
        GameData.Characters.TestDriveCharacterId = String.Empty;
        GameData.Characters.Use(GameData.Characters.SelectedCharacterId);
    }

    #endregion

    public void SetIntroBlock(int _introBlockNum)
    {
        IsIntroPlaying = false;
        IsIntroPlayed = false;
        IntroBlock = _introBlockNum;
        LevelController.Instance.NewTowerLevel = _introBlockNum;
    }

    public void SetExclam()
    {
        ExclamScript exclam = Instantiate(Exclam, PlayerCharacter.transform.position, Quaternion.identity);
        exclam.parent = PlayerCharacter;
    }

    public void FollowerSaving()
    {
        isGameStarted = false;


        if (GameData.Followers.GetWasFollowerSaved(FollowerType.Princess) == false)
        {
            _isFirstTimeSave = true;
        }
        
        

        FollowersManager.Instance.Saving(Phase);

        PlayerCharacter.WalkForward();
    }

    private bool _isFirstTimeSave;

    public bool PrincessSaved()
    {
        if (_isFirstTimeSave)
        {
            CoroutinesHolder.Instance.AfterSeconds(5, FirstPrSavingReset);
            UIController.HideUi();
        }
        else
        {
            isGameStarted = true;
        }
        return !_isFirstTimeSave;
    }

    private void FirstPrSavingReset()
    {
        ScoreApply();
        GameReset();
        IsGoButtonActive = false;
        UIController.IsUiActive = false;
        CoroutinesHolder.Instance.AfterSeconds(2, PrincessSaveShareScreen);
    }

    private void PrincessSaveShareScreen()
    {
        FramesRecorder.Instance.TakeScreenshot(() => 
        { 
            _shareLastMomentsWindow.Show(false, true);
            UIController.IsUiActive = true;
        }, true);
    }

    void OnApplicationPause(bool status)
    {
        if (status)
        {
            _pauseTimer = DateTime.Now;
        }
        else
        {
            if (_pauseTimer != null)
            {
                if ((DateTime.Now - _pauseTimer.Value).TotalSeconds > 3600)
                {
                    PrincessCheck();
                }
                _pauseTimer = null;
            }
        }
    }

    [SerializeField]
    private string _energyRestoredKey;

    private void PrincessCheck()
    {
        if (GameData.Followers.GetWasFollowerSaved(FollowerType.Princess) && GameData.Followers.IsPrincessStealTimeSet)
        {
            if (GameData.Followers.PrincessNextStealTime > UnbiasedTime.Instance.Now())
            {
                DateTime stealTime = UnbiasedTime.Instance.Now()
                        .AddSeconds(PrincessStealTimeout);

                PushNotifications.Instance.RegisterNotification(PushNotificationId.PrincessStolenNotification, "Princess stolen",
                        PrincessStealTimeout, 0L);

                GameData.Followers.PrincessNextStealTime = stealTime;
                return;
            }
            else
            {
                if (Princess != null && Princess.gameObject)
                {
                    Destroy(Princess.gameObject);
                    Princess = null;
                }

                GameData.Followers.RemovePrincessStealTime();
                IsIntroPlayed = false;
            }
        }
    }

    [SerializeField]
    private UnityEngine.GameObject _invulnerabilityEffect;
    public UnityEngine.GameObject InvulnerabilityEffect
    {
        get { return _invulnerabilityEffect; }
    }

    [SerializeField]
    private BackButtonHandler _backButtonHandler;

    public static event Action RoundStarted;
    public static event Action RoundFinished;

    public static event Action TutorialFinished;
}
