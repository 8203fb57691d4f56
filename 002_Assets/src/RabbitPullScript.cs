/*
 * Keeps a pool of 50 copies of a serialized SheepScript under this object and hands them out in
 * round-robin order at given positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Пулл экфиректов в наличии кроли.
public class RabbitPullScript : MonoBehaviour
{
    [SerializeField] private SheepScript Object;

    private static List<SheepScript> ObjectList = new List<SheepScript>();
    private static int _curObjNum;

    void Start()
    {
        // The list is static and outlives a scene reload, so it is cleared before being refilled.
        ObjectList.Clear();
        for (int i = 0; i < 50; i++)
        {
            ObjectList.Add(Instantiate(Object, Object.transform.position, Quaternion.identity));
            ObjectList[i].gameObject.transform.parent = gameObject.transform;
        }
    }

    public static void Spawn(int count, Vector3 pos)
    {
        for (int i = 0; i < count; i++)
        {
            // Spawn needs Start to have filled the list. The index wraps at the list size, so a
            // count above 50 reuses objects within one call.
            ObjectList[_curObjNum].gameObject.SetActive(true);
            ObjectList[_curObjNum].transform.position = pos;
            ObjectList[_curObjNum].AppearFromPull();
            _curObjNum++;

            if (_curObjNum == ObjectList.Count)
            {
                _curObjNum = 0;
            }
        }
    }
}
