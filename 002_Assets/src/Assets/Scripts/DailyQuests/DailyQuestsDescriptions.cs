/*
 * Holds every quest description in a singleton asset loaded from Resources, and looks one up by
 * Id.
 */
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.DailyQuests
{
    public class DailyQuestsDescriptions : SingletonResourcesAsset<DailyQuestsDescriptions>
    {
        [SerializeField] private List<DailyQuestDescription> _descriptions;

        public IEnumerable<DailyQuestDescription> Descriptions
        {
            get { return _descriptions; }
        }

        public DailyQuestDescription this[int questId]
        {
            // List.Find returns null when no description has this Id, and returns the first match
            // when Ids repeat.
            get { return _descriptions.Find(d => d.Id == questId); }
        }
    }
}
