/*
 * Button that makes the player character use a scroll when clicked. It subscribes in Awake and
 * unsubscribes in OnDestroy, keeping the handler for the object's whole lifetime.
 */
using Assets.Scripts.UI.Components;
using UnityEngine;

public class ScrollButton : ButtonComponent
{
	protected override void Awake()
	{
        base.Awake();
        Click += OnClick;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Click -= OnClick;
    }

    private void OnClick(ButtonComponent buttonComponent)
    {
        GameController.PlayerCharacter.UseScroll();
    }
}
