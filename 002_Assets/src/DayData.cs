/*
 * Inspector-set holder for a star speed and an array of day-part descriptions; the getter returns
 * the serialized array itself, not a copy.
 */
using Assets.Scripts.Enviroment;
using UnityEngine;

public class DayData : MonoBehaviour {
    [SerializeField]
    private Vector2 _starsSpeed;
    [SerializeField]
    private DayPartDescription[] _dayPartDescriptions;

    public Vector2 StarsSpeed
    {
        get
        {
            return _starsSpeed;
        }
    }

    public DayPartDescription[] DayPartDescriptions
    {
        get
        {
            return _dayPartDescriptions;
        }
    }
}
