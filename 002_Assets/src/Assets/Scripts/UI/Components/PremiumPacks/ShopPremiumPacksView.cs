/*
 * Shows premium packs in a horizontal scroll nested inside another scroll rect, with a two-page
 * indicator and automatic back-and-forth movement. Drag events are passed on to the owning scroll
 * rect, and _isDragging pauses the automatic movement while a drag is in progress. Update counts
 * down _remainingPingPongDelay and, each time it runs out, gives the content scroll a fixed
 * velocity based on which half it is in. A finished drag resets the countdown to a full timeout.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components.PremiumPacks
{
    public sealed class ShopPremiumPacksView : DefaultPremiumPacksView, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [SerializeField]
        private GameObject _pages;

        /// <summary>
        /// Only the first two entries are used: index 0 for the first half of the scroll and index
        /// 1 for the second half.
        /// </summary>
        [SerializeField]
        private GameObject[] _pageIndices;

        [SerializeField]
        private ScrollRect _owningScroll;

        [SerializeField]
        private ScrollRect _contentScroll;

        [SerializeField]
        private float _pingPongTimeout;

        private bool _isDragging;
        private float _remainingPingPongDelay;

        #region MONOBEHAVIOUR
        protected override void OnEnable()
        {
            base.OnEnable();
            // The first automatic movement after enabling comes after half a timeout, while later
            // ones wait a full timeout.
            _remainingPingPongDelay = _pingPongTimeout * 0.5f;
            // Setting the position to 1 is delayed by five frames, so it is applied after the
            // frames in which the view was enabled.
            CoroutinesHolder.Instance.AfterFrames(5, () => { _contentScroll.horizontalNormalizedPosition = 1; });
        }
        #endregion

        #region IMPLEMENTATION
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            // Forwarding the drag to the owning scroll rect lets that scroll also react to drags
            // that start on this view.
            _owningScroll.OnBeginDrag(eventData);
            _isDragging = true;
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            _owningScroll.OnEndDrag(eventData);

            // When the drag ends with the horizontal velocity counting as zero under IsEqual(0,
            // 1), a velocity of 100 units is applied, chosen by which half the position is in.
            if (_contentScroll.velocity.x.IsEqual(0, 1))
            { 
                _contentScroll.velocity = _contentScroll.horizontalNormalizedPosition > 0.5f ? Vector2.left * 100 : Vector2.right * 100;
            }
            _remainingPingPongDelay = _pingPongTimeout;

            _isDragging = false;
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            _owningScroll.OnDrag(eventData);
        }

        private void Update()
        {
            // The page indicator shows only when more than one pack is active. The two index
            // markers split at a normalized position of 0.5.
            _pages.SetActive(ActivePremiumPacks.Count > 1);
            _pageIndices[0].SetActive(_contentScroll.horizontalNormalizedPosition <= 0.5f);
            _pageIndices[1].SetActive(_contentScroll.horizontalNormalizedPosition > 0.5f);

            if (_isDragging)
            {
                return;
            }

            _remainingPingPongDelay -= Time.deltaTime;
            if (_remainingPingPongDelay > 0f)
            {
                return;
            }

            _remainingPingPongDelay = _pingPongTimeout;

            // The position is clamped strictly inside 0 to 1 before the push. A position below 0.5
            // then gets a leftward velocity, and any other gets a rightward one.
            _contentScroll.horizontalNormalizedPosition = Mathf.Clamp(_contentScroll.horizontalNormalizedPosition, 0.001f, 0.999f);
            _contentScroll.velocity = _contentScroll.horizontalNormalizedPosition < 0.5f ? Vector2.left * 100 : Vector2.right * 100;
        }
        #endregion
    }
}
