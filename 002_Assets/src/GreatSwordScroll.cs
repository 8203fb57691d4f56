/*
 * A scroll for a magic sword. Cast cancels a pending hide, shows the sword, and plays the cast
 * animation. Use plays the slash, hides the sword one second later, and after 0.1 seconds shakes
 * the camera and plays the scroll's sound unless sounds are off.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class GreatSwordScroll : Scroll
{
	private Animator _animator;
	[SerializeField]
	private GameObject _sword;

	private IEnumerator _hideCoroutinePointer;

	public override SpellType SpellType => SpellType.MagicSword;

	protected override void Start()
	{
		base.Start();
		_animator = GetComponent<Animator>();
	}

	public override void Cast()
	{
		// Stops a hide left by the previous Use, so that hide can't switch the sword off during
		// this cast.
		CoroutinesHolder.Stop(ref _hideCoroutinePointer);
		_sword.gameObject.SetActive(true);
		_animator.Play("GreatSwordCast");
		_animator.SetBool("Break", false);
	}

	public override void BreakCast()
	{
		_animator.SetBool("Break", true);
	}

	public override void Use()
	{
		base.Use();
		_sword.gameObject.SetActive(true);
		_animator.SetBool("Break", false);
		_animator.Play("GreatSwordSlash");

        // The ref overload stores the coroutine in _hideCoroutinePointer so that Cast can cancel
        // it.
        CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 1f, () => { _sword.gameObject.SetActive(false);});

        CoroutinesHolder.Instance.AfterSeconds(0.1f, () =>
        {
            CameraScript.Shake();
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                AudioSource.Play();
            }
        });
        // KillCounter restarts with each slash.
        KillCounter = 0;
	}
}
