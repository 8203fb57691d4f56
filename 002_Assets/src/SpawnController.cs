/*
 * Fills the level's current block with monsters, chests, scrolls and floating gold at its spawn
 * points, and later removes them from the previous block or from both blocks. MonstersSet makes
 * one choice per spawn point, in priority order: a locked chest from LockedChestsSpawner, then a
 * one-off chest or scroll while its flag is set, then pirate or ghost prefabs tiered by
 * GameController.Points in the Tropics and Ghostland worlds. Any other world falls back to a
 * random prefab from the Phases row for GameController.Phase. Each spawned object is stored on its
 * spawn point, so the destroy methods can find it when the level moves on.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using System.Collections.Generic;
using UnityEngine;

public class SpawnController : MonoBehaviour
{
    public GameController GameController;
    public GameObject[] Monsters;
    public GameObject[] MonstersPhase2;
    public GameObject[] MonstersPhase3;
    public GameObject[] MonstersPhase4;
    public GameObject[] MonstersPhase5;
    public GameObject[] MonstersPhase6;
    public GameObject[] MonstersPhase7;
    public GameObject[] MonstersPhase8;
    public GameObject[] MonstersPhase9;
    public GameObject[] MonstersPhase10;
    
    public GameObject Chest;
    public GameObject Scroll;
    public bool IsChestTime = false;
    public bool IsScrollTime = false;
    int _monsterNum;
    /// <summary>
    /// Start fills this table from the ten inspector arrays, in order. GameController.Phase indexes
    /// it directly, so the phase must be between 0 and 9, and Start must run before MonstersSet.
    /// </summary>
    public GameObject[][] Phases = new GameObject[10][];
    [SerializeField]
    GameObject _flGold;

    [SerializeField]
    List<GameObject> _piratesPrefsPhase1;
    [SerializeField]
    List<GameObject> _piratesPrefsPhase2;
    [SerializeField]
    List<GameObject> _piratesPrefsPhase3;
    [SerializeField]
    GameObject _pirateSmallChestPref;
    [SerializeField]
    float _pirateSmallChestSpawnProbability;

    [SerializeField]
    List<GameObject> _ghostsPrefsPhase1;
    [SerializeField]
    List<GameObject> _ghostsPrefsPhase2;
    [SerializeField]
    List<GameObject> _ghostsPrefsPhase3;
    [SerializeField]
    GameObject _halloweenSmallCoinChest;

    /// <summary>
    /// Static, so every SpawnController shares one list. Among the methods here, only MonstersReset
    /// empties it.
    /// </summary>
    public static List<Monster> AllMonsters = new List<Monster>();

    /// <summary>
    /// This small z offset is added only to the positions of the small coin chests.
    /// </summary>
    Vector3 _v3z = new Vector3(0, 0, 0.11f);
    
    void Start()
    {
        Phases[0] = Monsters;
        Phases[1] = MonstersPhase2;
        Phases[2] = MonstersPhase3;
        Phases[3] = MonstersPhase4;
        Phases[4] = MonstersPhase5;
        Phases[5] = MonstersPhase6;
        Phases[6] = MonstersPhase7;
        Phases[7] = MonstersPhase8;
        Phases[8] = MonstersPhase9;
        Phases[9] = MonstersPhase10;
    }

    public void MonstersSet()
    {
        // Without a current block, nothing is spawned.
        if (LevelController.Instance.CurrentBlock == null)
            return;
            
            foreach (MonsterSpawnPoint sp in LevelController.Instance.CurrentBlock.SpawnPointList)
            {
                // A chest from the spawner is requested for every spawn point, and a non-null
                // result beats every other option.
                GameObject chest = MonoSingleton<LockedChestsSpawner>.Instance.RequestChest();
                if (chest != null)
                {
                    sp.Monster = Instantiate(chest, sp.transform.position, Quaternion.identity);
                }
                else if (IsChestTime)
                {
                    sp.Monster = Instantiate(Chest, sp.transform.position, Quaternion.identity);
                    // Clearing the flag limits it to one chest. If both flags are set, the chest
                    // takes the first spawn point and the scroll takes the next one.
                    IsChestTime = false;
                }
                else if (IsScrollTime)
                {
                    sp.Monster = Instantiate(Scroll, sp.transform.position, Quaternion.identity);
                    IsScrollTime = false;
                }
                else if ((WorldName) LevelController.CurrentWorldName == WorldName.Tropics)
                {
                    // The integer Random.Range returns 0 to 99, so the probability works as a
                    // percentage. A value of 15 spawns the chest on 15 of 100 rolls; 0 never
                    // spawns it, and 100 or more always does.
                    bool isPirateCoinChest = Random.Range(0, 100) < _pirateSmallChestSpawnProbability;

                    if (isPirateCoinChest)
                    {
                        sp.Monster = Instantiate(_pirateSmallChestPref, sp.transform.position + _v3z, Quaternion.identity);
                    }
                    else
                    {
                        // Points select a tier: under 100 uses phase 1, 100 to 199 uses phase 2,
                        // and 200 and above uses phase 3. For example, 150 points picks from phase
                        // 2. The maximum of Random.Range is exclusive, so the index stays within
                        // the list.
                        if (GameController.Points < 100)
                        {
                            _monsterNum = Random.Range(0, _piratesPrefsPhase1.Count);
                            sp.Monster = Instantiate(_piratesPrefsPhase1[_monsterNum], sp.transform.position, Quaternion.identity);
                        }
                        else if (GameController.Points < 200)
                        {
                            _monsterNum = Random.Range(0, _piratesPrefsPhase2.Count);
                            sp.Monster = Instantiate(_piratesPrefsPhase2[_monsterNum], sp.transform.position, Quaternion.identity);
                        }
                        else
                        {
                            _monsterNum = Random.Range(0, _piratesPrefsPhase3.Count);
                            sp.Monster = Instantiate(_piratesPrefsPhase3[_monsterNum], sp.transform.position, Quaternion.identity);
                        }
                    }
                }
            else if ((WorldName)LevelController.CurrentWorldName == WorldName.Ghostland)
            {
                // Ghostland reuses the pirate chest probability for its Halloween coin chest.
                bool isPirateCoinChest = Random.Range(0, 100) < _pirateSmallChestSpawnProbability;

                if (isPirateCoinChest)
                {
                    sp.Monster = Instantiate(_halloweenSmallCoinChest, sp.transform.position + _v3z, Quaternion.identity);
                }
                else
                {
                    if (GameController.Points < 100)
                    {
                        _monsterNum = Random.Range(0, _ghostsPrefsPhase1.Count);
                        sp.Monster = Instantiate(_ghostsPrefsPhase1[_monsterNum], sp.transform.position, Quaternion.identity);
                    }
                    else if (GameController.Points < 200)
                    {
                        _monsterNum = Random.Range(0, _ghostsPrefsPhase2.Count);
                        sp.Monster = Instantiate(_ghostsPrefsPhase2[_monsterNum], sp.transform.position, Quaternion.identity);
                    }
                    else
                    {
                        _monsterNum = Random.Range(0, _ghostsPrefsPhase3.Count);
                        sp.Monster = Instantiate(_ghostsPrefsPhase3[_monsterNum], sp.transform.position, Quaternion.identity);
                    }
                }
            }
            else
                {
                    // Every world other than Tropics and Ghostland draws from the phase table.
                    _monsterNum = Random.Range(0, Phases[GameController.Phase].Length);
                    sp.Monster = Instantiate(Phases[GameController.Phase][_monsterNum], sp.transform.position, Quaternion.identity);
                }
            }
    }

    public void MonstersDestroy()
    {
        // Only the previous block is cleared here, leaving the block the player is in untouched.
        if (LevelController.Instance.PreviousBlock == null)
        {
            return;
        }
        foreach (MonsterSpawnPoint sp in LevelController.Instance.PreviousBlock.SpawnPointList)
        {
            // Objects tagged "Monster" are skipped and stay alive. Chests, scrolls and other
            // non-monster spawns are destroyed.
            if (sp.Monster && sp.Monster.gameObject.tag != "Monster")
            {
                Destroy(sp.Monster);
            }
        }
    }

    public void MonsterMockery()
    {
        // SendMessage calls any method named Mockery on the object's components. With the default
        // options, Unity logs an error if no component has one.
        foreach (Monster m in AllMonsters)
        {
            // Entries that are destroyed or inactive in the hierarchy are skipped.
            if (m && m.gameObject.activeInHierarchy)
            {
                    m.SendMessage("Mockery");
            }
        }
        
    }

    /// <summary>
    /// Unlike MonstersDestroy, this clears both blocks regardless of tag, destroys every tracked
    /// monster, and then empties the list. Destroy is deferred to the end of the frame, so clearing
    /// the list right away is fine.
    /// </summary>
    public void MonstersReset()
    {
        if (LevelController.Instance.CurrentBlock != null)
        {
            foreach (MonsterSpawnPoint sp in LevelController.Instance.CurrentBlock.SpawnPointList)
            {
                if (sp.Monster)
                    Destroy(sp.Monster.gameObject);
            }
        }
        if (LevelController.Instance.PreviousBlock != null)
        {
            foreach (MonsterSpawnPoint sp in LevelController.Instance.PreviousBlock.SpawnPointList)
            {
                if (sp.Monster)
                    Destroy(sp.Monster.gameObject);
            }
        }
        foreach (Monster m in AllMonsters)
        {
            if (m != null)
            {
                Destroy(m.gameObject);
            }
        }
        AllMonsters.Clear();
    }

    public void GoldSet()
    {
        if (LevelController.Instance.CurrentBlock == null)
        {
            return;
        }
        foreach (GoldSpawnPoint sp in LevelController.Instance.CurrentBlock.GoldSpawnPointList)
        {
            float rnd = Random.Range(0.0f, 1.0f);
            // The roll runs from 0 to 1 inclusive, so a block probability of 0.3 spawns gold at
            // roughly 30% of its points.
            if (rnd <= LevelController.Instance.CurrentBlock.GoldSpawPrbability)
            {
                sp.FlGold = Instantiate(_flGold, sp.transform.position, Quaternion.identity);
                // Parenting ties the gold to its spawn point while keeping its world position.
                sp.FlGold.gameObject.transform.parent = sp.gameObject.transform;
            }
        }
      
    }

    /// <summary>
    /// Clears gold only from the previous block; GoldFullDestroy clears it from both blocks.
    /// </summary>
    public void GoldDestroy()
    {
        if (LevelController.Instance.PreviousBlock == null)
        {
            return;
        }
        foreach (GoldSpawnPoint sp in LevelController.Instance.PreviousBlock.GoldSpawnPointList)
        {
            if (sp.FlGold)
            {
                Destroy(sp.FlGold);
            }
        }
    }

    public void GoldFullDestroy()
    {

        if (LevelController.Instance.CurrentBlock != null)
        {
            foreach (GoldSpawnPoint sp in LevelController.Instance.CurrentBlock.GoldSpawnPointList)
            {
                if (sp.FlGold)
                    Destroy(sp.FlGold);
            }
        }
        if (LevelController.Instance.PreviousBlock != null)
        {
            foreach (GoldSpawnPoint sp in LevelController.Instance.PreviousBlock.GoldSpawnPointList)
            {
                if (sp.FlGold)
                    Destroy(sp.FlGold);
            }
        }
    }

}
