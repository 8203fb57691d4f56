/*
 * Window announcing that an update is available, with an optional preview image and a button that
 * opens GameSettings.AndroidAppLink. The Animator's HasImage flag follows whether a sprite is set,
 * both on Show and whenever the image changes. WasDisplayed becomes true on the first Show and is
 * never reset here.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Services.ServerAPI;
using Assets.Scripts.UI.Components;
using ServerSharedCode.Tracking;
using UnityEngine;
using UnityEngine.UI;

namespace WillHero.UI.Windows
{
    public class UpdateAvailabilityWindow : Window
    {
        [SerializeField]
        private Image _previewImage;

        [SerializeField]
        private ButtonComponent _storeComponent;

        public bool WasDisplayed
        {
            get;
            private set;
        }

        protected override void Awake()
        {
            base.Awake();
            // Subscribed once for the object's whole lifetime and removed in OnDestroy, rather
            // than per enable.
            _storeComponent.Click += StoreComponentOnClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _storeComponent.Click -= StoreComponentOnClick;
        }

        public override void Show()
        {
            WasDisplayed = true;
            base.Show();
            Animator.SetBool("HasImage", _previewImage.sprite != null);
        }

        public void SetPreviewImage(Sprite sprite)
        {
            _previewImage.sprite = sprite;
            Animator.SetBool("HasImage", _previewImage.sprite != null);
        }
        
        private void StoreComponentOnClick(ButtonComponent buttonComponent)
        {
            Application.OpenURL(GameSettings.AndroidAppLink);
        }
    }
}
