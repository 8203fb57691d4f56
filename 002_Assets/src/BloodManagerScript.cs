/*
 * Exposes a static BloodSpawn that forwards a position and count to
 * ParticlesManager.Instance.Shot, and keeps static fields for several pull objects; Start and
 * Update do nothing.
 */
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using UnityEngine;

public class BloodManagerScript : MonoBehaviour {
	[SerializeField]
	private BloodScript _blood;
	[SerializeField]
	private BloodScript _bloodFast;
	static List<BloodScript> BloodsStatic = new List<BloodScript>();
	public static RabbitPullScript RabbitsPull;
	public static YellowCubePull YellowBlockPull;
	public static BubblesPull BubblePull;
	public static AshesPull AshPull;
	public static BoulderPartsPullScript BoulderPull;

	static int _curBloodNum = 0;

	public BloodManagerScript()
	{
		
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Static, so callers need no reference to a scene instance.
	/// </summary>
	public static void BloodSpawn(int count, Vector3 pos)
	{
		ParticlesManager.Instance.Shot(pos, count);
	}
}
