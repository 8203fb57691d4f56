/*
 * Adds nothing; all behaviour comes from FlyingFollower.
 */
using UnityEngine;

public class FireFly : FlyingFollower
{
    
}
