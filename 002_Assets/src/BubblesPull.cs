/*
 * Pools _pullSize copies of one prefab. Spawn activates the next ones in order, scatters each up
 * to 0.9 units from pos on x and y, fires it, and wraps the index.
 */
using System.Collections.Generic;
using UnityEngine;


public class BubblesPull : MonoBehaviour
{
	[SerializeField] BloodScript Object;
    static int _curObjNum;
    static List<BloodScript> ObjectList = new List<BloodScript>();

    [SerializeField] int _pullSize;
    static Vector3 _v3x = new Vector3(1, 0, 0);
    static Vector3 _v3y = new Vector3(0, 1, 0);
    static Vector3 _v3z = new Vector3(0, 0, 1);

    void Start ()
	{
        // The list is static and cleared on Start. Spawn indexes it directly, so it needs a
        // finished Start and a nonzero _pullSize.
        ObjectList.Clear();
        for (int i = 0; i < _pullSize; i++)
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
            ObjectList[_curObjNum].transform.position = pos + _v3x * Random.Range(-0.9f, 0.9f) + _v3y * Random.Range(-0.9f, 0.9f);
            ObjectList[_curObjNum].Shot();
            _curObjNum++;
            if (_curObjNum == ObjectList.Count)
            { _curObjNum = 0; }


        }
    }
}
