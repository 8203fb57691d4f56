/*
 * Keeps the object pinned at a fixed, inspector-set offset from the level controller's position
 * every frame. The level controller's transform is cached in Start.
 */
using UnityEngine;
using Assets.Scripts.Extentions;
using Assets.Scripts.Level;

public class Moon : MonoBehaviour
{
    private Transform _transform;
    private Transform _levelControllerTransform;

    [SerializeField] private Vector3 _offset;

    private Vector3 _v3x = new Vector3(1, 0, 0);
    private Vector3 _v3y = new Vector3(0, 1, 0);
    private Vector3 _v3z = new Vector3(0, 0, 1);

    private void Start()
    {
        _transform = GetComponent<Transform>();
        _levelControllerTransform = MonoSingleton<LevelController>.Instance.CachedTransform;
    }

    private void Update()
    {
        // Only the reference position changes. The offset is added as is, so the moon never
        // rotates or scales with the level.
        _transform.position = _levelControllerTransform.position + _offset;
    }
}
