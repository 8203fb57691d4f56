/*
 * Four buttons that each open a fixed web page (two privacy policies, terms of service and
 * advertising choices) through Application.OpenURL. Listeners are attached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrivacyWindow : MonoBehaviour
{
    [SerializeField] private Button _alvaRaPrivacyButton;
    [SerializeField] private Button _landezaPrivacyButton;
    [SerializeField] private Button _termOfServiceButton;
    [SerializeField] private Button _advertisingChoicesButton;

    /// <summary>
    /// Listeners are added once per component instance, and none is ever removed.
    /// </summary>
    private void Awake()
    {
        _alvaRaPrivacyButton.onClick.AddListener(AlvaRaPrivacyButtonOnClicked);
        _landezaPrivacyButton.onClick.AddListener(LandezaPrivacyButtonOnClicked);
        _termOfServiceButton.onClick.AddListener(TermOfServiceButtonOnClicked);
        _advertisingChoicesButton.onClick.AddListener(AdvertisingChoicesButtonOnClicked);
    }

    /// <summary>
    /// Privacy policy page on the same host as the terms and advertising pages.
    /// </summary>
    private void AlvaRaPrivacyButtonOnClicked()
    {
        Application.OpenURL("http://games.publisher.example/en/PrivacyPolicy.html");
    }

    private void LandezaPrivacyButtonOnClicked()
    {
        // A second privacy policy page, on a different host from the other three.
        Application.OpenURL("http://developer.example/privacy");
    }

    private void TermOfServiceButtonOnClicked()
    {
        Application.OpenURL("http://games.publisher.example/en/TermsOfService.html");
    }

    private void AdvertisingChoicesButtonOnClicked()
    {
        Application.OpenURL("http://games.publisher.example/en/AdvertisingChoices.html");
    }
}
