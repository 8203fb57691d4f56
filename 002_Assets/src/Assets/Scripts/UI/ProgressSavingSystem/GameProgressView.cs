/*
 * Shows the summary figures of one progress snapshot and keeps that snapshot, so dialogs can read
 * back exactly what was displayed.
 */
using Assets.Scripts.Services.ProgressSavingSystem;
using System;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.ProgressSavingSystem
{
    [AddComponentMenu("Progress saving system/GameProgressView", 1)]
    public class GameProgressView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _helmetsCountLabel;
        [SerializeField]
        private TextMeshProUGUI _castleLevelLabel;
        [SerializeField]
        private TextMeshProUGUI _highscoreLabel;
        [SerializeField]
        private TextMeshProUGUI _starsLabel;
        [SerializeField]
        private TextMeshProUGUI _crownsLabel;
        private GameProgress _gameProgress;

        public GameProgress GameProgress
        {
            get
            {
                return _gameProgress;
            }
            set
            {
                // The snapshot is stored before the labels are written; value must not be null,
                // because each label reads a member of it.
                _gameProgress = value;

                // Helmets are shown as the number of available helmet ids, and the castle label
                // shows TowerLevel.
                _helmetsCountLabel.text = value.AvailableHelmetsIds.Count.ToString();
                _castleLevelLabel.text = value.TowerLevel.ToString();
                _highscoreLabel.text = value.SummerlandVolcanoHighscore.ToString();
                _starsLabel.text = value.StarsCount.ToString();
                _crownsLabel.text = value.CrownsCount.ToString();
            }
        }
    }
}
