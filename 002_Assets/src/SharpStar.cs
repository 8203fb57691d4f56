/*
 * A flying follower that plays its Rotation animation on every shot, after the base shot logic
 * runs.
 */
using UnityEngine;

public class SharpStar : FlyingFollower
{
    private Animator _animator;

    protected override void Start()
    {
        base.Start();
        _animator = GetComponent<Animator>();
    }

    public override void Shot(bool repeat, bool ultimate)
    {
        base.Shot(repeat, ultimate);

        _animator.Play("Rotation");
    }
}
