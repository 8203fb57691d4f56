/*
 * Holds one shop entry's data as set in the Unity inspector: a product id, a resource type with a
 * count, an IAP flag, a price, and an image with its display size. Every field is serialized for
 * editing but exposed only through get-only properties, so other code can read an entry but not
 * change it.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Shop
{
    /// <summary>
    /// Needed so Unity can serialize these entries as elements of the list in ShopItems and show
    /// them there.
    /// </summary>
    [Serializable]
    public class ShopItemDescription
    {
        [SerializeField]
        private string _productId; 
        [SerializeField]
        private ResourceType _resourceType;
        [SerializeField]
        private int _resourceCount;
        [SerializeField]
        private bool _isIAP;
        [SerializeField]
        private int _price;
        [SerializeField]
        private Sprite _productImage;
        [SerializeField]
        private Vector2 _productImageSize;

        public string ProductId
        {
            get { return _productId; }
        }
        public ResourceType ResourceType
        {
            get { return _resourceType; }
        }
        public int ResourceCount
        {
            get { return _resourceCount; }
        }
        public bool IsIAP
        {
            get { return _isIAP; }
        }
        public int Price
        {
            get { return _price; }
        }
        public Sprite ProductImage
        {
            get { return _productImage; }
        }

        public Vector2 ProductImageSize
        {
            get { return _productImageSize; }
        }
    }
}
