/*
 * Sets the orthographic camera size by screen orientation, treating the screen as portrait when it
 * is at least as tall as it is wide. The static Shake uses the shake settings of the last awakened
 * instance. Awake registers the instance and applies the size, and OnDestroy clears the instance
 * only if it is still this one.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    [SerializeField] private float _portrSize = 10f;
    [SerializeField] private float _landsSize = 6.5f;
    [SerializeField] private float _shakeDuration = 0.1f;
    [SerializeField] private float _shakeAmount = 0.1f;

    private static CameraScript _instance;
    private Camera _camera;

    public CharacterController PlayerCharacter { get; set; }

    public bool IsZoomed { get; set; }

    public float PortrSize { get { return _portrSize; } }

    public float LandsSize { get { return _landsSize; } }

    public bool IsPortrait { get { return Screen.height >= Screen.width; } }

    public bool IsLandscape { get { return !IsPortrait; } }

    public float OrthographicSize
    {
        get { return CachedCamera.orthographicSize; }
        set { CachedCamera.orthographicSize = value; }
    }

    private Camera CachedCamera
    {
        // Fetches the Camera component on first use and caches it. Unity's bool test also fetches
        // it again if the cached camera was destroyed.
        get { return _camera ? _camera : (_camera = GetComponent<Camera>()); }
    }

    private void Awake()
    {
        _instance = this;
        ResetCam();
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static void Shake()
    {
        CameraShake.Shake(_instance._shakeDuration, _instance._shakeAmount);
    }

    public void ResetCam()
    {
        IsZoomed = false;
        OrthographicSize = IsPortrait ? _portrSize : _landsSize;
    }
}
