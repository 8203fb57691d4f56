/*
 * In-round HUD for the selected spell scroll. When a round starts, an active (non-passive) spell's
 * icon, a flash animation, an energy bar, a dark background and a beacon are shown. Something
 * outside calls UpdateEnergy to fill the bar and switch the ready look, and the end of a round
 * hides it all. The Animator is fetched in Start, so SetSpellIcon needs Start to have run first.
 */
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;
using UnityEngine.UI;

public class ScrollInterface : MonoBehaviour
{
	[SerializeField] private Image _scrollImage;
    [SerializeField] private Image _flashImage;
    [SerializeField] private Slider _energySlider;
    [SerializeField] private Image _darkBackground;
    [SerializeField] private Color _notReadyColor;
    [SerializeField] private Color _readyColor;
    [SerializeField] private GameObject _beacon;


    /// <summary>
    /// Last readiness that was applied, starting at false. It lets UpdateEnergy restyle the scroll
    /// only when readiness changes.
    /// </summary>
    private bool _isReady;

    private Animator _flashAnimator;

    private void Start()
    {
        _flashAnimator = _flashImage.gameObject.GetComponent<Animator>();
        GameController.RoundStarted += GameControllerOnRoundStarted;
        GameController.RoundFinished += Hide;
    }

    private void OnDestroy()
    {
        GameController.RoundStarted -= GameControllerOnRoundStarted;
        GameController.RoundFinished -= Hide;
    }

    private void GameControllerOnRoundStarted()
    {
        // Nothing is shown when no spell is selected or the spell is passive. Missing spell data
        // is logged as an error and also shows nothing.
        if (GameData.Tower.SelectedSpellType.Value.HasValue)
        {
            var dictionaryElement = SpellsData.GetElementBySpellType(GameData.Tower.SelectedSpellType.Value.Value);
            if (dictionaryElement == null)
            {
                Debug.LogError($"Unable to get spell data for spell type: {GameData.Tower.SelectedSpellType.Value}");
                return;
            }
            if (!dictionaryElement.Value.IsPassive)
            {
                SetSpellIcon(dictionaryElement);
                // The beacon is lit at round start whatever the ready state is, and the next
                // change in readiness sets it again.
                _beacon.gameObject.SetActive(true);
            }
        }
    }

    public void SetSpellIcon(SpellsData.DictionaryElement spellData)
    {
        _scrollImage.sprite = spellData.Value.Icon;
        _scrollImage.gameObject.SetActive(true);
        _flashImage.gameObject.SetActive(true);
        _flashAnimator.Play("ScrollUiFlash");
        _energySlider.gameObject.SetActive(true);
        _darkBackground.gameObject.SetActive(true);
    }

    public void UpdateEnergy(int curEnergy, int maxEnergy, bool isReady)
    {
        // The float cast avoids integer division. For example, 3 of 4 gives 0.75, where int
        // division would give 0.
        _energySlider.value = curEnergy / (float) maxEnergy;
        // The bar updates on every call, but the colour and beacon change only when readiness
        // flips. For example, a false call right after startup changes nothing, because _isReady
        // starts false.
        if (isReady == _isReady)
        {
            return;
        }
        _scrollImage.color = isReady ? _readyColor : _notReadyColor;
        _isReady = isReady;
        if (isReady)
        {
            _beacon.gameObject.SetActive(true);
        }
        else
        {
            _beacon.gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        _scrollImage.gameObject.SetActive(false);
        _energySlider.gameObject.SetActive(false);
        _flashImage.gameObject.SetActive(false);
        _darkBackground.gameObject.SetActive(false);
        _beacon.gameObject.SetActive(false);
    }
}
