/*
 * Keeps one serialized pack view on screen for whichever premium pack the manager currently
 * reports. Awake subscribes to the manager's change event and OnDestroy unsubscribes, so the
 * handler also runs while the component is disabled. OnEnable replays the current value so a
 * re-enabled component catches up. Each change hides the old view, then finds the new one by
 * ProductId.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.PremiumPacks;
using UnityEngine;
using UnityEngine.Assertions;

namespace Assets.Scripts.UI.Components
{
	public class PremiumPacksController : MonoBehaviour
	{
		[SerializeField] private List<PremiumPack> _premiumPacks;

		private PremiumPack _currentPremiumPack;

		private void Awake()
		{
			PremiumPackManager.Instance.CurrentPremiumPack.Changed += CurrentPremiumPackOnChanged;
		}

		private void OnDestroy()
		{
			PremiumPackManager.Instance.CurrentPremiumPack.Changed -= CurrentPremiumPackOnChanged;
		}

		private void OnEnable()
		{
			CurrentPremiumPackOnChanged(PremiumPackManager.Instance.CurrentPremiumPack);
		}

		private void CurrentPremiumPackOnChanged(PremiumPackDescription premiumPackDescription)
		{
			// Hiding first means at most one view is ever shown; a null description leaves none
			// shown.
			if (_currentPremiumPack != null)
			{
				_currentPremiumPack.Hide(immediately: false);
				_currentPremiumPack = null;
			}

			if (premiumPackDescription == null)
			{
				return;
			}

			// If several views share a ProductId, the first in the list wins.
			_currentPremiumPack = _premiumPacks.FirstOrDefault(p => p.ProductId == premiumPackDescription.ProductId);
			if (_currentPremiumPack == null)
			{
                Debug.LogError("Unable to find pack for: " + premiumPackDescription.ProductId);
				return;
			}

			_currentPremiumPack.SetDescription(premiumPackDescription);
			_currentPremiumPack.Show();
		    UiAudioManager.Instance.PlayButtonAppearanceSound();
		}
	}
}
