/*
 * A flying follower that uses FlyingFollower's behavior unchanged.
 */
using UnityEngine;

public class StormButterfly : FlyingFollower
{
}
