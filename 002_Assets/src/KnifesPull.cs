/*
 * Keeps a fixed ring of 50 pre-made knives shared through static fields, handing out the next one
 * in turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class KnifesPull : MonoBehaviour
{

    [SerializeField]
    ThrowingKnifeShellScript _knife;

    private static int _curKnifeNum;
    [SerializeField]
    int _curKnifeNumDinamic;

    static List<ThrowingKnifeShellScript> KnifesStatic = new List<ThrowingKnifeShellScript>();

    [SerializeField]
    List<ThrowingKnifeShellScript> Knifes = new List<ThrowingKnifeShellScript>();

    void Start()
    {
        // Start clears and refills the static list, so the pool is rebuilt by whichever instance
        // starts, and Knifes mirrors it for the inspector. KnifeSpawn requires Start to have run.
        KnifesStatic.Clear();
        for (int i = 0; i < 50; i++)
        {
            KnifesStatic.Add(Instantiate(_knife, _knife.transform.position, _knife.transform.rotation));
            KnifesStatic[i].transform.parent = gameObject.transform;
            KnifesStatic[i].gameObject.SetActive(false);
            Knifes.Add(KnifesStatic[i]);
        }
    }

    void Update()
    {
        // Copies the static index into a serialized field so it can be watched in the inspector.
        _curKnifeNumDinamic = _curKnifeNum;
    }

    /// <summary>
    /// Moves the current knife to pos, activates it and advances the index, wrapping after the last
    /// one. The 51st call therefore reuses the first knife even if it is still active.
    /// </summary>
    public static void KnifeSpawn(int count, Vector3 pos)
    {
        KnifesStatic[_curKnifeNum].transform.position = pos;
        KnifesStatic[_curKnifeNum].gameObject.SetActive(true);

        _curKnifeNum++;

        if (_curKnifeNum >= KnifesStatic.Count)
        {
            _curKnifeNum = 0;
        }
    }
}
