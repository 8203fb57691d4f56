/*
 * A light that destroys itself when it leaves the camera view, or on game reset if it was never
 * seen.
 */
using UnityEngine;

public class LockedChestLight : MonoBehaviour
{
    private bool _isVisible;

    void Start()
    {
        // The static event holds this handler until OnDestroy removes it.
        GameController.Reset += OnGameReset;
    }

    void Update()
    {
    }

    void OnBecameVisible()
    {
        _isVisible = true;
    }

    void OnBecameInvisible()
    {
        Destroy(gameObject);
    }

    void OnGameReset()
    {
        if (!_isVisible)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        GameController.Reset -= OnGameReset;
    }
}
