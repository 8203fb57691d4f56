/*
 * Ad button on a chest slot whose label is set by a localization key.
 */
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using UnityEngine;

public class ChestSlotAdButton : ButtonComponent
{
    [SerializeField] private TextLocalizator _textLable;
    
    public void SetTextLable(string text)
    {
        _textLable.SetLocalizationKey(text);
    }
}
