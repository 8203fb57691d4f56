/*
 * A yes/no dialog. Display stores a callback and activates the window. The yes button, the no
 * button, the back button or Close then deactivates it and calls the callback with true for yes
 * and false in every other case. IsShown and the button listeners follow the object's enabled
 * state.
 */
using System;
using Assets.Scripts.Extentions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows
{
	public class DialogWindow : MonoBehaviour {
		#pragma warning disable 0649
		
		[SerializeField] private Button _yesButton;
		[SerializeField] private Button _noButton;
		[SerializeField] private BackButtonHandler _backButtonHandler;
		#pragma warning restore 0649

		public bool IsShown { get; private set; }

		protected Action<bool> Callback { get; private set; }

		protected virtual void Awake() {
			_backButtonHandler.CloseMethod = OnNoButtonClick;
		}

		public virtual void Display(Action<bool> callback) {
			Callback = callback;
			gameObject.SetActive(true);
		}

		public void Close() {
			OnNoButtonClick();
		}

		protected virtual void OnEnable() {
			_yesButton.onClick.AddListener(OnYesButtonClick);
			_noButton.onClick.AddListener(OnNoButtonClick);

			IsShown = true;
		}

		protected virtual void OnDisable() {
			_yesButton.onClick.RemoveListener(OnYesButtonClick);
			_noButton.onClick.RemoveListener(OnNoButtonClick);

			IsShown = false;
		}

		/// <summary>
		/// The window is deactivated before the callback runs, so a callback that calls Display
		/// again leaves the dialog shown.
		/// </summary>
		private void OnYesButtonClick() {
			gameObject.SetActive(false);
			Callback.SafeInvoke(true);
		}

		private void OnNoButtonClick() {
			gameObject.SetActive(false);
			Callback.SafeInvoke(false);
		}
	}
}
