using UnityEngine;

public class ObjectPullCreator : MonoBehaviour
{
    [SerializeField]
    RabbitPullScript _rabbitPullPref;

    [SerializeField]
    YellowCubePull _yellowCubePullPref;

    [SerializeField]
    BubblesPull _bubblePullPref;

    [SerializeField]
    BoulderPartsPullScript _boulderPartsPullPref;

    [SerializeField]
    AshesPull _ashesPullPref;

    void Start()
    {
        if (_rabbitPullPref != null && BloodManagerScript.RabbitsPull == null)
        {
            BloodManagerScript.RabbitsPull = Instantiate(_rabbitPullPref, _rabbitPullPref.transform.position, Quaternion.identity) as RabbitPullScript;
        }

        if (_boulderPartsPullPref != null && BloodManagerScript.BoulderPull == null)
        {
            BloodManagerScript.BoulderPull = Instantiate(_boulderPartsPullPref, _boulderPartsPullPref.transform.position, Quaternion.identity) as BoulderPartsPullScript;
        }
    }

    void Update()
    {
    }
}
