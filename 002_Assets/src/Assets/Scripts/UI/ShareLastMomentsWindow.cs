/*
 * Shows a post-round window with a replay of recorded frames and the score, and shares a
 * screenshot. Awake loads the LastMoments view with just the recorder's last frame, and each later
 * Show replaces that with the full frame list. The title is hidden by the plain Show and only
 * turned back on by the two-flag overload once it has set a localization key. Hiding restores the
 * currency panel that Show removed.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Services.ContentSharing;
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class ShareLastMomentsWindow : Window
    {
        [SerializeField]
        private LastMoments _lastMoments;

        [SerializeField]
        private TextLocalizator _titleLabelLocalizator;
        [SerializeField]
        private string _lkNewHighscore;
        [SerializeField]
        private string _lkPrincessSaved;
        [SerializeField]
        private TextMeshProUGUI _highscoreLabel;

        [SerializeField]
        private ButtonComponent _shareButton;

        [SerializeField]
        private BackButtonHandler _backButtonHandler;

        protected override void Awake()
        {
            base.Awake();
            // Initialize runs before the first Show call on _lastMoments, and the view starts with
            // a one-item list holding only the last frame.
            _lastMoments.Initialize();
            _lastMoments.Show(new System.Collections.Generic.List<RenderTexture>{MonoSingleton<FramesRecorder>.Instance.LastFrame}, MonoSingleton<FramesRecorder>.Instance.FrameTime);
            
            // The back button closes with the animated hide, not the immediate one.
            _backButtonHandler.CloseMethod = () =>
            {
                Hide(false);
            };
        }

        private void OnEnable()
        {
            _shareButton.Click += ShareButtonOnClick;
        }

        private void OnDisable()
        {
            _shareButton.Click -= ShareButtonOnClick;
        }

        public override void Show()
        {
            base.Show();
            MonoSingleton<GameController>.Instance.UIController.HideAllCurrencyPanel();
            // The title stays hidden unless the overload below sets a key and turns it back on.
            _titleLabelLocalizator.gameObject.SetActive(false);
            _highscoreLabel.text = GameController.Points.ToString();
            // This swaps the single frame set in Awake for every recorded frame.
            _lastMoments.Show(MonoSingleton<FramesRecorder>.Instance.Frames, MonoSingleton<FramesRecorder>.Instance.FrameTime);
        }
        
        public void Show(bool isNewHighscore, bool isRateTime)
        {
            // The base Show runs first and hides the title, so the key set next decides what the
            // title shows.
            Show();

            _titleLabelLocalizator.SetLocalizationKey(isNewHighscore ? _lkNewHighscore : _lkPrincessSaved);
            _titleLabelLocalizator.gameObject.SetActive(true);
       }

        public override void Hide(bool immediately)
        {
            base.Hide(immediately);
            
            MonoSingleton<GameController>.Instance.UIController.ShowCurrencyPanel();
            _lastMoments.Hide();
        }

        private void ShareButtonOnClick(ButtonComponent buttonComponent)
        {
            // Sharing uses only the last recorded frame, not the whole replay.
            MonoSingleton<SharingManager>.Instance.ShareScreenshot(MonoSingleton<FramesRecorder>.Instance.LastFrame);
        }
    }
}
