/*
 * Keeps a static pool of 100 instances of one prefab under this object and reuses them in
 * round-robin order. Spawn can only be called after Start has filled the pool.
 */
using UnityEngine;

using System.Collections.Generic;

public class YellowCubePull : MonoBehaviour
{
    private static List<BloodScript> ObjectList = new List<BloodScript>();
    
    [SerializeField] private BloodScript Object;
    private static Vector3 _v3x = new Vector3(1f, 0f, 0f);
    private static Vector3 _v3y = new Vector3(0f, 1f, 0f);
    private static Vector3 _v3z = new Vector3(0f, 0f, 1f);

    private static int _curObjNum;

    private void Start()
    {
        // Clearing first drops instances left over from an earlier pool owner.
        ObjectList.Clear();
        for (int i = 0; i < 100; i++)
        {
            ObjectList.Add(Instantiate(Object, Object.transform.position, Quaternion.identity));
            ObjectList[i].gameObject.transform.parent = gameObject.transform;
        }
    }

    public static void Spawn(int count, Vector3 pos)
    {
        for (int i = 0; i < count; i++)
        {
            ObjectList[_curObjNum].gameObject.SetActive(true);
            // The same random value is used for x and y, so a value of 0.5 places the object at
            // pos plus (0.5, 0.5, 0).
            ObjectList[_curObjNum].transform.position = pos + (_v3x + _v3y) * Random.Range(.1f, .9f);
            ObjectList[_curObjNum].Shot();
            _curObjNum++;

            // The index wraps to 0, so once all 100 are in use the oldest one is reused.
            if (_curObjNum == ObjectList.Count)
            {
                _curObjNum = 0;
            }
        }
    }
}
