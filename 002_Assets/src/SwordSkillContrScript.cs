/*
 * Holds sword-skill values, including two static fields shared by every instance; Set is the only
 * method that acts, switching this game object on.
 */
using UnityEngine;


public class SwordSkillContrScript : MonoBehaviour
{
	public GameController GameController;
	public int StartPoints;
	public int ObtPoints;
	public static int SwordsNum;
	public float ObtTimeout;
	public float ObtTimer;
	public static bool isSwordEneble;

	private void Awake()
	{
	}

	private void Update(){
	}

	public void Set()
	{
		gameObject.SetActive(true);
	}

	public void Reset()
	{
	}
}
