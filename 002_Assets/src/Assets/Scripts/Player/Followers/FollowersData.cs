/*
 * Holds a serialized array of entries that map a FollowerType to its data: icons, name, phase,
 * level blocks, follower prefab, save distance and price. Callers read the table through the
 * singleton Instance. They can enumerate every entry or pick the first entry that matches a
 * predicate. Lookups follow the array's stored order, and that order decides the result when keys
 * or phases repeat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Extentions;

namespace Assets.Scripts.Player.Followers
{
    public class FollowersData : SingletonResourcesAsset<FollowersData>, IEnumerable<FollowersData.DictionaryElement>
    {
        [SerializeField]
        private DictionaryElement[] _data;

        /// <summary>
        /// Returns the first entry that satisfies the predicate, or null when none does. If entries
        /// are duplicated, the earlier one in the array wins.
        /// </summary>
        public static DictionaryElement GetElement(Func<DictionaryElement, bool> predicate)
        {
            return Instance._data.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Enumerates the serialized array in stored order, and FollowersManager.ResetFollowers
        /// walks the followers in this same order.
        /// </summary>
        public IEnumerator<DictionaryElement> GetEnumerator() => _data.AsEnumerable().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        [Serializable]
        public class DictionaryElement : IDictionaryElement<FollowerType, DataContainer>
        {
            [SerializeField]
            private FollowerType _key;
            [SerializeField]
            private DataContainer _value;

            /// <summary>
            /// Key and Value can be set so the entry fits the IDictionaryElement contract. The
            /// setters write straight into the serialized fields.
            /// </summary>
            public FollowerType Key
            {
                get { return _key; }
                set { _key = value; }
            }

            public DataContainer Value
            {
                get { return _value; }
                set { _value = value; }
            }
        }

        [Serializable]
        public class DataContainer
        {
            [SerializeField]
            private Sprite _icon;
            [SerializeField]
            private string _name;
            /// <summary>
            /// FollowersManager.Saving matches this phase to decide which follower was rescued.
            /// </summary>
            [SerializeField]
            private int _phase;
            [SerializeField]
            private LevelBlock _rescueBlock;
            [SerializeField]
            private LevelBlock _introBlock;
            /// <summary>
            /// FollowersManager.ResetFollowers instantiates this prefab when the follower is
            /// available.
            /// </summary>
            [SerializeField]
            private Follower _follower;
            [SerializeField]
            private int _followerSaveDistance;
            [SerializeField]
            private Sprite _iconProgressView;
            [SerializeField]
            private Sprite _iconButton;
            [SerializeField]
            private int _price;

            public Sprite Icon                  => _icon;
            public string Name                  => _name;
            public int Phase                    => _phase;
            public LevelBlock RescueBlock       => _rescueBlock;
            public LevelBlock IntroBlock        => _introBlock;
            public Follower Follower            => _follower;
            public int FollowerSaveDistance     => _followerSaveDistance;

            public Sprite IconProgressView      => _iconProgressView;
            public Sprite IconButton            => _iconButton;
            public int Price                    => _price;
        }
    }
}
