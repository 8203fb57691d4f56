/*
 * A button that buys the character skin or armor chosen through SetData. SetData checks the id
 * against GameSettings.CharactersList and hides the button if that fails. Otherwise it fills the
 * icon, name and price and stores the id, which OnClick later reads. While red_dragon_armor is
 * still locked, it is paid for with 300 stars and granted through ItemsManager. Every other case
 * goes through the Purchaser store flow, including that armor once it is unlocked.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components
{
    public class BuySkinButton : ButtonComponent
    {
        [SerializeField]
        private Image _skinIcon;
        [SerializeField]
        private TextLocalizator _skinNameLabel;
        [SerializeField]
        private TextMeshProUGUI _skinPriceLabel;
        [SerializeField]
        private Image _star;

        /// <summary>
        /// Stays null until a successful SetData, and keeps its last value when a later SetData
        /// fails.
        /// </summary>
        private string _characterId;

        protected override void Awake()
        {
            base.Awake();

            Click += OnClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Click -= OnClick;
        }

        private void OnClick(ButtonComponent buttonComponent)
        {
            // Cheat: ugly method. We need extra field in CharacterController to determine if this character can be bought with stars, and which line to write like: "procedure: premium resources"
            if (_characterId == "red_dragon_armor" && !GameData.Characters.IsUnlocked("red_dragon_armor", false))
            {
                // With fewer than 300 stars nothing is spent, and the not-enough-resources screen
                // opens for stars instead.
                if (GameData.Resources.Stars.Value < 300)
                {
                    MonoSingleton<NotEnoughCrownsScreen>.Instance.Appear(ResourceType.Stars);

                    return;
                }

                // Both branches end an active test drive before the grant or purchase happens.
                if (GameData.Characters.IsTestDriveActive)
                {
                    MonoSingleton<GameController>.Instance.StopTestDrive();
                }

                // Stars are taken before the armor is granted, so 450 stars leave 150.
                GameData.Resources.Stars.Value -= 300;
                ItemsManager.Instance.GiveArmor(_characterId, true, "Shop");
            }
            else
            {
                if(GameData.Characters.IsTestDriveActive)
                {
                    MonoSingleton<GameController>.Instance.StopTestDrive();
                }

                // The character id is also the store product id, the same id SetData uses to look
                // up the price.
                MonoSingleton<Purchaser>.Instance.BuyProductId(_characterId, "Banner");
            }
        }

        public void SetData(string characterId)
        {
            if(string.IsNullOrEmpty(characterId))
            {
                Debug.LogError("Trying to display BuySkinButton with empty characterId!");
                gameObject.SetActive(false);
                return;
            }

            // The lookup uses an exact Id match, and an unknown id hides the button without
            // touching _characterId.
            var character = GameSettings.CharactersList.Find(c => c.Id == characterId);
            if(character == null)
            {
                Debug.LogError("Not found character with id: " + characterId);
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // Cheat: _star can be null because in scene without star on button was old typo
            if(_star != null)
            {
                // The star is hidden first, so only the star-priced id below turns it back on.
                _star.gameObject.SetActive(false);
            }

			// For the list's entry at index 1, the icon and name are left as they were, either set
			// in the scene or by an earlier SetData.
			if (character != GameSettings.CharactersList[1])
            {
                _skinIcon.sprite = character.PreviewSprite;
                _skinIcon.SetNativeSize();

                _skinNameLabel.SetLocalizationKey(character.Name);
            }

			_characterId = characterId;

            // Cheat: ugly method
            if (characterId == "red_dragon_armor")
            {
                _skinPriceLabel.text = "300";
                if (_star != null)
                {
                    _star.gameObject.SetActive(true);
                }
            }
            else
            {
                // If the store is not initialized, the price label keeps its previous text, but
                // the id is already stored, so clicks still work.
                if (!MonoSingleton<Purchaser>.Instance.IsInitialized())
                {
                    return;
                }
                var product = Purchaser.StoreController.products.WithID(characterId);
                if(product == null)
                {
                    Debug.LogError("Unable to find product with Id: " + characterId);
                    return;
                }

                // Shows the store's localized price string, which includes the currency.
                _skinPriceLabel.text = product.metadata.localizedPriceString;
            }
        }
    }
}
