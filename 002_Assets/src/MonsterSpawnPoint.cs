/*
 * Stores this object's world position at start in MonsterSpawnPointPosition, next to a Monster
 * object reference.
 */
using UnityEngine;

public class MonsterSpawnPoint : MonoBehaviour
{
    public GameObject Monster;
    public Vector3 MonsterSpawnPointPosition;

    void Start()
    {
        MonsterSpawnPointPosition = transform.position;
    }
}
