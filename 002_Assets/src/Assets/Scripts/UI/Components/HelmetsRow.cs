/*
 * Keeps a row of helmet views matched to a sequence of characters and reveals them one after
 * another. SetCharacters reuses cached views in order, creates hidden ones when characters
 * outnumber them, and destroys trailing ones when there are fewer, then activates the row. Show
 * starts a reveal coroutine on a shared holder, and Hide hides every view and stops that coroutine
 * through the stored reference.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public class HelmetsRow : DisplayableComponent
    {
        /// <summary>
        /// Holds the running reveal coroutine so Hide can stop it.
        /// </summary>
        private IEnumerator _displayCoroutinePointer;
        private readonly List<HelmetView> _helmetViews = new List<HelmetView>();
        
        [SerializeField]
        private HelmetView _helmetViewPrefab;

        [SerializeField]
        private RectTransform _content;

        [SerializeField]
        private float _helmetDisplayDelay;

        public void SetCharacters(IEnumerable<CharacterController> characters)
        {
            var index = 0;
            foreach (var character in characters)
            {
                HelmetView helmetView;
                if (index < _helmetViews.Count)
                {
                    helmetView = _helmetViews[index];
                }
                else
                {
                    helmetView = Instantiate(_helmetViewPrefab);
                    helmetView.transform.SetParent(_content, false);
                    // New views start hidden, so they appear only when the reveal coroutine
                    // reaches them.
                    helmetView.Hide(true);
                    _helmetViews.Add(helmetView);
                }

                helmetView.SetCharacter(character);

                ++index;
            }

            // Example: with three cached views and two characters, index ends at 2, so one view is
            // destroyed from the end.
            while (index < _helmetViews.Count)
            {
                Destroy(_helmetViews[_helmetViews.Count - 1].gameObject);
                _helmetViews.RemoveAt(_helmetViews.Count - 1);
            }

            gameObject.SetActive(true);
        }

        private IEnumerator DisplayHelmets()
        {
            foreach (var helmetView in _helmetViews)
            {
                helmetView.Show();
                // Views appear _helmetDisplayDelay seconds apart, in list order.
                yield return new WaitForSeconds(_helmetDisplayDelay);
            }
        }

        #region ELEMENTARY

        public override void Show()
        {
            base.Show();

            _displayCoroutinePointer = DisplayHelmets();
            // The coroutine runs on CoroutinesHolder.Instance rather than on this component.
            CoroutinesHolder.Instance.StartCoroutine(_displayCoroutinePointer);
        }

        public override void Hide(bool immediate = false)
        {
            foreach (var helmetView in _helmetViews)
            {
                helmetView.Hide(immediate);
            }
            CoroutinesHolder.Stop(ref _displayCoroutinePointer);
            
            base.Hide(immediate);
        }
        #endregion
    }
}
