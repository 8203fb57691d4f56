/*
 * Gives static access to the progress-saving dialogs, the waiting screen and the
 * synchronization-failure window assigned on the controller in the scene. Each static property
 * reads through the singleton Instance, so callers need no reference of their own.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.UI.Windows;
using UnityEngine;

namespace Assets.Scripts.UI.ProgressSavingSystem
{
    [AddComponentMenu("Progress saving system/Controller", 0)]
    public class ProgressSavingSystemController : MonoSingleton<ProgressSavingSystemController>
    {
        [SerializeField]
        private AccountsMismatchDialog _accountsMismatchDialog;
        [SerializeField]
        private DifferenceDialog _differenceDialog;
        [SerializeField]
        private GameObject _waitingScreen;
        [SerializeField]
        private NotificationWindow _syncronizationFailedWindow;

        public static AccountsMismatchDialog AccountsMismatchDialog
        {
            get
            {
                return Instance._accountsMismatchDialog;
            }
        }

        /// <summary>
        /// Named ConflictDialog, although the field is the difference dialog, which also serves
        /// unlink mode when the accounts mismatch dialog opens it.
        /// </summary>
        public static DifferenceDialog ConflictDialog
        {
            get
            {
                return Instance._differenceDialog;
            }
        }

        public static GameObject WaitingScreen
        {
            get
            {
                return Instance._waitingScreen;
            }
        }

        public static NotificationWindow SyncronizationFailedWindow
        {
            get
            {
                return Instance._syncronizationFailedWindow;
            }
        }
    }
}
