/*
 * Changes the localization language from button clicks: each button's object name is parsed as a
 * SystemLanguage member and assigned to LocalizationText.Language.Value. The click handlers are
 * attached in Awake and detached in OnDestroy.
 */
using System;
using Assets.Scripts.Localization;
using Assets.Scripts.UI.Components;
using UnityEngine;

public class LanguageWindow : MonoBehaviour
{
    [SerializeField] private ButtonComponent[] _buttonComponents;

    private void Awake()
    {
        foreach (var buttonComponent in _buttonComponents)
        {
            buttonComponent.Click += ButtonComponentOnClick;
        }
    }

    private void OnDestroy()
    {
        foreach (var buttonComponent in _buttonComponents)
        {
            buttonComponent.Click -= ButtonComponentOnClick;
        }
    }

    private void ButtonComponentOnClick(ButtonComponent component)
    {
        // Enum.Parse here is case-sensitive and throws ArgumentException if the name is not a
        // SystemLanguage member; a button named "French" selects SystemLanguage.French.
        LocalizationText.Language.Value = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), component.name);
    }
}
