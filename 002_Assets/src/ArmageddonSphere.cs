/*
 * Overrides Start so that it only assigns its own transform to Transform.
 */
using UnityEngine;

public class ArmageddonSphere : FlyingFollower
{
    protected override void Start()
    {
        Transform = transform;
    }
}
