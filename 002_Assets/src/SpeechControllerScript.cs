/*
 * Supplies random speech lines with a cooldown for each kind and copies the inspector's hero and
 * ork cry clips into static lists. All state is static. Update on an active instance counts the
 * three timers down, and each getter returns a line and restarts its timer, or returns null while
 * that timer is still running.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpeechControllerScript : MonoBehaviour
{
    static float _tauntTimer;
    static float _mockeryTimer;
    static float _lastCryTimer;

    static float _tauntTimout = 20;
    static float _mockeryTimout = 10;
    static float _lastCryTimout = 10;

    public List<AudioClip> HeroLastCries;
    public static List<AudioClip> HeroLastCriesStatic = new List<AudioClip>();
    public List<AudioClip> OrkLastCries;
    public static List<AudioClip> OrkLastCriesStatic = new List<AudioClip>();
    static string txt;

    static string[] MockeryTexts = new string[] { "LOL!", "ROFL!", "Bye Bye!", "GG!", "Facepalm!", "AH-HA-HA!", "FATALITY", "GOD I LOVE MY JOB", "ORKS WINS!", "BEST DAY OF MY LIFE", "Loooser!", "Next Time!" };
    static string[] MonsterTaunts = new string[] { "YOU SHALL NOT PASS", "Come on!", "Stay away!", "YOU SHALL NOT PASS", "I WILL SMASH YOU" };
    static string[] MonsterPainSpeeches = new string[] { "Ouch!", "NOT MY DAY!", "AH!", "CHEETER!", "NOOO!" };

    void Start()
    {
        // The lists are cleared first so that a second Start does not add the clips twice.
        HeroLastCriesStatic.Clear();
        OrkLastCriesStatic.Clear();
        for (int i = 0; i < HeroLastCries.Count; i++)
            HeroLastCriesStatic.Add(HeroLastCries[i]);

        for (int i = 0; i < OrkLastCries.Count; i++)
            OrkLastCriesStatic.Add(OrkLastCries[i]);
    }

    void Update()
    {
        // The timers start at 0, so the first request of each kind succeeds. They may end slightly
        // below 0.
        if (_tauntTimer > 0)
            _tauntTimer -= Time.deltaTime;
        if (_mockeryTimer > 0)
            _mockeryTimer -= Time.deltaTime;
        if (_lastCryTimer > 0)
            _lastCryTimer -= Time.deltaTime;
    }

    public static string MonsterMockery()
    {
        if (_mockeryTimer <= 0)
        {
            txt = MockeryTexts[Random.Range(0, MockeryTexts.Length)];
            _mockeryTimer = _mockeryTimout;
            return txt;
        }
        else
            return null;
    }

    public static string KillerMockery()
    {
            // There is no cooldown check here, but the call still restarts the mockery timer, so
            // MonsterMockery returns null for the next 10 seconds.
            txt = MockeryTexts[Random.Range(0, MockeryTexts.Length)];
            _mockeryTimer = _mockeryTimout;
            return txt;
    }
    public static string MonsterTaunt()
    {
        if (_tauntTimer <= 0)
        {
            // Random.Range with ints excludes the upper bound. The repeated entry means that line
            // comes up in 2 of every 5 draws.
            txt = MonsterTaunts[Random.Range(0, MonsterTaunts.Length)];
            _tauntTimer = _tauntTimout;
            return txt;
        }
        else
            return null;
    }

    public static string MonsterLastCry()    // Last Cry
    {
        if (_lastCryTimer <= 0)
        {
            // Draws from the pain lines under the last-cry cooldown. The audio clip lists are not
            // used here.
            txt = MonsterPainSpeeches[Random.Range(0, MonsterPainSpeeches.Length)];
            _lastCryTimer = _lastCryTimout;
            return txt;
        }
        else
            return null;
    }

}
