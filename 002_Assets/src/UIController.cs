/*
 * Drives the game's main UI layer as a scene-wide singleton. Awake publishes the instance. Start
 * caches animators, subscribes to purchase and chest-window events and initializes the daily-quest
 * and followers windows, and OnDestroy removes those subscriptions. Update eases the armor
 * carousel toward a target offset and redraws the coin counter whenever GameController.Coins
 * changes. Most public methods show or hide screens by toggling GameObjects and playing named
 * animator states, with timed follow-ups scheduled through CoroutinesHolder. Several flows chain:
 * closing or equipping from the purchase window goes through HidePurchaseWindow, and GameReset
 * schedules either the start menu or the daily-quests window after a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.DailyQuests;
using Assets.Scripts.Extentions;
using Assets.Scripts.Extentions.SecureTypes;
using Assets.Scripts.Game;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.PremiumPacks;
using Assets.Scripts.Services;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Followers;
using Assets.Scripts.UI.LockedChests;
using Assets.Scripts.UI.Tower;
using Assets.Scripts.UI.Weapons;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.RewardWindows;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WillHero;
using WillHero.UI.Windows;
#pragma warning disable 618

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so every Start in the scene can reach this controller through it; if two
    /// instances exist, the one whose Awake ran last wins.
    /// </summary>
    public static UIController Instance;

    [SerializeField] private ShopController _shopController;

    /// <summary>
    /// Id of the character last previewed by CheckArmor(string). HideArmor applies it when it is
    /// unlocked, and BuyArmor uses it as the store product id; it stays null until the first
    /// CheckArmor call.
    /// </summary>
    private string _armorWindowSelectedHelmetId;
    public GameController GameController;

    public TextMeshProUGUI Score;
    /// <summary>
    /// Last coin value written to CoinCounter. Update compares it with GameController.Coins, so the
    /// text is rebuilt and the coin sound played only on frames where the value actually changed.
    /// </summary>
    private int _counterCoins;

    public TextMeshProUGUI CoinCounter;
    public Image CoinImage;
    public AudioClip CoinSound;

    [SerializeField] private GameObject BotPanel;

    public TextMeshProUGUI TapText;
    public RectTransform TapTextTransform;

    public Button ArmorButton;
    public Button _kingsShopButton;
    private Animator _animKingChestStartScreenButton;
    
    private Animator _animArmorButton;

    [SerializeField] private RectTransform _armorWindowContent;
    public GameObject ArmorWindow;
    [SerializeField] private BackButtonHandler _armorWindowBackButtonHandler;
    [SerializeField] private Animator _armorWinAnim;

    /// <summary>
    /// HideStartMenu and HideStartMenuForArmor return early while this is false. ShowStartMenu,
    /// StartScreenIntro, IntroPause and UiActivator set it to true, and UiDeactivator sets it to
    /// false.
    /// </summary>
    public bool IsUiActive = true;

    [SerializeField] private TextLocalizator _selectedHelmetName;
    public Button ArmorWindowPlayButton;
    public List<Image> ArmorImages;

    [SerializeField] private Image[] _armorWindowAvailableWeaponsIcons;

    [SerializeField] private GameObject _purchaseProcessPopOver;
    public Button BuyArmorButton;
    public TextMeshProUGUI ArmorPrice;

    [SerializeField] private TextLocalizator _youFoundText;
    [SerializeField] private TextLocalizator _findName;

    public GameObject SettingsWindow;
    private Animator _settingsWinAnim;

    /// <summary>
    /// Static copy of _coinsTargetTransform's world position, refreshed every FixedUpdate, so code
    /// holding no reference to this controller can still read where the coins should fly.
    /// </summary>
    public static Vector3 CoinsTargetPos;

    public TextLocalizator BestScore;
    public Button UpgradeTowerButton;
    private Animator _animUpgradeTowerButton;
    [SerializeField] private Transform _coinsTargetTransform;
    /// <summary>
    /// ShowArmor and HideArmor both pass this same field by reference to AfterNewAnimationComplete,
    /// so opening and closing share one slot for the callback that switches _armorWinAnim off
    /// again.
    /// </summary>
    [SerializeField] [CanBeNull] private IEnumerator _animatorWindowCoroutine;
    /// <summary>
    /// Guards CheckArmor(int) and HideArmor so both do nothing while the window is closed.
    /// HideArmor clears it before doing any work, so a second call in a row is ignored.
    /// </summary>
    private bool _isArmorWindowOpen;

    /// <summary>
    /// Target anchored x for an animated carousel scroll; null means no scroll is in progress.
    /// CenterArmorWindowOnHelmet sets it when immediately is false, and Update moves toward it and
    /// resets it to null on arrival.
    /// </summary>
    private float? _armorWindowXOffset;
    /// <summary>
    /// The centering formula assumes every helmet slot is this wide with HelmetsSpacing between
    /// neighbouring slots, starting at the content's left edge.
    /// </summary>
    private const float HelmetIconWidth = 100f;
    private const float HelmetsSpacing = 50f;

    public GameObject PurchaseWindow;
    [SerializeField] private BackButtonHandler _purchaseWindowBackButtonHandler;
    [SerializeField] private GameObject _cartoonLightPurchaseWindow;

    [SerializeField] private GameObject _purchaseWindowEquipButton;
    [SerializeField] private GameObject _purchaseWindowShareButton;
    [SerializeField] private GameObject _purchaseWindowCloseButton;

    [SerializeField] private Image[] _purchaseWindowAvailableWeaponsIcons;

    private Animator _animPurchaseWindow;

    public Image PurchasedArmor;

    [SerializeField] private KingsChestWindow _kingsChestWindow;

    public GameObject WeaponLine;
    private Animator _animWeapnLine;
    public TextLocalizator WeaponName;
    public Image WeaponIcon;
    public Image UnlockLine;
    private Animator _animUnlockLine;
    public Button CustomShareButton;
    public Image TopCurtain;
    private Animator _animTopCurtain;
    public Image BotCurtain;
    private Animator _animBotCurtain;

    [SerializeField] private Image _flashWindow;
    private Animator _animFlashWindow;

    [SerializeField] private GameOverScreen _gameOverScreen;
    [SerializeField] private StartMenuScreen _startMenuScreen;
    [SerializeField] private DailyQuestsWindow _dailyQuestsWindow;
    [SerializeField] private WeaponPalette _weaponPalette;

    [SerializeField] private AdRewardWindow _adRewardWindow;
    [SerializeField] private PiggyBankBonus _piggyBankBonus;

    /// <summary>
    /// Handle for the delayed start-menu callback that GameReset schedules. HideStartMenu and
    /// GameStart stop it, so a pending start menu does not open after play has begun.
    /// </summary>
    [CanBeNull] private IEnumerator _showStartMenuCoroutinePointer;
    /// <summary>
    /// Handle for FindingAppear's two-second hide of the weapon line; every call passes this same
    /// handle.
    /// </summary>
    [CanBeNull] private IEnumerator _weaponLineCoroutinePointer;

    public GameObject Crown;
    public TextMeshProUGUI CrownsText;
    public GameObject Star;
    public TextMeshProUGUI StarsText;
    public GameObject CurrencyBack;

    [SerializeField] private ChestPanel _chestPanel;

    [SerializeField] private Image _buyButtonStar;
    
    [SerializeField] private PremiumPackWindow _tempOfferWindow;
    [SerializeField] private PremiumPackWindow _summerPackWindow;
    [SerializeField] private TowerSpellInformationWindow _towerSpellInformationWindow;
    [SerializeField] private TowerPowerUpgradeNotification _towerPowerUpgradeNotification;
    [SerializeField] private FollowersWindow _followersWindow;
    [SerializeField] private ScrollInterface _scrollInterface;
    [SerializeField] private QuitDialog _quitDialog;
    [SerializeField] private DialogWindow _permissionsExplanationWindow;
    [SerializeField] private AdventuresWindow _adventuresWindow;
    [SerializeField] private BuyFollowerConfirmationDialog _buyFollowerConfirmationDialog;
    [SerializeField] private UpdateAvailabilityWindow _updateAvailabilityWindow;

    public ShopController ShopController => _shopController;

    /// <summary>
    /// This class only ever sets the flag to true (in GameStart and in ShowPurchaseWindow for new
    /// items); it is read and cleared outside this class.
    /// </summary>
    public static bool IsGoodRateButtonMoment { get; set; }
    
    public KingsChestWindow KingsChestWindow => _kingsChestWindow;
    public PiggyBankBonus PiggyBankBonus => _piggyBankBonus;

    public DailyQuestsWindow DailyQuestsWindow => _dailyQuestsWindow;
    public PremiumPackWindow TempOfferWindow => _tempOfferWindow;
    public PremiumPackWindow SummerPackWindow => _summerPackWindow;

    public TowerSpellInformationWindow TowerSpellInformationWindow => _towerSpellInformationWindow;
    public TowerPowerUpgradeNotification TowerPowerUpgradeNotification => _towerPowerUpgradeNotification;

    public FollowersWindow FollowersWindow => _followersWindow;
    public ScrollInterface ScrollInterface => _scrollInterface;

    public QuitDialog QuitDialog => _quitDialog;
    public DialogWindow PermissionsExplanationWindow => _permissionsExplanationWindow;
    public AdventuresWindow AdventuresWindow => _adventuresWindow;
    
    public BuyFollowerConfirmationDialog BuyFollowerConfirmationDialog => _buyFollowerConfirmationDialog;
    public UpdateAvailabilityWindow UpdateAvailabilityWindow => _updateAvailabilityWindow;

    public GameOverScreen GameOverScreen => _gameOverScreen;

    /// <summary>
    /// Wires up the hardware back button. In the armor window, back closes without applying the
    /// previewed character (false) and zooms the hero out. In the purchase window, back behaves
    /// exactly like the close button.
    /// </summary>
    private void SetBackButtonHandlers()
    {
        _armorWindowBackButtonHandler.CloseMethod = () =>
        {
            HideArmor(false);
            LevelController.Instance.ZoomOutHero();
        };

        _purchaseWindowBackButtonHandler.CloseMethod = OnClosePurchaseWindowClicked;
    }

    /// <summary>
    /// Runs before any Start, so Instance is already set when other components initialize.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Caches animators once. GetComponent returns null when a component is missing, and the
        // later Play calls would then throw.
        _settingsWinAnim = SettingsWindow.GetComponent<Animator>();
        _animPurchaseWindow = PurchaseWindow.GetComponent<Animator>();
        _animArmorButton = ArmorButton.GetComponent<Animator>();
        _animKingChestStartScreenButton = _kingsShopButton.GetComponent<Animator>();
        _animUpgradeTowerButton = UpgradeTowerButton.GetComponent<Animator>();
        _animWeapnLine = WeaponLine.GetComponent<Animator>();
        _animUnlockLine = UnlockLine.GetComponent<Animator>();
        _animTopCurtain = TopCurtain.GetComponent<Animator>();
        _animBotCurtain = BotCurtain.GetComponent<Animator>();
        _animFlashWindow = _flashWindow.GetComponent<Animator>();

        // The Purchaser events are static, so these handlers keep this object referenced until
        // OnDestroy removes them.
        Purchaser.PurchaseStarted += PurchaserOnPurchaseStarted;
        Purchaser.PurchaseSucceeded += PurchaserOnPurchaseSucceeded;
        Purchaser.PurchaseFailed += PurchaserOnPurchaseFailed;
        _kingsChestWindow.Closed += KingsChestWindowOnClosed;

        Initialize();
        
        SetBackButtonHandlers();
    }

    private void OnDestroy()
    {
        Purchaser.PurchaseStarted -= PurchaserOnPurchaseStarted;
        Purchaser.PurchaseSucceeded -= PurchaserOnPurchaseSucceeded;
        Purchaser.PurchaseFailed -= PurchaserOnPurchaseFailed;
        // Also removes the quest-initialization handler, covering the case where the manager never
        // became initialized while this object was alive.
        DailyQuestsManager.IsInitialized.Changed -= IsInitializedOnChanged;
        _kingsChestWindow.Closed -= KingsChestWindowOnClosed;
    }

    /// <summary>
    /// The daily-quests window is initialized at once if the manager is ready; otherwise
    /// initialization is deferred until IsInitialized changes to true. The followers window is
    /// initialized unconditionally.
    /// </summary>
    private void Initialize()
    {
        if (DailyQuestsManager.IsInitialized)
        {
            _dailyQuestsWindow.Initialize();
        }
        else
        {
            DailyQuestsManager.IsInitialized.Changed += IsInitializedOnChanged;
        }

        FollowersWindow.Initialize();
    }

    /// <summary>
    /// Removes itself on the first true value, so the quests window is initialized only once; false
    /// values are ignored.
    /// </summary>
    private void IsInitializedOnChanged(bool flag)
    {
        if (flag)
        {
            DailyQuestsManager.IsInitialized.Changed -= IsInitializedOnChanged;
            _dailyQuestsWindow.Initialize();
        }
    }

    /// <summary>
    /// Closing the king's chest window during a game over calls GameOver again, which gives the
    /// game-over screen another chance to activate.
    /// </summary>
    private void KingsChestWindowOnClosed(Window window)
    {
        if (GameController.isGameOver)
        {
            GameOver();
        }
    }

    /// <summary>
    /// The purchase pop-over stays visible from the start of a purchase until it either succeeds or
    /// fails.
    /// </summary>
    private void PurchaserOnPurchaseStarted(string productId)
    {
        _purchaseProcessPopOver.SetActive(true);
    }

    private void PurchaserOnPurchaseSucceeded(Product product)
    {
        _purchaseProcessPopOver.SetActive(false);
    }

    private void PurchaserOnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason)
    {
        _purchaseProcessPopOver.SetActive(false);
    }

    void Update()
    {
        // Moves the carousel toward the target at 3000 units per second and snaps to the target on
        // the frame it would overshoot. For example, at 60 fps the step is about 50 units, so
        // going from x=-100 to -400 takes six frames, and the last one lands exactly on -400 and
        // clears the target.
        if (_armorWindowXOffset != null)
        {
            if (_armorWindowContent.anchoredPosition.x > _armorWindowXOffset.Value)
            {
                var newXPos = _armorWindowContent.anchoredPosition.x - 3000 * Time.deltaTime;
                if (newXPos > _armorWindowXOffset.Value)
                {
                    _armorWindowContent.anchoredPosition = new Vector2(newXPos, _armorWindowContent.anchoredPosition.y);
                }
                else
                {
                    _armorWindowContent.anchoredPosition =
                        new Vector2(_armorWindowXOffset.Value, _armorWindowContent.anchoredPosition.y);
                    _armorWindowXOffset = null;
                }
            }
            else
            {
                var newXPos = _armorWindowContent.anchoredPosition.x + 3000 * Time.deltaTime;
                if (newXPos < _armorWindowXOffset.Value)
                {
                    _armorWindowContent.anchoredPosition = new Vector2(newXPos, _armorWindowContent.anchoredPosition.y);
                }
                else
                {
                    _armorWindowContent.anchoredPosition =
                        new Vector2(_armorWindowXOffset.Value, _armorWindowContent.anchoredPosition.y);
                    _armorWindowXOffset = null;
                }
            }
        }

        if (_counterCoins != GameController.Coins)
        {
            // Values below 10000 are shown exactly. Larger ones are shown in whole thousands, so
            // 9999 shows "9999" and 12345 shows "12 K".
            if (GameController.Coins < 10000)
            {
                CoinCounter.text = string.Empty + GameController.Coins;
            }
            else
            {
                CoinCounter.text = string.Empty + Mathf.Floor(GameController.Coins / 1000) + " K";
            }
            _counterCoins = GameController.Coins;

            // The sound plays on any change, including decreases, unless sounds are turned off.
            if (GameData.Settings.IsSoundsTurnedOff == false)
#pragma warning disable 618
                GetComponent<AudioSource>().PlayOneShot(CoinSound);
#pragma warning restore 618
        }
    }

    void FixedUpdate()
    {
        // Sampled every physics step, so CoinsTargetPos follows the transform even while the UI
        // moves.
        CoinsTargetPos = _coinsTargetTransform.position;
    }

    /// <summary>
    /// Exposes the helmet images read-only as a sequence, in the same order as
    /// GameSettings.CharactersList.
    /// </summary>
    public IEnumerable<Image> ArmorWindowHelmets => ArmorImages;

    /// <summary>
    /// Computes the content offset that brings the helmet's slot to the viewport centre, clamped so
    /// the content never scrolls past either end. Example: with parentWidth 800 and index 3,
    /// 400-(100*4+50*3)=-150, which stays inside [800-contentWidth, 0]. Index 0 gives 300 and is
    /// clamped to 0. An unknown id gives index -1, so 400-(0-50)=450, also clamped to 0.
    /// </summary>
    public void CenterArmorWindowOnHelmet(string helmetId, bool immediately = true)
    {
        var helmetIndex = GameSettings.CharactersList.FindIndex(c => c.Id == helmetId);

        var parentRectTransform = _armorWindowContent.transform.parent.GetComponent<RectTransform>();
        var parentWidth = parentRectTransform.rect.width;

        //the most left edge of the content in the viewport straight sholud be placed at parentWidth / 2 - (helmetIndex + 1) * 100f - helmetindex * 50f 
        //so to make it the most left we should move it for
        //xToMove = parentWidth / 2 - (helmetIndex + 1) * 100 - helmetIndex * 50
        //and apply this offset to the most left point in the viewport (cause when content is at its initial position then
        //its left most point is in the most left point of the viewport)
        //and cause we should move the content to the left we should set the offset less than 0
        var xOffset = Mathf.Clamp(parentWidth / 2 - (HelmetIconWidth * (helmetIndex + 1) + HelmetsSpacing * helmetIndex),
            parentWidth - _armorWindowContent.rect.width,
            0f);

        // immediately (the default) jumps straight to the offset; otherwise the value is handed to
        // Update, which animates toward it.
        if (immediately)
        {
            _armorWindowContent.anchoredPosition = new Vector2(xOffset, _armorWindowContent.anchoredPosition.y);
        }
        else
        {
            _armorWindowXOffset = xOffset;
        }
    }

    /// <summary>
    /// Opens the armor window. It marks the window open, rolls the bottom panel, centres on the
    /// selected character, refreshes every helmet icon, plays the appear animation and fills in the
    /// details for the selected character.
    /// </summary>
    public void ShowArmor()
    {
        _armorWindowBackButtonHandler.enabled = true;
        _isArmorWindowOpen = true;

        BotPanel.GetComponent<Animator>().Play("ArmorRollout");

        CenterArmorWindowOnHelmet(GameData.Characters.SelectedCharacterId);

        // Image i is paired with CharactersList[i], so the list must hold at least as many
        // characters as there are images.
        for (var i = 0; i < ArmorImages.Count; i++)
        {
            ArmorImages[i].GetComponent<Image>().sprite = GameSettings.CharactersList[i].PreviewSprite;
            ArmorImages[i].GetComponent<Image>().SetNativeSize();

            // An unlocked character hides the first child and uses the normal material. The second
            // child shows only for unlocked characters that are not selected and have zero played
            // rounds. Locked characters show the first child, hide the second and are drawn with
            // the grayscale material.
            if (GameData.Characters.IsUnlocked(GameSettings.CharactersList[i].Id, false))
            {
                ArmorImages[i].transform.GetChild(0).gameObject.SetActive(false);
                ArmorImages[i].transform.GetChild(1).gameObject.SetActive(GameData.Characters.SelectedCharacterId !=
                    GameSettings.CharactersList[i].Id && GameData.Characters.GetPlayedRoundCount(GameSettings.CharactersList[i].Id) == 0);
                
                ArmorImages[i].GetComponent<Image>().material = GameSettings.UIDefaultMaterial;
            }
            else
            {
                ArmorImages[i].transform.GetChild(0).gameObject.SetActive(true);
                ArmorImages[i].transform.GetChild(1).gameObject.SetActive(false);

                ArmorImages[i].GetComponent<Image>().material = GameSettings.UIGrayscaleMaterial;
            }
        }
        
        ArmorWindow.SetActive(true);
        _armorWinAnim.enabled = true;
        _armorWinAnim.Play("WindowAppear");
        CoroutinesHolder.AfterNewAnimationComplete(ref _animatorWindowCoroutine, _armorWinAnim,
            () => _armorWinAnim.enabled = false);
        // _isArmorWindowOpen is already true at this point, and the string overload checks no open
        // flag anyway, so the details are always filled in.
        CheckArmor(GameData.Characters.SelectedCharacterId);
    }

    //when we see in the window helmet choosing process
    public void CheckArmor(int characterIndex)
    {
        if (_isArmorWindowOpen == false)
        {
            return;
        }

        CheckArmor(GameSettings.CharactersList[characterIndex].Id);
    }

    /// <summary>
    /// Previews a character. It fills the weapon icons, hides every action button, records the id,
    /// shows the name, fits the character on the hero, then shows either Play (unlocked) or Buy
    /// with a price (locked). An unknown id is logged and leaves the window unchanged.
    /// </summary>
    public void CheckArmor(string characterId)
    {
        var characterController = GameSettings.CharactersList.Find(c => c.Id == characterId);
        if (characterController == null)
        {
            Debug.LogError("CheckArmor: unable to find character with id: " + characterId);
            return;
        }

        var i = 0;
        // Weapons fill the icon slots in order. The array must have at least as many slots as the
        // character has weapons, and slots beyond that keep their previous sprites.
        foreach (var weapon in characterController.AvailableWeapons)
        {
            _armorWindowAvailableWeaponsIcons[i++].sprite = weapon.WeaponPaletteIcon;
        }
        
        ArmorWindowPlayButton.gameObject.SetActive(false);
        BuyArmorButton.gameObject.SetActive(false);
        _buyButtonStar.gameObject.SetActive(false);
        
        _armorWindowSelectedHelmetId = characterId;

        _selectedHelmetName.SetLocalizationKey(characterController.Name);

        GameController.CharacterFitting(characterId);

        if (GameData.Characters.IsUnlocked(characterId, false))
        {
            ArmorWindowPlayButton.gameObject.SetActive(true);
            BuyArmorButton.gameObject.SetActive(false);
        }
        else
        {
            BuyArmorButton.gameObject.SetActive(true);
            ArmorWindowPlayButton.gameObject.SetActive(false);

            // This id is priced in stars, with the star icon shown. BuyArmor charges the same 300
            // from the Stars resource.
            if (characterId == "red_dragon_armor")
            {
                _buyButtonStar.gameObject.SetActive(true);
                ArmorPrice.text = "300";
            }
            else if (MonoSingleton<Purchaser>.Instance.IsInitialized())
            {
                var product = Purchaser.StoreController.products.WithID(characterId);
                if (product == null)
                {
                    Debug.LogError("Unable to find product with Id: " + characterId);
                    // Returns with the Buy button already shown but the price not updated.
                    return;
                }

                ArmorPrice.text = product.metadata.localizedPriceString;
            }
        }
    }

    /// <summary>
    /// Closes the armor window. It switches to the previewed character only when
    /// applySelectedCharacter is true and that character is unlocked, stopping any active test
    /// drive first. Otherwise the hero is refitted with the currently selected character, undoing
    /// the preview.
    /// </summary>
    public void HideArmor(bool applySelectedCharacter)
    {
        if (_isArmorWindowOpen == false)
        {
            return;
        }

        _isArmorWindowOpen = false;

        if (applySelectedCharacter && GameData.Characters.IsUnlocked(_armorWindowSelectedHelmetId, false))
        {
            if (GameData.Characters.SelectedCharacterId != _armorWindowSelectedHelmetId)
            {
                if (GameData.Characters.IsTestDriveActive)
                {
                    GameController.StopTestDrive();
                }
                
                GameData.Characters.Use(_armorWindowSelectedHelmetId);
                GameData.Characters.SelectedCharacterId = _armorWindowSelectedHelmetId;
            }
        }
        else
        {
            GameController.CharacterFitting(GameData.Characters.SelectedCharacterId);
        }

        _armorWindowBackButtonHandler.enabled = false;
        _armorWinAnim.enabled = true;
        _armorWinAnim.Play("WindowHide");
        CoroutinesHolder.AfterNewAnimationComplete(ref _animatorWindowCoroutine, _armorWinAnim,
            () => _armorWinAnim.enabled = false);
        BotPanel.GetComponent<Animator>().Play("ArmorRolldown");
    }

    public void ShowBotPanel()
    {
        BotPanel.SetActive(true);
        BotPanel.GetComponent<Animator>().Play("Appear");
    }

    public void RolloutBotPanel()
    {
        BotPanel.GetComponent<Animator>().Play("Rollout");
    }

    public void RolldownBotPanel()
    {
        BotPanel.GetComponent<Animator>().Play("Rolldown");
    }

    /// <summary>
    /// Besides hiding the panel, hides the star and crown counters; the coin counter is left as it
    /// is.
    /// </summary>
    public void HideBotPanel()
    {
        BotPanel.GetComponent<Animator>().Play("Hide");
        Star.gameObject.SetActive(false);
        StarsText.gameObject.SetActive(false);
        Crown.gameObject.SetActive(false);
        CrownsText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks a single screen by priority, and each earlier match returns: a pending followers
    /// check, a new-version notice not yet shown, a due temp offer, a due summer pack, then either
    /// the daily-quests window or the full start menu.
    /// </summary>
    public void ShowStartMenu()
    {
        IsUiActive = true;

        // When CheckFollowers returns true, the intro flags are reset and the Go button is enabled
        // without showing any menu.
        if (FollowersManager.Instance.CheckFollowers())
        {
            GameController.Instance.IsIntroPlayed = false;
            GameController.Instance.IsIntroPlaying = false;
            GameController.Instance.IsIntroPause = false;

            GameController.IsGoButtonActive = true;
            return;
        }

        if (WillHero.VersionHandler.IsNewVersionAvailable && !UpdateAvailabilityWindow.WasDisplayed)
        {
            UpdateAvailabilityWindow.Show();
            return;
        }

        if (PremiumPackManager.Instance.AvailablePackDescriptions.Contains(PremiumPackManager.TempOffer))
        {
            // Throttled by unbiased time: when the offer is due, the next show time is pushed the
            // configured number of seconds ahead before showing. An offset of 3600, for example,
            // keeps it hidden for an hour.
            if (GameData.PremiumPacks.NextTempOfferShowTime <= UnbiasedTime.Instance.Now())
            {
                GameData.PremiumPacks.NextTempOfferShowTime =
                    UnbiasedTime.Instance.Now().AddSeconds(GameSettings.TempOfferWindowDisplayTimeOffset);
                
                _tempOfferWindow.Show();
                return;
            }
        }

        if (PremiumPackManager.Instance.AvailablePackDescriptions.Contains(PremiumPackManager.SummerPack))
        {
            if (GameData.PremiumPacks.NextSummerPackShowTime <= UnbiasedTime.Instance.Now())
            {
                GameData.PremiumPacks.NextSummerPackShowTime =
                    UnbiasedTime.Instance.Now().AddSeconds(GameSettings.SummerPackWindowDisplayTimeOffset);
                
                _summerPackWindow.Show();
                return;
            }
        }

        // The quests window is shown at most once per run of this check. Marking WasDisplayed
        // routes the next ShowStartMenu call to the full start menu.
        if (DailyQuestsWindow.WasDisplayed || !DailyQuestsManager.AreQuestsAvailable)
        {
            TapText.gameObject.SetActive(true);

            CurrencyBack.gameObject.SetActive(true);

            // Example: on session 3, with the free chest unused and every slot empty, this is
            // false, so the armor button and bottom panel are hidden. From session 5 onward it is
            // always true.
            var chestsPanelVisible = GameSettings.GameSessionsAmount >= 5 ||
                                     GameData.Tutorial.IsFreeLockedChestUsed ||
                                     _chestPanel.Slots.Any(s =>
                                         s.State.Value != ChestSlot.SlotState.Empty);

            if (chestsPanelVisible)
            {
                ShowBotPanel();

                ArmorButton.gameObject.SetActive(true);
                _animArmorButton.Play("Appearance");
                // Blinks when any collected character has never played a round, and idles
                // otherwise.
                _animArmorButton.Play(GameData.Characters.Collected.Any(id => GameData.Characters.GetPlayedRoundCount(id) == 0) 
                    ? "Blinking" : "Idle");

                UpgradeTowerButton.gameObject.SetActive(true);
                _animUpgradeTowerButton.Play("Appearance");
                // Enabled once sessions reach TowerUnlockRound. While disabled, the icon is tinted
                // below full white on every colour channel.
                UpgradeTowerButton.interactable =
                    GameSettings.GameSessionsAmount >= GameSettings.TowerUnlockRound;

                var image =
                    UpgradeTowerButton.GetComponentsInChildren<Image>().FirstOrDefault(i => i.name == "Icon");
                if (image != null)
                {
                    image.color = UpgradeTowerButton.interactable ? Color.white : new Color(0.7529412f, 0.7529412f, 0.7529412f, 1f);
                }

                // Blinks only when the tower is below max level and the player has enough stars
                // for the next upgrade.
                if (GameData.Tower.CurrentLevel < GameData.Tower.MaxLevel &&
                    GameData.Resources.Stars >= GameData.Tower.GetLevelUpgradePrice(GameData.Tower.CurrentLevel))
                {
                    _animUpgradeTowerButton.Play("Blinking");
                }

                _kingsShopButton.gameObject.SetActive(true);
                _animKingChestStartScreenButton.Play("Appearance");
                    
                // Blinks once the next gift time has passed.
                if (GameData.NextGiftTime < UnbiasedTime.Instance.Now())
                {
                    _animKingChestStartScreenButton.Play("Blinking");
                }
                else
                {
                    _animKingChestStartScreenButton.Play("Idle");
                }
            }
            else
            {
                ArmorButton.gameObject.SetActive(false);

                HideBotPanel();
            }

            // Stricter than chestsPanelVisible: the session count alone does not show the chest
            // panel.
            if (GameData.Tutorial.IsFreeLockedChestUsed || _chestPanel.Slots.Any(s => s.State.Value != ChestSlot.SlotState.Empty))
            {
                _chestPanel.ShowChestsPanel();
            }

            CoinCounter.gameObject.SetActive(true);
            CoinImage.gameObject.SetActive(true);
            Star.gameObject.SetActive(true);
            StarsText.gameObject.SetActive(true);
            Crown.gameObject.SetActive(true);
            CrownsText.gameObject.SetActive(true);
            BestScore.gameObject.SetActive(true);
            // The best score shown is the high score of the current world.
            BestScore.SetParams(GameData.GetWorldHighscore((WorldName)LevelController.CurrentWorldName));

            // The hearts panel is shown after a 0.01 second delay instead of in this frame.
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.01f, () => HeartsPanel.Instance.Show());

            _startMenuScreen.Show(chestsPanelVisible);
        }
        else
        {
            DailyQuestsWindow.WasDisplayed = true;
            DailyQuestsWindow.Show(true);
            ShowBotPanel();
        }
    }

    /// <summary>
    /// Shows a minimal start screen for the intro: the tap prompt only, with the shop, armor and
    /// tower buttons hidden. It enables Go directly.
    /// </summary>
    public void StartScreenIntro()
    {
        _startMenuScreen.gameObject.SetActive(true);
        TapText.gameObject.SetActive(true);
        _kingsShopButton.gameObject.SetActive(false);
        ArmorButton.gameObject.SetActive(false);
        UpgradeTowerButton.gameObject.SetActive(false);
        
        IsUiActive = true;

        GameController.IsGoButtonActive = true;
    }

    public void ShowCoins()
    {
        CoinCounter.gameObject.SetActive(true);
        CoinImage.gameObject.SetActive(true);
    }

    [UsedImplicitly] // through UIController.Instance.HideStartMenu reference in .prefab
    public void HideStartMenu()
    {
        // The pending start-menu callback is stopped before the IsUiActive check, so it is
        // cancelled even while the UI is inactive.
        CoroutinesHolder.Stop(ref _showStartMenuCoroutinePointer);

        if (!IsUiActive) {
            return;
        }

        if (ArmorButton.IsActive())
        {
            _animArmorButton.Play("Disappearance");
        }

        TapText.gameObject.SetActive(false);

        if (UpgradeTowerButton.gameObject.activeSelf)
        {
            _animUpgradeTowerButton.Play("Disappearance");
        }

        BestScore.gameObject.SetActive(false);

        _startMenuScreen.Hide(false);

        _animKingChestStartScreenButton.Play("Disappearance");
        
        _chestPanel.HideChestsPanel();

        HeartsPanel.Instance.Hide();
    }
    
    /// <summary>
    /// Lighter hide used when opening the armor window. It does not cancel the pending start-menu
    /// callback, uses TempHide instead of Hide, and leaves the chest panel and hearts panel alone.
    /// </summary>
    public void HideStartMenuForArmor()
    {
        if (!IsUiActive) {
            return;
        }

        if (ArmorButton.IsActive())
        {
            _animArmorButton.Play("Disappearance");
        }
        
        if (UpgradeTowerButton.gameObject.activeSelf)
        {
            _animUpgradeTowerButton.Play("Disappearance");
        }

        _animKingChestStartScreenButton.Play("Disappearance");

        TapText.gameObject.SetActive(false);
        
        BestScore.gameObject.SetActive(false);
        
        _startMenuScreen.TempHide();
    }

    /// <summary>
    /// Switches start-menu objects fully off; GameStart schedules this two seconds after it plays
    /// their Disappearance animations.
    /// </summary>
    public void DeactivateStartMenu()
    {
        ArmorButton.gameObject.SetActive(false);
        UpgradeTowerButton.gameObject.SetActive(false);
        _kingsShopButton.gameObject.SetActive(false);
        _startMenuScreen.Hide(true);
        BotPanel.SetActive(false);
    }
    
    public void ShowSettings()
    {
        SettingsWindow.gameObject.SetActive(true);
        _settingsWinAnim.Play("DropDown");
    }

    /// <summary>
    /// When paused, resumes time unless the adventures window is open. When not paused, closing
    /// settings goes to GameOver, and the game-over screen's TryToActivate then decides whether to
    /// appear.
    /// </summary>
    public void HideSettings()
    {
        SettingsWindow.gameObject.SetActive(false);
        if (GameController.IsGamePaused)
        {
            if (!AdventuresWindow.gameObject.activeSelf)
            {
                GameController.IsGamePaused = false;
                Time.timeScale = 1;
            }
        }
        else
        {
            GameOver();
        }
    }

    /// <summary>
    /// Can be called repeatedly (by the chest window closing and by closing settings); the
    /// game-over screen decides each time whether to activate.
    /// </summary>
    public void GameOver()
    {
        _gameOverScreen.TryToActivate();
    }
    
    public void OfferRevive()
    {
        _gameOverScreen.OfferRevive();
        CurrencyBack.gameObject.SetActive(true);
        CoinCounter.gameObject.SetActive(true);
        CoinImage.gameObject.SetActive(true);
        Star.gameObject.SetActive(true);
        StarsText.gameObject.SetActive(true);
        Crown.gameObject.SetActive(true);
        CrownsText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlike HideAllCurrencyPanel, this keeps the coin counter and coin icon visible.
    /// </summary>
    public void HideCurrencyPanel()
    {
        CurrencyBack.gameObject.SetActive(false);
        Star.gameObject.SetActive(false);
        StarsText.gameObject.SetActive(false);
        Crown.gameObject.SetActive(false);
        CrownsText.gameObject.SetActive(false);
    }
    
    public void HideAllCurrencyPanel()
    {
        CurrencyBack.gameObject.SetActive(false);
        CoinCounter.gameObject.SetActive(false);
        CoinImage.gameObject.SetActive(false);
        Star.gameObject.SetActive(false);
        StarsText.gameObject.SetActive(false);
        Crown.gameObject.SetActive(false);
        CrownsText.gameObject.SetActive(false);
    }
    
    public void ShowCurrencyPanel()
    {
        CurrencyBack.gameObject.SetActive(true);
        CoinCounter.gameObject.SetActive(true);
        CoinImage.gameObject.SetActive(true);
        Star.gameObject.SetActive(true);
        StarsText.gameObject.SetActive(true);
        Crown.gameObject.SetActive(true);
        CrownsText.gameObject.SetActive(true);
    }

    public void HideGameOverMenu()
    {
        Score.gameObject.SetActive(false);
        BestScore.gameObject.SetActive(false);
        _gameOverScreen.Hide(false);
    }

    /// <summary>
    /// Closes the game-over screen, settings, ad reward and chest windows, then after 0.3 seconds
    /// shows one of three things. If the temp offer is open, it only hides it. Otherwise, if any
    /// daily quest is complete, it shows the quests window. Otherwise it runs ShowStartMenu. The
    /// delayed call is kept in _showStartMenuCoroutinePointer so it can be cancelled.
    /// </summary>
    public void GameReset()
    {
        _gameOverScreen.Hide(true);
        SettingsWindow.gameObject.SetActive(false);
        _adRewardWindow.Hide(true);
        _kingsChestWindow.Hide(true);
        GameController.IsGoButtonActive = true;
        
        CoroutinesHolder.AfterSeconds(ref _showStartMenuCoroutinePointer, 0.3f, () =>
        {
            if (TempOfferWindow.gameObject.activeSelf)
            {
                _tempOfferWindow.Hide(true);
            }
            else if (DailyQuestsWindow.ViewModels.Any(m => m.IsComplete))
            {
                DailyQuestsWindow.WasDisplayed = true;
                DailyQuestsWindow.Show(true);
                ShowBotPanel();
            }
            else
            {
                ShowStartMenu();
            }
        });

        // Guarded because no score script may exist in the scene.
        if (ScoreScript.Instance != null)
        {
            ScoreScript.Instance.GameRestart();
        }
        
        Score.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the start screen when play begins. It plays the Disappearance animations at once,
    /// hides the bottom panel after 0.2 seconds, switches the menu objects off after 2 seconds and
    /// cancels any pending start menu.
    /// </summary>
    public void GameStart()
    {
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.2f, () =>
        {
            HideBotPanel();
        });

        if (ArmorButton.IsActive())
        {
            _animArmorButton.Play("Disappearance");
        }

        TapText.gameObject.SetActive(false);

        if (UpgradeTowerButton.gameObject.activeSelf)
        {
            _animUpgradeTowerButton.Play("Disappearance");
        }
        BestScore.gameObject.SetActive(false);

        // The in-game score is not shown during the tutorial.
        if (!GameController.IsTutorial)
        {
            Score.gameObject.SetActive(true);
        }

        ArmorWindow.SetActive(false);


        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(2f, DeactivateStartMenu);
        CoroutinesHolder.Stop(ref _showStartMenuCoroutinePointer);



        // Example: on session 11 or later, a character playing its first round sets the rate
        // moment.
        if (GameSettings.GameSessionsAmount > 10 && GameData.Characters.GetPlayedRoundCount(GameController.PlayerCharacter.Id) == 0)
        {
            IsGoodRateButtonMoment = true;
        }

        _startMenuScreen.Hide(false);
        Crown.gameObject.SetActive(false);
        CrownsText.gameObject.SetActive(false);
        Star.gameObject.SetActive(false);
        StarsText.gameObject.SetActive(false);
        CurrencyBack.gameObject.SetActive(false);

        _animKingChestStartScreenButton.Play("Disappearance");
        
        _chestPanel.HideChestsPanel();

        HeartsPanel.Instance.Hide();
    }

    /// <summary>
    /// Static so any code can add coins; a negative amount subtracts. Update shows the new total
    /// and plays the coin sound on the next frame.
    /// </summary>
    public static void AddCoin(int CoinsNum)
    {
        GameController.Coins += CoinsNum;
    }

    /// <summary>
    /// Shows the weapon's name and icon in the weapon line and hides it again after two seconds.
    /// </summary>
    public void FindingAppear(Weapon weapon)
    {
        WeaponName.SetLocalizationKey(weapon.LocalizationKey);
        WeaponIcon.sprite = weapon.WeaponAcquisitionIcon;
        WeaponLine.gameObject.SetActive(true);
        _animWeapnLine.Play("Appear");
        CoroutinesHolder.AfterSeconds(ref _weaponLineCoroutinePointer, 2f, () =>
        {
            WeaponLine.SetActive(false);
        });
    }

    /// <summary>
    /// The red dragon armor is bought with 300 stars while locked; without enough stars, the
    /// not-enough screen opens for Stars. Any other id goes to the store purchase with
    /// "Armor_Window" as the source.
    /// </summary>
    public void BuyArmor()
    {
        if (_armorWindowSelectedHelmetId == "red_dragon_armor" &&
            !GameData.Characters.IsUnlocked("red_dragon_armor", false))
        {
            var crownsPrice = 300;
            if (GameData.Resources.Stars.Value >= crownsPrice)
            {
                GameData.Resources.Stars.Value -= crownsPrice;
                ItemsManager.Instance.GiveArmor(_armorWindowSelectedHelmetId, true, "Shop");
            }
            else
            {
                MonoSingleton<NotEnoughCrownsScreen>.Instance.Appear(ResourceType.Stars);
            }
        }
        else
        {
            MonoSingleton<Purchaser>.Instance.BuyProductId(_armorWindowSelectedHelmetId,
                "Armor_Window");
        }
    }

    /// <summary>
    /// Equip appears after two seconds. Share and close appear only outside the Helmets tutorial
    /// stage, so during that stage Equip is the only way out.
    /// </summary>
    private void ShowPurchaseWindowButtons()
    {
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(2f, () =>
        {
            _purchaseWindowEquipButton.SetActive(true);
            if (GameData.TutorialStage != TutorialStage.Helmets)
            {
                _purchaseWindowShareButton.SetActive(true);
                _purchaseWindowCloseButton.SetActive(true);
            }
        });
    }

    private void HidePurchaseWindowButtons()
    {
        _purchaseWindowEquipButton.SetActive(false);
        _purchaseWindowShareButton.SetActive(false);
        _purchaseWindowCloseButton.SetActive(false);
    }

    /// <summary>
    /// Clears every other screen and the currency HUD, then shows the reward window with staged
    /// effects: sounds at 0.45 and 0.57 seconds, and the light at 0.6 seconds. An unknown id is
    /// logged and nothing changes.
    /// </summary>
    public void ShowPurchaseWindow(string characterId, bool isNew)
    {
        var character = GameSettings.CharactersList.Find(c => c.Id == characterId);
        if (character == null)
        {
            Debug.LogError($"ShowPurchaseWindow: not found character with id: {characterId}");
            return;
        }

        if (_shopController.IsOpen)
        {
            _shopController.HideShop(true);
        }
        HideArmor(false);
        HideStartMenu();
        HideGameOverMenu();
        ScrollInterface.Hide();
        HideAllCurrencyPanel();

        BotPanel.SetActive(false);

        PurchaseWindow.gameObject.SetActive(true);
        ShowPurchaseWindowButtons();

        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.45f, () => { UiAudioManager.Instance.PlayPurchaseWindow1(); });
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.57f, () => { UiAudioManager.Instance.PlayPurchaseWindow2(); });

        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.6f, () => {_cartoonLightPurchaseWindow.gameObject.SetActive(true);});

        _animPurchaseWindow.Play("DropDown");
        PurchasedArmor.GetComponent<Image>().sprite = character.PreviewSprite;
        PurchasedArmor.GetComponent<Image>().SetNativeSize();
        
        // Only a new item sets the rate moment; a duplicate just changes the caption.
        if (isNew)
        {
            _youFoundText.SetLocalizationKey("You Found");
            IsGoodRateButtonMoment = true;
        }
        else
        {
            _youFoundText.SetLocalizationKey("Already in the collection");
        }

        _findName.SetLocalizationKey(character.Name);

        // Same slot filling as CheckArmor: slots beyond the weapon count keep their old sprites.
        var i = 0;
        foreach (var weapon in character.AvailableWeapons)
        {
            _purchaseWindowAvailableWeaponsIcons[i++].sprite = weapon.WeaponPaletteIcon;
        }
    }

    /// <summary>
    /// Closes the window and reactivates the UI. During a game over, it also resets both the game
    /// controller and this UI.
    /// </summary>
    public void OnClosePurchaseWindowClicked()
    {
        HidePurchaseWindow();
        UiActivator();

        UiAudioManager.Instance.PlayButtonClick();
        UiAudioManager.Instance.PlayWindowDisappear();

        if (GameController.isGameOver)
        {
            GameController.GameReset();
            GameReset();
        }
    }

    /// <summary>
    /// Equips the last item received. During a game over it resets; otherwise it rebuilds the hero
    /// with the new item.
    /// </summary>
    public void OnEquipButtonClicked()
    {
        HidePurchaseWindow();
        GameController.ItemsManager.EquipLast();
        UiAudioManager.Instance.PlayButtonClick();
        UiAudioManager.Instance.PlayWindowDisappear();

        if (GameController.isGameOver)
        {
            GameController.GameReset();
            GameReset();
        }
        else
        {
            GameController.SetHero();
        }
    }

    /// <summary>
    /// Shared by the close and equip paths. With the camera zoomed, it zooms out and clears the
    /// level's game-over flag; otherwise it reopens the start menu.
    /// </summary>
    public void HidePurchaseWindow()
    {
        _cartoonLightPurchaseWindow.gameObject.SetActive(false);
        PurchaseWindow.gameObject.SetActive(false);


        if (LevelController.Instance.CameraScript.IsZoomed)
        {
            LevelController.Instance.ZoomOutHero();
            LevelController.Instance._isGameOver = false;
        }
        else
        {
            ShowStartMenu();
        }

        HidePurchaseWindowButtons();
    }

    public void UiDeactivator()
    {
        IsUiActive = false;
    }

    public void UiActivator()
    {
        IsUiActive = true;
    }

    //Pause for tutorial
    public void IntroPause()
    {
        Debug.Log("IntroPause");
        TapText.gameObject.SetActive(true);
        IsUiActive = true;

        if (GameController.IntroBlock == 0)
        {
            return;
        }

        UnlockLine.gameObject.SetActive(true);
        _animUnlockLine.Play("Appear");
        // Invoke looks the method up by name, so renaming HideUnlockLine would silently stop the
        // line from hiding.
        Invoke("HideUnlockLine", 5);

        ShowBotPanel();
    }

    public void HideUnlockLine()
    {
        _animUnlockLine.Play("Hide");
    }

    public void ShowCurtains()
    {
        TopCurtain.gameObject.SetActive(true);
        BotCurtain.gameObject.SetActive(true);
        _animTopCurtain.Play("Appear");
        _animBotCurtain.Play("Appear");
    }

    /// <summary>
    /// Plays the hide animations and switches both curtains off one second later.
    /// </summary>
    public void HideCurtains()
    {
        _animTopCurtain.Play("Hide");
        _animBotCurtain.Play("Hide");
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(1f, DestroyCurtains);
    }

    private void DestroyCurtains()
    {
        TopCurtain.gameObject.SetActive(false);
        BotCurtain.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the HUD, then shows the flash window after three seconds. FlashWindowAppear hides it
    /// four seconds after that, so it is visible from about 3 to 7 seconds after this call.
    /// </summary>
    public void HideUi()
    {
        HideGameOverMenu();
        TopCurtain.gameObject.SetActive(false);
        Star.SetActive(false);
        StarsText.gameObject.SetActive(false);
        Crown.SetActive(false);
        CrownsText.gameObject.SetActive(false);
        CoinCounter.gameObject.SetActive(false);
        _weaponPalette.Hide();
        CoinImage.gameObject.SetActive(false);
        Score.gameObject.SetActive(false);
        BestScore.gameObject.SetActive(false);
        ScrollInterface.Hide();
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(3f, FlashWindowAppear);
    }

    public void FlashWindowAppear()
    {
        _flashWindow.gameObject.SetActive(true);
        _animFlashWindow.Play("Appear");
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(4f, FlashWindowHide);
    }

    private void FlashWindowHide()
    {
        _flashWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the bottom panel and the custom share button.
    /// </summary>
    public void ShowCustomShareButton()
    {
        ShowBotPanel();
        CustomShareButton.gameObject.SetActive(true);
    }
}
