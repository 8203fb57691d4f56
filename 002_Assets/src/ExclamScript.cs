using UnityEngine;

public class ExclamScript : MonoBehaviour {

    #region Variables

    public CharacterController parent;
    Transform _transform;

    #endregion

    void Start()
    {
        _transform = transform;
        // Removes this object five seconds after Start, whether or not the parent still exists.
        Destroy(gameObject, 5f);
    }

    void Update()
    {
        // The check is false when parent is unset or destroyed, so the object then stays where it
        // last was.
        if (parent)
        {
            _transform.position = parent.CachedTransform.position;
        }
    }
}
