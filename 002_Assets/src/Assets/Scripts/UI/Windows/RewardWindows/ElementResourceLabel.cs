/*
 * Shows a number as that many active copies of a prefab under this object. The setter creates
 * copies only when it needs more and never destroys them; surplus copies are deactivated. The
 * getter counts the active copies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
    public sealed class ElementResourceLabel : ResourceLabel
    {
        [SerializeField] private GameObject _prefab = null;

        private readonly List<GameObject> _instansiatedObjects = new List<GameObject>();

        public override int Value
        {
            get { return _instansiatedObjects.Count(o => o.activeSelf); }
            set
            {
                // Example: setting 3 when 5 copies exist creates none, keeps copies 0 to 2 active
                // and deactivates 3 and 4, so the getter returns 3. A value of 0 or less
                // deactivates them all.
                while (_instansiatedObjects.Count < value)
                {
                    GameObject instansiatedObject = Object.Instantiate(_prefab);
                    instansiatedObject.transform.SetParent(transform,false);
                    _instansiatedObjects.Add(instansiatedObject);
                }

                for (int i = 0; i < _instansiatedObjects.Count; i++)
                    _instansiatedObjects[i].SetActive(i < value);
            }
        }
    }
}
