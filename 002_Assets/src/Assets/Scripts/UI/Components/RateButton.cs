/*
 * Sends a rate request when clicked and hides the button.
 */
using Assets.Scripts.Services.SocialNetworking;

namespace Assets.Scripts.UI.Components
{
    public class RateButton : ButtonComponent
    {
        #region MONOBEHAVIOUR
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
        #endregion

        #region IMPLEMENTATION

        private void OnClick(ButtonComponent buttonComponent)
        {
            SocialNetworksManager.ProcessRateRequest();
            // The button hides right after sending the request, so it can be used once per
            // showing.
            Hide();
        }
        #endregion
    }
}
