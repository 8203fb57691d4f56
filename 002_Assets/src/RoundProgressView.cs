/*
 * Fills a slider to show how far the round's points reach toward the distance needed to save the
 * next unavailable follower. Show picks that follower, sets its icon and name and the player's
 * sprite, and sets the slider's maximum to the required distance. It then starts the fill after
 * half a second. Update scales the points by the curve over _updateTime seconds, and at the end
 * plays the hero's fall animation and shows the points. Hide resets the view so Show can run
 * again.
 */
using System.Linq;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoundProgressView : MonoBehaviour
{
    [SerializeField]
    private GameObject _roundProgressView;
    [SerializeField]
    private GameObject _hero;
    [SerializeField]
    private TextMeshProUGUI _pointsLable;
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private AnimationCurve _curve;
    [SerializeField]
    private Image _finishTarget;
    [SerializeField]
    private TextLocalizator _finishText;

    /// <summary>
    /// Assigned in Start, so it is null until this component's Start has run.
    /// </summary>
    public static RoundProgressView Instance;
    private bool _isUpdating;
    [SerializeField]
    private float _updateTime;

    private float _updateTimer;
    private int _points;
    private int _finishPoints;

    void Start()
    {
        Instance = this;
    }

    void Update()
    {
        if (_isUpdating)
        {
            _updateTimer += Time.deltaTime;
            if (_updateTimer >= _updateTime)
            {
                _updateTimer = _updateTime;
                _isUpdating = false;
                _hero.GetComponent<Animator>().Play("Fall");
                _pointsLable.gameObject.SetActive(true);
                _pointsLable.text = _points.ToString();
            }
            // The curve maps elapsed fraction to fill. For example, with 200 points, _updateTime 2
            // and a timer of 1, the slider gets 200 times the curve's value at 0.5. The timer is
            // clamped first, so the last frame evaluates the curve at exactly 1.
            _slider.value = _points * _curve.Evaluate(_updateTimer / _updateTime);
        }
    }

    public void Show(int points)
    {
        // Returns while the view is already showing, so Hide must run before the next round's
        // progress can be shown.
        if (_roundProgressView.activeSelf) return;
        //ищем следующего недоступного компаньона
        var nextFollowerData = SingletonResourcesAsset<FollowersData>.Instance.FirstOrDefault(d => !GameData.Followers.GetIsFollowerAvailable(d.Key));

        //закр. если все открыли
        if (nextFollowerData == null || nextFollowerData.Value.FollowerSaveDistance == -1 || LevelController.CurrentWorldName == Assets.Scripts.Game.WorldName.Tropics || LevelController.CurrentWorldName == Assets.Scripts.Game.WorldName.Ghostland) return;


        //получаем картинку и надпись для финишера
        _finishTarget.sprite = nextFollowerData.Value.IconProgressView;
        _finishTarget.SetNativeSize();
        _finishText.SetLocalizationKey(nextFollowerData.Value.Name);

        //картинка играющего игрока
        _hero.GetComponent<Image>().sprite = GameController.PlayerCharacter.PreviewSprite;
        _hero.GetComponent<Image>().SetNativeSize();

        _points = points;
        _finishPoints = nextFollowerData.Value.FollowerSaveDistance;
        _roundProgressView.SetActive(true);
            


        // Falcon and Fay use the floating animation, and every other follower type jumps.
        if (nextFollowerData.Value.Follower.FollowerType != FollowerType.Falcon && nextFollowerData.Value.Follower.FollowerType != FollowerType.Fay)//Falcon - птичка в прогрессбаре
        {
            _finishTarget.GetComponent<Animator>().Play("Jump");
        }
        else if (nextFollowerData.Value.Follower.FollowerType == FollowerType.Falcon|| nextFollowerData.Value.Follower.FollowerType == FollowerType.Fay)//Falcon - птичка в прогрессбаре
        {
            _finishTarget.GetComponent<Animator>().Play("FalconFloating");
        }

        // The slider's range is the follower's save distance, so the fill shows the points as a
        // share of that distance.
        _slider.maxValue = _finishPoints;
        _updateTimer = 0;

        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.5f, () => _isUpdating = true);
    }

    public void Hide()
    {
        _roundProgressView.SetActive(false);
        _points = 0;
        _isUpdating = false;
        _slider.value = 0;
        _pointsLable.gameObject.SetActive(false);
    }
}
