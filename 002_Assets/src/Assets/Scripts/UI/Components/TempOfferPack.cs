/*
 * Adds a try button to a premium pack that starts a test drive of the character whose Id equals
 * the pack's Description.HelmetId. The button appears on enable only when the stored cooldown has
 * passed, that character is in CharacterList, and it is not already the test-drive character. A
 * click starts the test drive and moves the next allowed time forward by
 * GameSettings.TempOfferTestDriveTimeOffset seconds.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
	public sealed class TempOfferPack : PremiumPack
	{
		[SerializeField] private ButtonComponent _tryButton;

		protected override void Awake()
		{
			base.Awake();

			_tryButton.Click += TryButtonOnClick;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			_tryButton.Click -= TryButtonOnClick;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

		    // While the cooldown runs, the button is left as it is, which after an earlier
		    // OnDisable is hidden.
		    if (GameData.PremiumPacks.NextTempOfferTestDriveTime > UnbiasedTime.Instance.Now())
		    {
		        return;
		    }
            

            var testDriveHeroIndex = Array.FindIndex(MonoSingleton<GameController>.Instance.CharacterList, c => c.Id == Description.HelmetId);
			if (testDriveHeroIndex != -1 && GameData.Characters.TestDriveCharacterIndex != testDriveHeroIndex)
			{
                _tryButton.Show();
			}
			else
			{
			    _tryButton.Hide(true);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_tryButton.Hide(true);
		}

		private void TryButtonOnClick(ButtonComponent buttonComponent)
		{
            var testDriveHeroIndex = Array.FindIndex(MonoSingleton<GameController>.Instance.CharacterList, c => c.Id == Description.HelmetId);
		    MonoSingleton<GameController>.Instance.StartTestDrive(testDriveHeroIndex);

		    GameData.PremiumPacks.NextTempOfferTestDriveTime = UnbiasedTime.Instance.Now().AddSeconds(GameSettings.TempOfferTestDriveTimeOffset);
        }
	}
}
