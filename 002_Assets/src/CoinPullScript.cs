/*
 * Keeps two pools of inactive coin instances, small and big, with five of each filled in Start. A
 * spawn call first grows the pool if it is short, then takes coins from the end of the list,
 * places, activates and launches each one through Shot, and removes it from the list. Coins come
 * back through the Return methods, which CoinScript calls when a pooled coin's lifetime ends.
 * Instance is assigned in Start, so it is set only once this Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinPullScript : MonoBehaviour
{
    #region Variables

    public static CoinPullScript Instance;

    [SerializeField] List<CoinScript> _smallCoinsList = new List<CoinScript>();
    [SerializeField] List<CoinScript> _bigCoinsList = new List<CoinScript>();
    [SerializeField] CoinScript _smallCoinPref;
    [SerializeField] CoinScript _bigCoinPref;

    static int _curObjNum;

    #endregion
    void Start()
    {
        Instance = this;
        AddCoinsToPull(5, _smallCoinsList, _smallCoinPref);
        AddCoinsToPull(5, _bigCoinsList, _bigCoinPref);
    }

    public void SmallCoinSpawn(int count, Vector3 pos)
    {
        // If more coins are asked for than the pool holds, exactly the difference is created; for
        // example, count 8 with 5 pooled adds 3, so the list holds 8.
        if (count > _smallCoinsList.Count)
        {
            AddCoinsToPull(count - _smallCoinsList.Count, _smallCoinsList, _smallCoinPref);
        }

        int pooledCount = _smallCoinsList.Count;
        // Coins are taken from the tail. With pooledCount 5 and count 2, indices 4 and then 3 are
        // used and removed, so the lower indices stay valid.
        for (int i = 1; i <= count; i++)
        {
            _smallCoinsList[pooledCount - i].transform.position = pos;
            _smallCoinsList[pooledCount - i].gameObject.SetActive(true);
            _smallCoinsList[pooledCount - i].Shot();
            _smallCoinsList.RemoveAt(pooledCount - i);
        }
    }
    public void BigCoinSpawn(int count, Vector3 pos, float lifeTime, int value)
    {
        if (count > _bigCoinsList.Count)
        {
            AddCoinsToPull(count - _bigCoinsList.Count, _bigCoinsList, _bigCoinPref);
        }

        int pooledCount = _bigCoinsList.Count;
        for (int i = 1; i <= count; i++)
        {
            _bigCoinsList[pooledCount - i].transform.position = pos;
            _bigCoinsList[pooledCount - i].gameObject.SetActive(true);
            _bigCoinsList[pooledCount - i].Shot();
            // Price and lifetime are set after Shot, which resets the timer, so this flight runs
            // on the new LifeTime.
            _bigCoinsList[pooledCount - i].CoinPrice = value;
            _bigCoinsList[pooledCount - i].LifeTime = lifeTime;
            _bigCoinsList.RemoveAt(pooledCount - i);
        }
    }

    void AddCoinsToPull(int count, List<CoinScript> list, CoinScript coin)
    {
        for (int i = 1; i <= count; i++)
        {
            // Setting IsInPool makes CoinScript skip its self-launch in Start and recycle itself
            // instead of being destroyed.
            CoinScript newCoin = Instantiate(coin, coin.transform.position, Quaternion.identity);
            list.Add(newCoin);
            newCoin.transform.parent = gameObject.transform;
            newCoin.IsInPool = true;
        }
    }
    public void ReturnSmallCoin(CoinScript coin)
    {
        // Returned coins go on the tail, so the most recently returned coin is the next one handed
        // out.
        _smallCoinsList.Add(coin);
    }
    public void ReturnBigCoin(CoinScript coin)
    {
        _bigCoinsList.Add(coin);
    }
}
