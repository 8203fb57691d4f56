/*
 * Defines the kinds of daily quest and a serializable record of one quest's settings, filled in
 * through Unity's inspector and exposed only through getters. DailyQuestsManager chooses the model
 * class from Type, and the models read the extra fields that their kind needs.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.DailyQuests
{
    /// <summary>
    /// DailyQuestsManager.CreateModel maps each value to a model class, and any value it does not
    /// list falls to RoundsPlayedQuestModel.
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
        /// <summary>
        /// Read as a bit mask. ObjectsAcquiredQuestModel counts a chest when the chest's bits
        /// overlap this value.
        /// </summary>
        [SerializeField] private AcquirableObjectType _acquirableObjectType;
        /// <summary>
        /// WorldCompleteQuestModel compares each completed world against this value.
        /// </summary>
        [SerializeField] private WorldName _worldName;

        public int Id
        {
            get { return _id; }
        }

        public DailyQuestType Type
        {
            get { return _type; }
        }

        public string Title
        {
            get { return _title; }
        }

        public int RequiredCounterValue
        {
            get { return _requiredCounterValue; }
        }

        public AcquirableObjectType AcquirableObjectType
        {
            get { return _acquirableObjectType; }
        }

        public WorldName WorldName
        {
            get { return _worldName; }
        }
    }
}
