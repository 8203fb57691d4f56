/*
 * A spawned ghost axe that removes itself after a serialized timeout.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class GhostAxeScript : MonoBehaviour
{
    [SerializeField] private float _destroyTimeout;
    // Start is called before the first frame update
    void Start()
    {
        // The delayed Destroy runs through the shared CoroutinesHolder singleton, _destroyTimeout
        // seconds after Start.
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_destroyTimeout, delegate
            {
                Destroy(gameObject);
            });
    }
    
    void Update()
    {
    }
}
