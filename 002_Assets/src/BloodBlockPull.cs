/*
 * Pools 50 BloodScript copies of one prefab and fires them from a given point in turn. Start
 * builds the static list, and BloodSpawn reuses its entries as a ring.
 */
using System.Collections.Generic;
using UnityEngine;

public class BloodBlockPull : MonoBehaviour
{
    [SerializeField]
    BloodScript BloodCube;
    static int _curBloodNum;
    static List<BloodScript> BloodsCubeList = new List<BloodScript>();
	
	void Start()
	{
	    BloodsCubeList.Clear();
	    for (int i = 0; i < 50; i++)
        {
            BloodsCubeList.Add(Instantiate(BloodCube, BloodCube.transform.position, Quaternion.identity));
            BloodsCubeList[i].gameObject.transform.parent = gameObject.transform;
        }
	}

    void Update()
    {
    }

    public static void BloodSpawn (int count, Vector3 pos)
    {
        for (int i = 0; i < count; i++)
        {
          
            // Each cube is placed at pos exactly, with no scatter, before it is activated.
            BloodsCubeList[_curBloodNum].transform.position = pos;
            

            BloodsCubeList[_curBloodNum].gameObject.SetActive(true);
            BloodsCubeList[_curBloodNum].Shot();
            _curBloodNum ++;

            // With the index at 48 and a count of 3, entries 48, 49 and 0 fire, which leaves the
            // index at 1.
            if (_curBloodNum == BloodsCubeList.Count)
			{ _curBloodNum = 0; }
			
            
        }
    }
}
