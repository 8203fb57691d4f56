/*
 * Spawns flying resource elements for a reward, splitting the amount into chunks and scattering
 * them inside an origin rectangle. SpawnResourceElements creates one element per full chunk. Each
 * element is instantiated from the prefab for the resource type and aimed at that type's icon.
 * Elements are first parented to the origin for positioning, then moved under _canvasTransform on
 * the next frame. All access goes through the static singleton Instance, so a spawner must exist
 * in the scene.
 */
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI.Effects
{
    public class ResourcesSpawner : MonoSingleton<ResourcesSpawner>
    {
        #region Fields

        [SerializeField]
        private RectTransform _goldIconRectTransform;

        [SerializeField]
        private RectTransform _crownsIconRectTransform;

        [SerializeField]
        private RectTransform _starsIconRectTransform;

        [SerializeField]
        private RectTransform _canvasTransform;

        [SerializeField]
        private ResourceElement _coinPrefab;

        [SerializeField]
        private ResourceElement _crownPrefab;

        [SerializeField]
        private ResourceElement _starPrefab;

        #endregion

        #region Private methods

        private static ResourceElement GetResourceElement(ResourceType resourceType, int resourceCount)
        {
            ResourceElement element = null;

            switch (resourceType)
            {
                case ResourceType.Coins:
                    element = Instantiate(Instance._coinPrefab);
                    element.Initialize(resourceType, Instance._goldIconRectTransform, resourceCount);
                    break;
                case ResourceType.Crowns:
                    element = Instantiate(Instance._crownPrefab);
                    element.Initialize(resourceType, Instance._crownsIconRectTransform, resourceCount);
                    break;
                case ResourceType.Stars:
                    element = Instantiate(Instance._starPrefab);
                    element.Initialize(resourceType, Instance._starsIconRectTransform, resourceCount);
                    break;
                default:
                    Debug.LogError("Undefined ResourceType: " + resourceType);
                    return null;
            }

            // Runs one frame later, after SpawnResourceElements has parented and placed the
            // element under the origin. SetParent keeps the world position here, so the element
            // stays where it spawned.
            CoroutinesHolder.NextFrame(() => element.transform.SetParent(Instance._canvasTransform));

            return element;
        }

        #endregion

        #region Public methods

        public static List<ResourceElement> SpawnResourceElements(ResourceType resourceType, int resourceAmount,
            int resourcePerElement, RectTransform spawnOrigin)
        {
            // Amount 23 with 5 per element gives 4 full elements and a remainder of 3; the last
            // element carries 5 + 3 = 8, so the total stays 23. An amount below resourcePerElement
            // spawns nothing, and a resourcePerElement of zero throws DivideByZeroException.
            var fullResourceElementsCount = resourceAmount / resourcePerElement;
            var lastResourceElementAmount = resourceAmount % resourcePerElement;

            var result = new List<ResourceElement>();

            for (var i = 0; i < fullResourceElementsCount; i++)
            {
                var resourceElement = GetResourceElement(resourceType,
                    resourcePerElement + (i == fullResourceElementsCount - 1 ? lastResourceElementAmount : 0));
                result.Add(resourceElement);

                // Passing false keeps the local values, so the anchoredPosition set below is
                // measured inside the origin rect.
                resourceElement.transform.SetParent(spawnOrigin, false);
                resourceElement.transform.localScale = Vector3.one;

                // Each element lands at a random point within the origin's width and height,
                // measured from the element's anchors.
                resourceElement.RectTransform.anchoredPosition = new Vector2(
                    Random.Range(0f, spawnOrigin.rect.width),
                    Random.Range(0f, spawnOrigin.rect.height));
            }

            return result;
        }

        #endregion
    }
}
