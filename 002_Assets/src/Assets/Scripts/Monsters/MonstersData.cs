/*
 * Exposes two serialized gift box sprites, regular and big, through static properties that read
 * them from the shared Instance of this asset.
 */
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Monsters
{
	public class MonstersData : SingletonResourcesAsset<MonstersData>
	{
		[SerializeField] private Sprite _giftBoxSprite;
		[SerializeField] private Sprite _bigGiftBoxSprite;

		public static Sprite GiftBoxSprite { get { return Instance._giftBoxSprite; } }
		public static Sprite BigGiftBoxSprite { get { return Instance._bigGiftBoxSprite; } }
	}
}
