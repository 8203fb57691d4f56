/*
 * Holds island size flags and a TreeHolder field, and defines no behaviour.
 */
using UnityEngine;

public class TreesSpawner : MonoBehaviour
{
	public bool BigIsland;
	public bool MidIsland;
	public bool SmlIsland;
	private TreeHolder _treeHolder;
}
