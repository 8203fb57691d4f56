using UnityEngine;

public class HeroSparksScript : MonoBehaviour 
{
    public Transform Prnt;
    Transform _transform;
    Vector3 _addHeight = new Vector3(0, 1, 0);

	// Use this for initialization
	void Start () 
	{
        _transform = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
	    if(Prnt != null)
	    {
	        _transform.position = Prnt.position + _addHeight;
	    }
	    else
	        Destroy(gameObject);
	}
}
