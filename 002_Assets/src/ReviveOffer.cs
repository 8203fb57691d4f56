/*
 * Runs a timed revive offer after a round is lost, letting the player continue by paying crowns,
 * by watching a rewarded video, or by declining, which ends the game. Show fills in the price and
 * UI state and starts the countdown, and activating the object runs OnEnable to hook up the input,
 * ad and button handlers. Update drains the timer, declines when it runs out and refreshes the ad
 * button. Every outcome deactivates the object, which unhooks those handlers again. The revive
 * count lives across offers within a round, raising the price in some worlds, and is reset when
 * the round finishes.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Extentions;
using Assets.Scripts;

public class ReviveOffer : MonoBehaviour
{
    #region singleton

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened offer.
    /// </summary>
    public static ReviveOffer Instance;

    #endregion

    #region fields

    //стринги для покупки за короны
    [SerializeField] private GameObject _crownsBlock;
    [SerializeField] private TextMeshProUGUI _crownPrice;
    /// <summary>
    /// Set in Show; besides the crown cost, it also gates the ad option, which needs a price below
    /// 20.
    /// </summary>
    private int _revivePrice;

    //стринг для обучения
    [SerializeField]
    private TextMeshProUGUI _freeText;

    //обучающий контроллер
    [SerializeField] private TutorialController _tutorialController;

    //кнопка назад
    [SerializeField] private BackButtonHandler _backButtonHandler;
    //графика полоски
    [SerializeField] private Slider _slider;
    /// <summary>
    /// Each Show restarts the countdown from this value, and the slider displays the remaining
    /// seconds directly.
    /// </summary>
    [SerializeField] private float _availableTime;
    private float _curTimer;
    private bool _isCounting;

    //оффер при первом цикле обучения
    private bool _isTutorial;

    [SerializeField] private Button _yesButton;
    [SerializeField] private Button _noButton;
    [SerializeField] private Button _adButton;
    [SerializeField] private GameObject _adButtonAvailableBack;
    [SerializeField] private GameObject _adButtonDisabledBack;
    [SerializeField]
    private TextLocalizator _adUnavailableHint;

    [SerializeField]
    private string _maxAdPointsReached;
    [SerializeField]
    private string _videoNotLoaded;
    [SerializeField]
    private string _adNotAvailable;

    /// <summary>
    /// Availability has no field of its own: it is read back from whether the available background
    /// is active.
    /// </summary>
    private bool IsAdButtonAvailable
    {
        get { return _adButtonAvailableBack.activeSelf; }
        set
        {
            _adButtonAvailableBack.SetActive(value);
            _adButtonDisabledBack.SetActive(!value);
        }
    }

    //количество воскрешений за раунд
    private int _curRevivesNum;

    //константа цены воскрешения в приключении
    [SerializeField]
    private int _adventuresReviveBasePrice;

    #endregion

    #region properties
    /// <summary>
    /// True exactly while the object is enabled.
    /// </summary>
    public static bool IsShown { get; private set; }
    #endregion

    #region methods

    private void Awake()
    {
        _backButtonHandler.CloseMethod = NoButtonOnClick;
        Instance = this;
        // Subscribed in Awake rather than OnEnable so the revive count is still reset while the
        // offer is hidden.
        GameController.RoundFinished += OnRoundFinished;
    }

    private void OnDestroy()
    {
        GameController.RoundFinished -= OnRoundFinished;
    }

    private void OnEnable()
    {
        IsShown = true;
        InputManager.TouchStarted += OnTouchStarted;
        AdManager.AdFinished += AdManagerOnAdFinished;
        _yesButton.onClick.AddListener(YesButtonOnClick);
        _noButton.onClick.AddListener(NoButtonOnClick);
        _adButton.onClick.AddListener(AdButtonOnClick);
    }

    private void OnDisable()
    {
        IsShown = false;
        InputManager.TouchStarted -= OnTouchStarted;
        AdManager.AdFinished -= AdManagerOnAdFinished;
        _yesButton.onClick.RemoveListener(YesButtonOnClick);
        _noButton.onClick.RemoveListener(NoButtonOnClick);
        _adButton.onClick.RemoveListener(AdButtonOnClick);
    }

    private void OnRoundFinished()
    {
        _curRevivesNum = 0;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        this.GetComponent<Animator>().Play("Appearance");

        _adUnavailableHint.gameObject.SetActive(false);

        // Outside Tropics and Ghostland the price follows the score: 80 points costs 5, 150 costs
        // 10, 250 costs 20. Inside them it doubles per revive this round: with base 5, the third
        // offer costs 5 * 2^2 = 20.
        if (LevelController.CurrentWorldName != WorldName.Tropics && LevelController.CurrentWorldName != WorldName.Ghostland)
        {
            #region calculating price
            if (GameController.Points < 200) _revivePrice = GameController.Points < 100 ? 5 : 10;
            else _revivePrice = 20;
            #endregion
        }
        else
        {
            _revivePrice = _adventuresReviveBasePrice * (int) Math.Pow(2, _curRevivesNum);
        }

        _crownPrice.text = _revivePrice.ToString();

        _curTimer = _availableTime;

        _crownsBlock.SetActive(true);
        _freeText.gameObject.SetActive(false);

        ScoreScript.Instance.GameOver();

        // The decline button stays hidden until a crown or ad attempt pauses the countdown.
        _noButton.gameObject.SetActive(false);

        _isCounting = true;
        _isTutorial = false;

        // Until the first revive is used, it is free: the price is hidden, and the countdown and
        // tap penalty are both off.
        if (!GameData.Tutorial.IsReviveUsed)
        {
            _crownsBlock.SetActive(false);
            _freeText.gameObject.SetActive(true);
            _isCounting = false;
            _isTutorial = true;
        }

        //иниц. обучения
        _tutorialController.LaunchTutorial();
    }

    void Update()
    {
        if (_isCounting)
        {
            _curTimer -= Time.deltaTime;
        }

        // Clamps the slider at zero, since taps can push the timer below it.
        _slider.value = _curTimer >= 0 ? _curTimer : 0;

        //если время вышло, закр. офф.
        if (_curTimer <= 0)
        {
            // Declining deactivates the object, so this runs only once per timeout.
            NoButtonOnClick();
        }

        IsAdButtonAvailable = AdManager.Instance.IsRewardedVideoAdReady && GameData.Tutorial.IsReviveUsed && _revivePrice < 20;
    }

    //клик на да - воскр за короны
    void YesButtonOnClick()
    {
        // The free tutorial revive does not count toward the doubling price.
        if (!GameData.Tutorial.IsReviveUsed)
        {
            GameData.Tutorial.IsReviveUsed = true;
            Revive();
        }
        else
        {
            //если кол. корон не хватает
            if (_revivePrice > GameData.Resources.Crowns.Value)
            {
                // Pausing the timer and showing the decline button lets the player leave instead
                // of timing out behind the crowns screen.
                NotEnoughCrownsScreen.Instance.Appear(ResourceType.Crowns);
                _isCounting = false;
                _noButton.gameObject.SetActive(true);
            }
            //если короны есть
            else
            {
                GameData.Resources.Crowns.Value -= _revivePrice;
                UiAudioManager.Instance.PlayCollectCurrency();

                Revive();

                _curRevivesNum++;
            }
        }
    }

    //клик на видеорекламу - воскр за рекламу
    void AdButtonOnClick()
    {
        // Any press on the ad button stops the countdown, even when no ad can be shown.
        _isCounting = false;

        _noButton.gameObject.SetActive(true);

        // Outside the two adventure worlds, the hint reads as a score limit above 200 points and
        // otherwise as a video not loaded; inside them, a hint appears only once the price has
        // reached 20.
        if (!IsAdButtonAvailable)
        {
            if (LevelController.CurrentWorldName != WorldName.Tropics && LevelController.CurrentWorldName != WorldName.Ghostland)
            {
                _adUnavailableHint.gameObject.SetActive(true);
                _adUnavailableHint.SetLocalizationKey(GameController.Points > 200 ? _maxAdPointsReached : _videoNotLoaded);
            }
            else if (_revivePrice >= 20)
            {
                _adUnavailableHint.gameObject.SetActive(true);
                _adUnavailableHint.SetLocalizationKey(_adNotAvailable);
            }

            return;
        }

        // The revive itself arrives through the AdFinished event matched on this tag; this
        // callback only disables the button.
        AdManager.Instance.ShowRewardedAd("Revive", result =>
        {
            if (result)
            {
                IsAdButtonAvailable = false;
            }
        });
    }

    //клик на нет - без воскр
    void NoButtonOnClick()
    {
        MonoSingleton<GameController>.Instance.OnGameOver(false);
        gameObject.SetActive(false);
    }

    private void OnTouchStarted(GameObject[] touchedObjects)
    {
        // Taps that hit any object, such as the buttons, are ignored; a tap on empty space costs
        // one second outside the tutorial.
        if ((touchedObjects.Length > 0))
        {
            return;
        }

        if (!_isTutorial) _curTimer--;
    }

    private void AdManagerOnAdFinished(string adTag)
    {
        // Must match the tag passed to ShowRewardedAd above.
        if (adTag == "Revive")
        {
            Revive();
            _curRevivesNum++;
        }
    }

    void Revive()
    {
        // Revive clears the game-over HUD and restores the score before GameController resumes
        // play, then deactivates the offer.
        RoundProgressView.Instance.Hide();
        ScoreScript.Instance.GameRestart();
        MonoSingleton<GameController>.Instance.UIController.HideCurrencyPanel();
        ScoreScript.Instance.GameRestart();
        MonoSingleton<GameController>.Instance.OnRevive();
        HeartsPanel.Instance.Hide();

        gameObject.SetActive(false);
    }

    #endregion
}
