/*
 * Pools tree objects by tree type. The type is palms or dead trees in those worlds, and otherwise
 * comes from a per-phase list indexed by the game phase. Each type name maps to a prefab list and
 * a pool list, and unknown names fall back to classic trees. GetTree reuses an inactive pooled
 * tree or instantiates a random prefab, and UpdateTrees moves the free trees of one type back
 * under the pool holder.
 */
using System.Collections.Generic;
using Assets.Scripts.Game;
using UnityEngine;

public class TreesController : MonoBehaviour
{
	[SerializeField]
	private List<string> _phaseTree;
	[SerializeField]
	private List<Tree> _classicTreesPrefs;
	[SerializeField]
	private List<Tree> _birchPrefs;
	[SerializeField]
	private List<Tree> _sprucePrefs;
	[SerializeField]
	private List<Tree> _cypressPrefs;
	[SerializeField]
	private List<Tree> _palmsPrefs;
	[SerializeField]
	private List<Tree> _deadTreesPrefs;

	[SerializeField]
	private List<Tree> _classicTreesPull;
	[SerializeField]
	private List<Tree> _birchPull;
	[SerializeField]
	private List<Tree> _sprucePull;
	[SerializeField]
	private List<Tree> _cypressPull;
	[SerializeField]
	private List<Tree> _palmsPull;
	[SerializeField]
	private List<Tree> _deadTreePull;
    [SerializeField]
    private Transform _pullHolder;

    /// <summary>
    /// Set in Awake. TreeHolder reaches the pools only through this field, so it must be assigned
    /// before any holder is enabled.
    /// </summary>
    public static TreesController Instance;

    public string PhaseTree
    {
        get
        {
			if (LevelController.CurrentWorldName == WorldName.Tropics)
			{
				return "palms";
			}

			if (LevelController.CurrentWorldName == WorldName.Ghostland)
			{
				return "dead_trees";
			}
			
			return _phaseTree[GameController.Instance.Phase];
		}
    }

	// Use this for initialization
	void Awake() {
        Instance = this;
    }


	private List<Tree> GetTreesPrefs(string treeType = null)
	{
		if (treeType == null)
		{
			treeType = PhaseTree;
		}
		
		if (treeType == "tree")
		{
			return _classicTreesPrefs;
		}

		if (treeType == "birch")
		{
			return _birchPrefs;
		}

		if (treeType == "spruce")
		{
			return _sprucePrefs;
		}

		if (treeType == "cypress")
		{
			return _cypressPrefs;
		}

		if (treeType == "dead_trees")
		{
			return _deadTreesPrefs;
		}

		if (treeType == "palms")
		{
			return _palmsPrefs;
		}

		return _classicTreesPrefs;
	}

	
	private List<Tree> GetTreesPull(string treeType = null)
	{
		if (treeType == null)
		{
			treeType = PhaseTree;
		}

		if (treeType == "tree")
		{
			return _classicTreesPull;
		}

		if (treeType == "birch")
		{
			return _birchPull;
		}

		if (treeType == "spruce")
		{
			return _sprucePull;
		}

		if (treeType == "cypress")
		{
			return _cypressPull;
		}

		if (treeType == "dead_trees")
		{
			return _deadTreePull;
		}

		if (treeType == "palms")
		{
			return _palmsPull;
		}

		return _classicTreesPull;
	}

	public Tree GetTree()
	{
		for (int i = 0; i < GetTreesPull().Count; i++)
		{
			// Destroyed Unity objects compare equal to null. Removing them and stepping i back
			// keeps the next entry from being skipped.
			if (GetTreesPull()[i] == null)
			{
				GetTreesPull().RemoveAt(i);
				i--;
			}
		}

		for (int i = 0; i < GetTreesPull().Count; i++)
		{
			// activeInHierarchy is also false when the tree's parent is inactive, so trees still
			// sitting on a disabled holder count as free.
			if (!GetTreesPull()[i].gameObject.activeInHierarchy)
			{
				return GetTreesPull()[i];
			}
		}

		Tree newTree = Instantiate(GetTreesPrefs()[Random.Range(0, GetTreesPrefs().Count)]);
		GetTreesPull().Add(newTree);
		return newTree;
	}
	
	public void UpdateTrees(string treeType = null)
	{
		// Uses the type passed in rather than the current phase, so a holder cleans the pool it
		// drew from even after the phase changes.
		for (int i = 0; i < GetTreesPull(treeType).Count; i++)
		{
			if (GetTreesPull(treeType)[i] == null)
			{
				GetTreesPull(treeType).RemoveAt(i);
				i--;
			}
		}

		for (int i = 0; i < GetTreesPull(treeType).Count; i++)
		{
			if (!GetTreesPull(treeType)[i].gameObject.activeInHierarchy)
			{
				GetTreesPull(treeType)[i].gameObject.GetComponent<Transform>().parent = _pullHolder;
			}
		}
	}
}
