/*
 * Runs the adventure-selection window: while it is shown, game time is frozen, the current energy
 * is displayed and a countdown to the next energy restore is refreshed. Pressing either world
 * button spends one energy and starts teleporting to that world. With no energy, the
 * restore-energy window opens instead. OnEnable sets the pause and subscribes all handlers, and
 * OnDisable clears the pause and removes the same handlers, so they stay balanced across repeated
 * show and hide.
 */
using System;
using Assets.Scripts.Extentions.SecureTypes;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
	public class AdventuresWindow : Window {
		#pragma warning disable 649
		[SerializeField] private ButtonComponent _addEnergy;
		[SerializeField] private string _energyTimerFormat;
		[SerializeField] private TextLocalizator _energyLabel;
		[SerializeField] private TextMeshProUGUI _energyTimer;
		[SerializeField] private ButtonComponent _startTropics;
		[SerializeField] private ButtonComponent _startGhostland;
		[SerializeField] private RestoreEnergyWindow _restoreEnergyWindow;
		#pragma warning restore 649

		private void OnEnable() {
			Time.timeScale = 0f;
			GameController.IsGamePaused = true;
			_energyLabel.SetParams(GameData.Resources.Energy.Value);
			// Fills in the timer at once rather than waiting for the first frame. Update still
			// runs while timeScale is 0, so the countdown keeps moving while the game is paused.
			Update();
			_startTropics.Click += StartAdventureOnButtonClicked;
			_startGhostland.Click += StartAdventureOnButtonClicked;
			_addEnergy.Click += AddEnergyOnClick;
			GameData.Resources.Energy.Changed += EnergyOnChanged;
		}

		private void Update() {
			// Brings stored energy up to date before the restore time is read, so the countdown
			// matches the current amount.
			GameController.UpdateEnergy();
			DateTime? energyRestoreTime = GameData.Resources.NextEnergyRestoreTime;
			if (energyRestoreTime != null) {
				TimeSpan t = energyRestoreTime.Value - UnbiasedTime.Instance.Now();
				int minutes = Mathf.FloorToInt((float)t.TotalMinutes);
				// For example, 155.7 seconds remaining gives minutes = 2 and seconds = floor(155.7
				// - 120) = 35.
				_energyTimer.text = string.Format(_energyTimerFormat, minutes, Mathf.FloorToInt((float)t.TotalSeconds - minutes * 60));
				_energyTimer.gameObject.SetActive(true);
			} else {
				_energyTimer.gameObject.SetActive(false);
			}
		}

		private void OnDisable() {
			Time.timeScale = 1f;
			GameController.IsGamePaused = false;
			_startTropics.Click -= StartAdventureOnButtonClicked;
			_startGhostland.Click -= StartAdventureOnButtonClicked;
			_addEnergy.Click -= AddEnergyOnClick;
			GameData.Resources.Energy.Changed -= EnergyOnChanged;
		}

		private void EnergyOnChanged(SecureInt32 value) {
			_energyLabel.SetParams(value);
		}

		private void StartAdventureOnButtonClicked(ButtonComponent buttonComponent) {
			if (GameData.Resources.Energy > 0) {
				Hide(true);
				GameData.Resources.Energy.Value -= 1;
				// Any button other than _startTropics leads to Ghostland.
				LevelController.Instance.TeleportationBegining(buttonComponent == _startTropics
					? WorldName.Tropics
					: WorldName.Ghostland);
			} else {
				_restoreEnergyWindow.Show();
				UIController.Instance.ShowCurrencyPanel();
			}
		}

		private void AddEnergyOnClick(ButtonComponent buttonComponent) {
			_restoreEnergyWindow.Show();
		}
	}
}
