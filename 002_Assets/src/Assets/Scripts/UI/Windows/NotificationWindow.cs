/*
 * A window whose back button hides it with the non-immediate Hide; this is set up after the base
 * Awake has run.
 */
using Assets.Scripts.UI.Components;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
	public class NotificationWindow : Window {
		#pragma warning disable 649
		[SerializeField] private BackButtonHandler _backButtonHandler;
		#pragma warning restore 649
		
		protected override void Awake() {
			base.Awake();
			_backButtonHandler.CloseMethod = () => {
				Hide(false);
			};
		}
	}
}
