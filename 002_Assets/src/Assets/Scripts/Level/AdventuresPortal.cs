/*
 * Drives a portal that stays locked until a timed unlock or an early-unlock condition is met.
 * While locked, it shows a countdown and schedules a push notification for the unlock moment. Once
 * unlocked, the player must stay inside the trigger for a set time to open the adventures window.
 * Crystal animators mirror the current energy value through a change event that is subscribed
 * while the object is enabled. Unlocking through the timer also refills energy to its maximum.
 */
using Assets.Scripts.Services;
using Assets.Scripts.Tutorial;

using TMPro;

using UnityEngine;

using WillHero.PushNotificationsSystem;

namespace Assets.Scripts.Level
{
    public class AdventuresPortal : MonoBehaviour
    {
        [SerializeField] private float _activationTimout;
        [SerializeField] private Animator[] _crystalsAnimators;[SerializeField] private GameObject _locked;
        [SerializeField] private GameObject _unlocked;
        [SerializeField] private TextMeshPro _lockTimer;
        [SerializeField] private string _timerFormat;
        [SerializeField]
        private TutorialController _tutorialController;

        private float _activationTimer;
        private bool _isActive;

        private void OnEnable()
        {
            GameData.Resources.Energy.Changed += EnergyOnChanged;
            // The handler is called once by hand so the crystals match the current energy before
            // any change event arrives.
            EnergyOnChanged(GameData.Resources.Energy.Value);
            EvaluatePortalState();
            // Update is run straight away so the lock visuals and timer text are correct on the
            // first enabled frame.
            Update();
        }

        private void OnDisable()
        {
            GameData.Resources.Energy.Changed -= EnergyOnChanged;
        }

        public void EvaluatePortalState()
        {
            if (GameData.IsAdventuresPortalLocked)
            {
                // A default DateTime means no unlock time has been set yet. In that case, enough
                // game sessions or a saved princess unlock the portal at once. Otherwise the
                // countdown starts from now plus the initial delay.
                if (GameData.AdventurePortalUnlockTime == new System.DateTime() &&
                    (GameSettings.GameSessionsAmount >= GameSettings.AdventuresPortalRoundAvailability ||
                     GameData.Followers.GetWasFollowerSaved(Player.Followers.FollowerType.Princess)))
                {
                    GameData.IsAdventuresPortalLocked = false;
                }
                else if (GameData.AdventurePortalUnlockTime == new System.DateTime())
                {
                    GameData.AdventurePortalUnlockTime = UnbiasedTime.Instance.Now()
                                                                      .AddSeconds(GameSettings
                                                                                     .AdventuresPortalInitialDelay);
                }

                if (GameData.IsAdventuresPortalLocked)
                {
                    if (PushNotifications.Instance.AreNotificationsEnabled)
                    {
                        // The notification delay is the seconds left until the stored unlock time.
                        PushNotifications.Instance.RegisterNotification(PushNotificationId.AdventuresPortalAvailable,
                                                                        "Adventures portal is activated!",
                                                                        (GameData.AdventurePortalUnlockTime -
                                                                         UnbiasedTime.Instance.Now()).TotalSeconds, 0);
                    }
                }
            }
        }

        private void EnergyOnChanged(Extentions.SecureTypes.SecureInt32 value)
        {
            for (var i = 0; i < _crystalsAnimators.Length; i++)
            {
                // Crystal i is active when i is below the energy value, so energy 2 lights
                // crystals 0 and 1.
                _crystalsAnimators[i].SetBool("IsActive", ((Extentions.SecureTypes.SecureInt32) i < value));
            }
        }

        private void Update()
        {
            GameController.UpdateEnergy();

            if (GameData.IsAdventuresPortalLocked)
            {
                var timeUntilUnlock = (GameData.AdventurePortalUnlockTime - UnbiasedTime.Instance.Now());
                // The Hours, Minutes and Seconds components of the TimeSpan are used, so any whole
                // days left are not shown.
                _lockTimer.text = string.Format(_timerFormat, timeUntilUnlock.Hours, timeUntilUnlock.Minutes, timeUntilUnlock.Seconds);

                // When the countdown passes zero, the portal unlocks and energy is filled to
                // GameSettings.MaxEnergyCount.
                if (timeUntilUnlock.TotalSeconds < 0)
                {
                    GameData.IsAdventuresPortalLocked = false;
                    GameData.Resources.Energy.Value = GameSettings.MaxEnergyCount;
                }
            }

            _locked.SetActive(GameData.IsAdventuresPortalLocked);
            _unlocked.SetActive(!GameData.IsAdventuresPortalLocked);

            // The countdown only runs while the player stays in the trigger. Clearing _isActive
            // afterwards makes the window open once per entry.
            if (_isActive)
            {
                _activationTimer -= Time.deltaTime;
                if (_activationTimer <= 0)
                {
                    if (GameData.TutorialStage == TutorialStage.AdventuresPortal)
                    {
                        // Dashing is turned back on during the portal tutorial stage even when the
                        // game is over.
                        GameController.PlayerCharacter.IsDashingDisabled = false;
                    }

                    if (!GameController.Instance.isGameOver)
                    {
                        TeleportActivationBar.Deactivation();
                        GameController.Instance.UIController.AdventuresWindow.Show();
                        _tutorialController.LaunchTutorial();
                    }
                    _isActive = false;
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D myTrigger)
        {
            // A locked portal ignores the player, so no countdown or bar is shown.
            if (GameData.IsAdventuresPortalLocked)
            {
                return;
            }

            if (myTrigger.gameObject.layer == (int)Layer.Player)
            {
                _isActive = true;
                _activationTimer = _activationTimout;
                TeleportActivationBar.Activation();
                if (GameData.TutorialStage == TutorialStage.AdventuresPortal)
                {
                    // During the portal tutorial stage, dashing is disabled while the player waits
                    // inside the trigger.
                    GameController.PlayerCharacter.IsDashingDisabled = true;
                }
            }
        }

        private void OnTriggerExit2D(Collider2D myTrigger)
        {
            if (myTrigger.gameObject.layer == (int)Layer.Player)
            {
                // Leaving the trigger cancels the countdown and restores the full timeout.
                _isActive = false;
                _activationTimer = _activationTimout;
                TeleportActivationBar.Deactivation();
            }
        }
    }
}
