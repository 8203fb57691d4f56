/*
 * Drives a particle effect from a kill count: Kill increments Kills, and Update lengthens particle
 * lifetime as kills rise and stops emission once Player is dead.
 */
using UnityEngine;

public class DarkKnightEffect : MonoBehaviour 
{
    public CharacterController Player;

    //Values
    float _curPoints, _prevPoints;
    public float _pointsBonus;

    public float Kills = 0;
    float _newKills = 0;

    //Components
    ParticleSystem _particles;

    // Use this for initialization
    void Start () 
	{
        _particles = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Player.IsDead)
        {
            _particles.emissionRate = 0.0f;
        }

        if(_newKills < Kills)
        {
            // For example, 40 kills gives 0.12 + 0.25 * 40 / 100 = 0.22.
            _particles.startLifetime = 0.12f + 0.25f * Kills / 100;
            _newKills = Kills;
        }
    }

    public void Kill()
    {
        Kills++;
    }
}
