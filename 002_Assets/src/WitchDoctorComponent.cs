/*
 * Summons skeleton monsters beside this object on request, limited by a cooldown that Update keeps
 * adding to and by a cap on living skeletons.
 */
using UnityEngine;
using System.Collections.Generic;

public class WitchDoctorComponent : MonoBehaviour
{
	[SerializeField] private Monster[] _skeletonsPrefs;
	[SerializeField] private int _maxSkeletons;
	[SerializeField] private List<Monster> _spawnedSkeletons;
	[SerializeField] private int _spawnCount;
	[SerializeField] private float _spawnCooldown;
	[SerializeField] private float _spawnTimeout;

	private int _decreaseLimit;
	private bool _isLimitAchieved;

	private void Update()
	{
		_spawnTimeout += Time.deltaTime;
	}

	public void Summon(int count)
	{
		for (int i = 0; i < _spawnedSkeletons.Count; i++)
		{
			if (_spawnedSkeletons[i] == null || _spawnedSkeletons[i].IsDead)
			{
				// Stepping i back after a removal also checks the element that shifts into slot i,
				// so two dead entries in a row are both removed.
				_spawnedSkeletons.RemoveAt(i--);
			}
		}

		if (_spawnTimeout < _spawnCooldown)
		{
			return;
		}

		// The cooldown restarts here even when the cap below stops the spawn.
		_spawnTimeout = 0f;

		if(_spawnedSkeletons.Count >= _maxSkeletons)
		{
			return;
		}
		// A count of 0 means _spawnCount skeletons are spawned.
		if (count == 0)
		{
			count = _spawnCount;
		}
		for (int i = 0; i < count; i++)
		{
			// Each skeleton is a random prefab, placed 1.9 to 2.8 units to the right and slightly
			// toward negative z.
			_spawnedSkeletons.Add(Instantiate(_skeletonsPrefs[Random.Range(0,_skeletonsPrefs.Length)], transform.position + new Vector3(Random.Range(1.9f, 2.8f), 0, Random.Range(-.2f, -0.4f)), Quaternion.identity));
		}
	}

}
