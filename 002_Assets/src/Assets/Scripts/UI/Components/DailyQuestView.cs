/*
 * Shows one daily quest slot, picked by Index from DailyQuestsManager.DailyQuestsModels, as a
 * fillable button. A null model means the slot is waiting: Update draws a countdown, a crown price
 * to skip the wait, and a bar filled by elapsed time. A set model shows its title and counter
 * progress and animates the bar toward the counter along _fillCurve. It also offers collecting
 * when the quest is complete, or paying crowns to finish it. New models are always assigned
 * through ChangeDisplayedData, which plays a flash first.
 */
using System.Linq;
using Assets.Scripts.DailyQuests;
using Assets.Scripts.DailyQuests.Models;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public sealed class DailyQuestView : FillableButton
    {
        [SerializeField]
        private TextLocalizator _titleLabel;
        [SerializeField]
        private string _nextQuestIn;

        [SerializeField]
        private TextMeshProUGUI _informationLabel;
        [SerializeField]
        private string _timerFormat;
        [SerializeField]
        private string _progressFormat;

        [SerializeField]
        private AnimationCurve _fillCurve;

        [SerializeField]
        private TextMeshProUGUI _renewPrice;

        [SerializeField] private GameObject _priceGroup;
        
        [SerializeField] private TextLocalizator _crownsTitle;
        [SerializeField]
        private string _nowLocalizationKey;
        [SerializeField]
        private string _skipLocalizationKey;
        [SerializeField]
        private string _getLocalizationKey;


        /// <summary>
        /// Progress value the fill animation in Update starts from, and the time that animation
        /// started.
        /// </summary>
        private float _initialProgress;
        private float _progressUpdatedTimestamp;

        private DailyQuestModel _model;

        /// <summary>
        /// A null model shows the next-quest title with an empty bar. Otherwise the bar is set to
        /// Counter / RequiredCounterValue, so 3 of 10 gives 0.3, and that value becomes the
        /// animation start.
        /// </summary>
        public DailyQuestModel Model
        {
            get { return _model; }
            private set
            {
                _model = value;

                if(_model == null)
                {
                    Progress.Value = 0;
                    _titleLabel.SetLocalizationKey(_nextQuestIn);
                }
                else
                {
                    _model = value;

                    _titleLabel.SetLocalizationKey(_model.Description.Title);
                    Progress.Value = (int)_model.Counter / (float)_model.Description.RequiredCounterValue;
                    _initialProgress = Progress.Value;

                }

                AdditionalButton.gameObject.SetActive(IsInteractable);
            }
        }

        public int Index { get; set; }

        public override void Initialize()
        {
            base.Initialize();

            UpdateView();
        }

        private void UpdateView()
        {
            // Model is null here, so the conditional yields the entry at Index; a null entry keeps
            // the countdown state.
            if(Model == null)
            {
                Model = Model == DailyQuestsManager.DailyQuestsModels.ElementAt(Index) ? null : DailyQuestsManager.DailyQuestsModels.ElementAt(Index);
            }
            else
            {
                // An existing model restarts the fill animation from the stored start value at the
                // current time.
                Progress.Value = _initialProgress;
                _progressUpdatedTimestamp = Time.time;
            }
        }

        /// <summary>
        /// Plays Flash, then assigns the model and re-enables the component when the animation
        /// ends. Callers that first set enabled to false keep Update from running during the flash.
        /// </summary>
        private void ChangeDisplayedData(DailyQuestModel model)
        {
            ButtonAnimator.SetTrigger("Flash");

            CoroutinesHolder.AfterNewAnimationComplete(ButtonAnimator, 0.5f, () =>
            {
                Model = model;
                this.enabled = true;
            });
        }
        
        private void OnCrownsClick()
        {
            if(Model != null)
            {
                if(Model.IsComplete)
                {
                    OnButtonClick();
                    return;
                }

                // Finishing costs one crown per tenth of the counter still missing, rounded up:
                // with 10 required and 5 done, 5 / 10 / 0.1 gives 5 crowns.
                int value = 
                    Mathf.CeilToInt(
                        (((float)Model.Description.RequiredCounterValue - (int)Model.Counter)
                        / Model.Description.RequiredCounterValue)
                        / 0.1f);
                if(value > GameData.Resources.Crowns)
                {
                    MonoSingleton<NotEnoughCrownsScreen>.Instance.Appear(ResourceType.Crowns);
                    return;
                }

                GameData.Resources.Crowns.Value -= value;
                Model.PurchaseQuest();
            }
            else
            {
                // Skipping the wait costs one crown per 20 minutes left, rounded up, so 50 minutes
                // gives 2.5 and then 3.
                int value =Mathf.CeilToInt((float)(GameData.DailyQuests.GetNextDailyQuestDateTime(Index) - UnbiasedTime.Instance.Now()).TotalMinutes / 20);
                if(value > GameData.Resources.Crowns)
                {
                    MonoSingleton<NotEnoughCrownsScreen>.Instance.Appear(ResourceType.Crowns);
                    return;
                }

                GameData.Resources.Crowns.Value -= value;
                DailyQuestsManager.Discard(Index);
                enabled = false;
                ChangeDisplayedData(DailyQuestsManager.DailyQuestsModels.ElementAt(Index));
            }
        }

        public void FinishQuest()
        {
            DailyQuestsManager.FinilizeQuest(Index);
            ChangeDisplayedData(DailyQuestsManager.DailyQuestsModels.ElementAt(Index));
        }

        protected override void ProgressOnChanged(float value)
        {
            base.ProgressOnChanged(value);

            if(Model == null)
            {
                return;
            }

            // Prints the whole steps done against the required count, so 0.35 with 10 required
            // gives 3 and 10. With no model, the label belongs to the countdown in Update.
            _informationLabel.text = string.Format(_progressFormat, Mathf.FloorToInt(value * Model.Description.RequiredCounterValue), Model.Description.RequiredCounterValue);
        }

        protected override void OnAdditionalButtonClick()
        {
            OnCrownsClick();
        }

        protected override void IsFilledOnChanged(bool flag)
        {
            // The base sets IsInteractable from the fill state. Saving and restoring it keeps this
            // view's interactability independent of a full bar.
            var interactable = IsInteractable;
            base.IsFilledOnChanged(flag);
            IsInteractable = interactable;
            AdditionalButton.gameObject.SetActive(IsInteractable);
        }

        protected override void OnEnable()
        {
            UpdateView();
            base.OnEnable();
            AdditionalButton.gameObject.SetActive(IsInteractable);

            // If the counter rose while the view was hidden, the shown progress lags behind it;
            // the Updated trigger marks this, and Update then animates the bar up.
            if(Model != null && Model.IsUpdated && Progress.Value < (int)Model.Counter / (float)Model.Description.RequiredCounterValue)
            {
                ButtonAnimator.SetTrigger("Updated");
            }
        }

        protected override void Update()
        {
            if(Model == null)
            {
                var nextQuest = GameData.DailyQuests.GetNextDailyQuestDateTime(Index) - UnbiasedTime.Instance.Now();
                _informationLabel.text = string.Format(_timerFormat, nextQuest.Hours, nextQuest.Minutes,
                    nextQuest.Seconds);

                _renewPrice.text =
                    Mathf.CeilToInt((float) nextQuest.TotalMinutes / 20)
                        .ToString();
                _priceGroup.SetActive(true);

                // Once the countdown passes zero the component stops updating and flashes to the
                // new model. The rest of this frame's countdown drawing still runs.
                if (nextQuest.TotalSeconds < 0)
                {
                    enabled = false;
                    ChangeDisplayedData(DailyQuestsManager.DailyQuestsModels.ElementAt(Index));
                }

                _crownsTitle.SetLocalizationKey(_nowLocalizationKey);
                // The bar fills with elapsed waiting time, so half of SecondsBetweenQuests left
                // gives 0.5.
                Progress.Value = 1f - (float) nextQuest.TotalSeconds / DailyQuestsManager.SecondsBetweenQuests;
            }
            else
            {
                var progressValue = (int) Model.Counter / (float) Model.Description.RequiredCounterValue;
                if(Progress.Value < progressValue)
                {
                    // Samples _fillCurve at the seconds since the animation started and uses it to
                    // lerp from the start value to the counter fraction. Idle is triggered when
                    // the bar reaches the target.
                    Progress.Value = Mathf.Lerp(_initialProgress, progressValue,
                        _fillCurve.Evaluate(Time.time - _progressUpdatedTimestamp));
                    if(Progress.Value >= progressValue)
                    {
                        ButtonAnimator.SetTrigger("Idle");
                    }
                }

                if (Model.IsComplete)
                {
                    _crownsTitle.SetLocalizationKey(_getLocalizationKey);

                    _priceGroup.SetActive(false);
                }
                else
                {
                    _crownsTitle.SetLocalizationKey(_skipLocalizationKey);

                    _renewPrice.text =
                        Mathf.CeilToInt(((float) Model.Description.RequiredCounterValue - (int) Model.Counter)
                                         /
                                         Model.Description.RequiredCounterValue
                                        /
                                        0.1f).ToString();

                    _priceGroup.SetActive(true);
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if(Model != null)
            {
                // Snapping to the real fraction on disable makes it the start point on the next
                // enable, so only counter changes made while hidden animate.
                Progress.Value = (int) Model.Counter / (float) Model.Description.RequiredCounterValue;
                _initialProgress = Progress.Value;
            }
        }
    }
}
