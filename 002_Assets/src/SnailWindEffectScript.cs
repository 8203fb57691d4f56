/*
 * Drives a particle system's emission from points just gained. Each new point adds one to a bonus
 * that drains by one per second and is capped at 70.
 */
using Assets.Scripts.UI;
using UnityEngine;

public class SnailWindEffectScript : MonoBehaviour
{
    private float _curPoints;
    private float _prevPoints;

    public float _pointsBonus;

    public CharacterController Player;          // Управляемое тело (наш герой).

    private ParticleSystem _particles;

	void Start ()
	{
        _particles = GetComponent<ParticleSystem>();
	}
	
	void Update ()
	{
        // Deactivation does not return early, so the rest of Update still runs this frame.
        if (Player.IsDead)
        {
            gameObject.SetActive(false);
        }

        // Points are truncated to a whole number before the comparison.
        _curPoints = (int)GameController.Points;

        if (_curPoints > _prevPoints)
        {
            _pointsBonus += _curPoints - _prevPoints;
            _prevPoints += _curPoints - _prevPoints;
        }

        if (_pointsBonus > 0)
        {
            _pointsBonus -= Time.deltaTime;
        }

        if (_pointsBonus > 70)
        {
            _pointsBonus = 70;
        }

        // A bonus of 35 gives an emission rate of 200, and the cap gives 400.
        _particles.emissionRate = 400 * _pointsBonus/70;
	}
}
