using UnityEngine;

public class ConfttiScript : MonoBehaviour
{
    public ParticleSystem PS1;
    public ParticleSystem PS2;
    public ParticleSystem PS3;
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void PSEmit()
    {
        if(PS1)
            PS1.Play();
        if(PS2)
            PS2.Play();
        if (PS3)
            PS3.Play();
    }
}
