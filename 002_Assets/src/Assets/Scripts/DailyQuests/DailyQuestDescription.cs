using System;
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.DailyQuests
{
    /// <summary>
    /// What a quest counts; the manager builds the model of this kind.
    /// </summary>
    public enum DailyQuestType
    {
        MonstersKilled,
        ObjectsAcquired,
        TntDestroyed,
        BouldersDestroyed,
        BridgesDestroyed,
        WorldComplete,
        Dashes,
        RoundsPlayed,
    }

    [Serializable]
    public class DailyQuestDescription
    {
        [SerializeField] private int _id;
        [SerializeField] private DailyQuestType _type;
        [SerializeField] private string _title;
        [SerializeField] private int _requiredCounterValue;
        [SerializeField] private AcquirableObjectType _acquirableObjectType;
        [SerializeField] private WorldName _worldName;

        public int Id => _id;
        public DailyQuestType Type => _type;
        public string Title => _title;
        public int RequiredCounterValue => _requiredCounterValue;
        public AcquirableObjectType AcquirableObjectType => _acquirableObjectType;
        public WorldName WorldName => _worldName;
    }
}
