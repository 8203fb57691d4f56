/*
 * Confirmation window for restoring hearts. During the ReviveStartScreen tutorial stage it shows
 * only the free button and restores hearts without charging. Otherwise it charges _recoverPrice
 * crowns, or opens the not-enough-crowns screen when the balance is short. A successful restore
 * plays the currency sound, refills hearts and closes the window.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Tutorial;
using UnityEngine;
using Assets.Scripts.UI;

public class BuyHeartsConfirmationWindow : MonoBehaviour
{


    [SerializeField]
    private GameObject _buyHeartsButton;
    [SerializeField]
    private GameObject _getFreeHeartsButton;
    [SerializeField]
    private GameObject _closeWindow;

    [SerializeField] private int _recoverPrice;

    private void OnEnable()
    {
        _buyHeartsButton.SetActive(GameData.TutorialStage != TutorialStage.ReviveStartScreen);
        _getFreeHeartsButton.SetActive(GameData.TutorialStage == TutorialStage.ReviveStartScreen);
        _closeWindow.SetActive(GameData.TutorialStage != TutorialStage.ReviveStartScreen);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Buy()
    {
        if (GameData.TutorialStage != TutorialStage.ReviveStartScreen)
        {
            // A price equal to the balance is allowed and leaves zero crowns.
            if (_recoverPrice > GameData.Resources.Crowns.Value)
            {
                MonoSingleton<NotEnoughCrownsScreen>.Instance.Appear(ResourceType.Crowns);
                return;
            }
            GameData.Resources.Crowns.Value -= _recoverPrice;
        }
        UiAudioManager.Instance.PlayCollectCurrency();
        HeartsPanel.Instance.RestoreHearts();

        gameObject.SetActive(false);
    }
}
