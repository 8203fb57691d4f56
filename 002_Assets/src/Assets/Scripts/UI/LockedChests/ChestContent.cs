/*
 * Holds a chest's serialized contents, a list of helmet CharacterControllers and a star count, and
 * can pick one helmet at random.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.LockedChests
{
    public class ChestContent : MonoBehaviour
    {
        [SerializeField] private List<CharacterController> _helmetsList;
        [SerializeField] private int _starsCount;

        public IEnumerable<CharacterController> Helmets => _helmetsList;

        public int StarsCount => _starsCount;

        public CharacterController GetRandomHelmet()
        {
            // The int overload of Random.Range excludes its max, so any index from 0 to Count-1
            // can come up; an empty list throws.
            return _helmetsList[Random.Range(0, _helmetsList.Count)];
        }
    }
}
