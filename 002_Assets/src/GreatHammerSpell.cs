/*
 * A scroll that drops a GreatHammer on the enemies. Cast shows the cast object and plays its
 * animation. BreakCast and Interrupt set the animator's Break flag. Use spawns the hammer, links
 * it back to this scroll, and restarts KillCounter. The hammer calls Kill for each monster it
 * finishes, and from the third kill on a short slow motion runs.
 */
using Assets.Scripts.Extentions;
using System.Collections;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class GreatHammerSpell : Scroll
{
    [SerializeField]
    private GameObject _castObj;
    [SerializeField]
    private GreatHammer _greatHammerPref;
    private IEnumerator _hideCoroutinePointer;
    private IEnumerator _hitInterruptor;

    [SerializeField]
    private Animator _animator;

    public override SpellType SpellType => SpellType.GreatHammer;

    protected override void Start()
    {
        base.Start();
    }

    public override void Cast()
    {
        // Cancels any pending hide stored in _hideCoroutinePointer before the cast object is
        // shown.
        CoroutinesHolder.Stop(ref _hideCoroutinePointer);
        _castObj.gameObject.SetActive(true);
        _animator.Play("Cast");
        _animator.SetBool("Break", false);
    }

    public override void BreakCast()
    {
        _animator.SetBool("Break", true);
    }

    public override void Use()
    {
        base.Use();
        _castObj.gameObject.SetActive(true);
        _animator.SetBool("Break", false);
        IsReady = false;
        _animator.SetBool("Break", true);
        // The hammer appears 4 units right of and 15 above the scroll and 1 unit lower on z,
        // keeping the prefab rotation.
        var hammer = Instantiate(_greatHammerPref, transform.position + new Vector3(4f, 15f, -1f), _greatHammerPref.transform.rotation);
        // This link supplies the hammer's damage and owner, and lets it call Kill; without it
        // Attack deals no damage.
        hammer.Scroll = this;
        _castObj.gameObject.SetActive(false);
        // Kill counting restarts with each Use.
        KillCounter = 0;
    }

    public override void Interrupt()
    {
        _animator.SetBool("Break", true);
    }

    public override void Kill()
    {
        KillCounter++;
        // Example: on the third kill, time slows to 0.2 after 0.1 seconds and returns to 1 after
        // 0.3 seconds; each later kill repeats this.
        if (KillCounter >= 3)
        {
            CoroutinesHolder.Instance.AfterSeconds(0.1f, () => { Time.timeScale = 0.2f; });
            CoroutinesHolder.Instance.AfterSeconds(0.3f, () => { Time.timeScale = 1f; });
        }
    }
}
