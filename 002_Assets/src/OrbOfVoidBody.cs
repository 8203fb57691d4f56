/*
 * A MonoBehaviour whose Start and Update are empty, so it adds no behavior of its own.
 */
using UnityEngine;

public class OrbOfVoidBody : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
