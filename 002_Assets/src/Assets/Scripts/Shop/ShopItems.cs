/*
 * Exposes the configured list of shop entries through a static property read via the singleton
 * instance.
 */
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Shop
{
    public class ShopItems : SingletonResourcesAsset<ShopItems>
    {
        [SerializeField]
        private List<ShopItemDescription> _data;

        public static IEnumerable<ShopItemDescription> Data
        {
            get { return Instance._data; }
        }

    }
}
