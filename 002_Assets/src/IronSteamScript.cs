using Assets.Scripts.UI;
using UnityEngine;

public class IronSteamScript : MonoBehaviour 
{
    public CharacterController Player;

	// Values
	public float _curCombo;
	public float MaxCombo;

	//Components
	ParticleSystem _particles;

    // Use this for initialization
    void Start () 
	{
        _particles = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update()
	{
        //change values
	    if ((int)Combo.Points > _curCombo)
	        _curCombo = (int)Combo.Points;

	    if (_curCombo > 0)
			_curCombo -= Time.deltaTime / 3;

		if (_curCombo >= MaxCombo)
			_curCombo = MaxCombo;

		//change particles params
		_particles.emissionRate = 0.5f + (10 * _curCombo / MaxCombo);
	}

	public void SteamEmit()
	{
	}
}
