/*
 * Pools 50 copies of a boulder-part prefab (a BloodScript) and fires them from a point in turn.
 * Start fills the static list and clears it first, so only this pool's parts remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoulderPartsPullScript : MonoBehaviour
{
    [SerializeField]
    BloodScript BoulderPart;
    static int _curBloodNum;
    static List<BloodScript> BoulderPartList = new List<BloodScript>();
	
	void Start()
	{
	    BoulderPartList.Clear();
	    for (int i = 0; i < 50; i++)
        {
            BoulderPartList.Add(Instantiate(BoulderPart, BoulderPart.transform.position, Quaternion.identity));
            BoulderPartList[i].gameObject.transform.parent = gameObject.transform;
        }
	}

    void Update()
    {
    }

    public static void BloodSpawn (int count, Vector3 pos)
    {
        for (int i = 0; i < count; i++)
        {        
            // Start must have run first. The list holds 50 entries, so a count above 50 reuses
            // parts that were fired earlier in the same call.
            BoulderPartList[_curBloodNum].transform.position = pos;

            BoulderPartList[_curBloodNum].gameObject.SetActive(true);
            BoulderPartList[_curBloodNum].Shot();
            _curBloodNum ++;

            if (_curBloodNum == BoulderPartList.Count)
			{ _curBloodNum = 0; }
			
            
        }
    }
}
