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
        if (count > _smallCoinsList.Count)
        {
            AddCoinsToPull(count - _smallCoinsList.Count, _smallCoinsList, _smallCoinPref);
        }

        int count1 = _smallCoinsList.Count;
        for (int i = 1; i <= count; i++)
        {
            _smallCoinsList[count1 - i].transform.position = pos;
            _smallCoinsList[count1 - i].gameObject.SetActive(true);
            _smallCoinsList[count1 - i].Shot();
            _smallCoinsList.RemoveAt(count1 - i);
        }
    }
    public void BigCoinSpawn(int count, Vector3 pos, float lifeTime, int value)
    {
        if (count > _bigCoinsList.Count)
        {
            AddCoinsToPull(count - _bigCoinsList.Count, _bigCoinsList, _bigCoinPref);
        }

        int count1 = _bigCoinsList.Count;
        for (int i = 1; i <= count; i++)
        {
            _bigCoinsList[count1 - i].transform.position = pos;
            _bigCoinsList[count1 - i].gameObject.SetActive(true);
            _bigCoinsList[count1 - i].Shot();
            _bigCoinsList[count1 - i].CoinPrice = value;
            _bigCoinsList[count1 - i].LifeTime = lifeTime;
            _bigCoinsList.RemoveAt(count1 - i);
        }
    }

    void AddCoinsToPull(int count, List<CoinScript> list, CoinScript coin)
    {
        for (int i = 1; i <= count; i++)
        {
            CoinScript newCoin = Instantiate(coin, coin.transform.position, Quaternion.identity);
            list.Add(newCoin);
            newCoin.transform.parent = gameObject.transform;
            newCoin.IsInPool = true;
        }
    }
    public void ReturnSmallCoin(CoinScript coin)
    {
        _smallCoinsList.Add(coin);
    }
    public void ReturnBigCoin(CoinScript coin)
    {
        _bigCoinsList.Add(coin);
    }
}
