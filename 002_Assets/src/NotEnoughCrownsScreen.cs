/*
 * A singleton popup shown when the player lacks crowns, stars or coins. Appear turns on the
 * message for the given resource, adds the free-chest ad button only for coins when a rewarded ad
 * is ready, then shows the screen and plays a failure haptic. Hide turns every part off, so the
 * next Appear starts clean.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using UnityEngine;

public class NotEnoughCrownsScreen : MonoSingleton<NotEnoughCrownsScreen> {
    [SerializeField] private GameObject _screen;

    [SerializeField] private GameObject _crownsTest;
    [SerializeField] private GameObject _starsTest;
    [SerializeField] private GameObject _coinsTest;
    [SerializeField] private WatchAdButton _freeChest;
    [SerializeField] private BackButtonHandler _backButtonHandler;

    /// <summary>
    /// The click subscription made here lasts for the object's lifetime and is removed in
    /// OnDestroy.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        _freeChest.Initialize();
        _freeChest.Click += FreeChestOnClick;
        _backButtonHandler.CloseMethod = Hide;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        _freeChest.Click -= FreeChestOnClick;
    }

    /// <summary>
    /// Clicking the free-chest button only closes the screen.
    /// </summary>
    private void FreeChestOnClick(ButtonComponent buttonComponent) {
        Hide();
    }

    public void Appear(ResourceType resourceType) {
        // Any other resource type shows the screen with no message enabled.
        switch (resourceType) {
            case ResourceType.Crowns:
                _crownsTest.gameObject.SetActive(true);
                break;
            case ResourceType.Stars:
                _starsTest.gameObject.SetActive(true);
                break;
            case ResourceType.Coins:
                _coinsTest.gameObject.SetActive(true);
                if (AdManager.Instance.IsRewardedVideoAdReady) {
                    _freeChest.gameObject.SetActive(true);
                }
                break;
        }
        _screen.gameObject.SetActive(true);
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
    }

    /// <summary>
    /// All three messages are reset so that a message from an earlier Appear doesn't remain visible
    /// next to the new one.
    /// </summary>
    public void Hide() {
        _crownsTest.gameObject.SetActive(false);
        _starsTest.gameObject.SetActive(false);
        _coinsTest.gameObject.SetActive(false);
        _screen.gameObject.SetActive(false);
        _freeChest.gameObject.SetActive(false);
    }
}
