using Assets.Scripts;
using UnityEngine;

public class SkillObjScript : MonoBehaviour {

	public string Skill;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// On player contact, Skill is passed to the player's SkillObt handler and this pickup is
	/// destroyed.
	/// </summary>
	void OnCollisionEnter2D(Collision2D Coll)
	{
		if (Coll.gameObject.layer == (int)Layer.Player) 
		{
			Coll.gameObject.SendMessage ("SkillObt", Skill);
			Destroy (gameObject);
		}
	}
}
