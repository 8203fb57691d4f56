/*
 * Shows the temp-offer pack, binding its pack component to PremiumPackManager.TempOffer in Awake.
 * The window closes on back or when any pack raises PackApplied, and the pack shows and hides with
 * it.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.PremiumPacks;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
	public class TempOfferWindow : Components.Window
	{
		[SerializeField] private Components.PremiumPack _premiumPack;
		[SerializeField] private BackButtonHandler _backButtonHandler;

		protected override void Awake()
		{
			base.Awake();

			_premiumPack.SetDescription(PremiumPackManager.TempOffer);

			// PackApplied is static, so the OnDestroy unsubscribe stops a destroyed window from
			// still being called.
			Components.PremiumPack.PackApplied += OnPackApplied;

			_backButtonHandler.CloseMethod = () => { Hide(immediately: false); };
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();

			Components.PremiumPack.PackApplied -= OnPackApplied;
		}

		private void OnPackApplied(Components.PremiumPack premiumPack)
		{
			Hide(immediately: false);
		}

		public override void Show()
		{
			base.Show();

			_premiumPack.Show();

			MonoSingleton<GameController>.Instance.UIController.ShowBotPanel();
		}

		public override void Hide(bool immediately)
		{
			base.Hide(immediately);

			_premiumPack.Hide(immediately);
		}
	}
}
