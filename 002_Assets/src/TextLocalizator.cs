/*
 * Keeps a TMP text showing the localized string for its key, formatted with optional parameters.
 * The text is rewritten whenever the key, the parameters or the language change while the
 * component is enabled. An empty key in the Inspector makes the label's initial text the key.
 */
using Assets.Scripts.Localization;
using TMPro;
using UnityEngine;

public class TextLocalizator : MonoBehaviour
{
    [SerializeField]
    private string _localizationKey;

    private object[] _params;
    private TMP_Text _label;

    private TMP_Text Label
    {
        get { return _label != null ? _label : (_label = GetComponent<TMP_Text>()); }
    }

    private void Awake()
    {
        if (string.IsNullOrEmpty(_localizationKey))
        {
            _localizationKey = Label.text;
        }
    }

    private void OnEnable()
    {
        LocalizationText.Language.Changed += LanguageOnChanged;
        UpdateText();
    }

    private void OnDisable()
    {
        LocalizationText.Language.Changed -= LanguageOnChanged;
    }

    public void SetLocalizationKey(string key)
    {
        _localizationKey = key;
        UpdateText();
    }

    public void SetParams(params object[] args)
    {
        _params = args;
        UpdateText();
    }

    private void LanguageOnChanged(SystemLanguage language)
    {
        UpdateText();
    }

    private void UpdateText()
    {
        if (string.IsNullOrEmpty(_localizationKey))
        {
            Label.text = string.Empty;
            return;
        }

        var text = LocalizationText.GetText(_localizationKey);
        // Format runs only when parameters are set, so plain texts containing braces are shown as
        // they are.
        Label.text = _params != null && _params.Length > 0 ? string.Format(text, _params) : text;
    }
}
