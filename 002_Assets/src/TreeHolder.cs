/*
 * Takes a pooled tree for each spawn point when enabled and parents it there. It remembers the
 * tree type so that, when disabled, it asks the controller to reclaim free trees from that same
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreeHolder : MonoBehaviour
{

	public List<GameObject> Trees;
	private string _treeType;
	
	void OnEnable ()
	{
		_treeType = TreesController.Instance.PhaseTree;
		
		foreach (GameObject treeSpawnPoint in Trees)
		{
			Tree tree = TreesController.Instance.GetTree();
			tree.GetComponent<Transform>().position = treeSpawnPoint.GetComponent<Transform>().position;
			tree.GetComponent<Transform>().parent = treeSpawnPoint.GetComponent<Transform>();
		}
	}

	void OnDisable()
	{
		TreesController.Instance.UpdateTrees(_treeType);
	}
}
