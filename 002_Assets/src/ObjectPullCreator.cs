/*
 * Creates the shared object pools once. In Start, each assigned pool prefab is instantiated at its
 * own prefab position into a static slot on BloodManagerScript, unless that slot already holds a
 * pool.
 */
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
        // The null check on the slot means a pool created by an earlier instance is reused. With
        // Unity's overloaded equality, a destroyed pool also reads as null and is recreated, and
        // an unassigned prefab leaves its slot untouched.
        if (_rabbitPullPref != null && BloodManagerScript.RabbitsPull == null)
        {
            BloodManagerScript.RabbitsPull = Instantiate(_rabbitPullPref, _rabbitPullPref.transform.position, Quaternion.identity);
        }

        if (_boulderPartsPullPref != null && BloodManagerScript.BoulderPull == null)
        {
            BloodManagerScript.BoulderPull = Instantiate(_boulderPartsPullPref, _boulderPartsPullPref.transform.position, Quaternion.identity);
        }

        if (_yellowCubePullPref != null && BloodManagerScript.YellowBlockPull == null)
        {
            BloodManagerScript.YellowBlockPull = Instantiate(_yellowCubePullPref, _yellowCubePullPref.transform.position, Quaternion.identity);
        }

        if (_bubblePullPref != null && BloodManagerScript.BubblePull == null)
        {
            BloodManagerScript.BubblePull = Instantiate(_bubblePullPref, _bubblePullPref.transform.position, Quaternion.identity);
        }

        if (_ashesPullPref != null && BloodManagerScript.AshPull == null)
        {
            BloodManagerScript.AshPull = Instantiate(_ashesPullPref, _ashesPullPref.transform.position, Quaternion.identity);
        }
    }

    void Update()
    {
    }
}
