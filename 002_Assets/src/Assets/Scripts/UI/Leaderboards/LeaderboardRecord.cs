/*
 * Drives one leaderboard row: position, avatar, nickname and score labels. The background color
 * comes from four serialized colors, picked by whether the row is the user's and whether its
 * position is even or odd. Setting Position or IsUserRecord recolors the row. Score keeps an int
 * field and its label in step. Initialize reads the starting score back from the label text.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Leaderboards
{
    public class LeaderboardRecord : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private TextMeshProUGUI _positionLabel;
        [SerializeField] private Image _avatarImage;
        [SerializeField] private TextMeshProUGUI _nicknameLabel;
        [SerializeField] private TextMeshProUGUI _scoresLabel;
        [SerializeField] private Color _defaultBackgroundColorOdd;
        [SerializeField] private Color _defaultBackgroundColorEven;
        [SerializeField] private Color _playerBackgroundColorOdd;
        [SerializeField] private Color _playerBackgroundColorEven;

        private bool _isUserRecord;
        private int  _score;
        /// <summary>
        /// -1 until Position is set; in C# -1 % 2 is -1, so an unset row takes the odd colors.
        /// </summary>
        private int _position = -1;

        public void Initialize()
        {
            // Convert.ToInt32 throws FormatException if the label text is not an integer.
            _score = Convert.ToInt32(_scoresLabel.text);
        }
        
        public string Id { get; set; }

        public bool IsUserRecord
        {
            get { return _isUserRecord; }
            set
            {
                _isUserRecord = value;
                UpdateBackgroundColor();
            }
        }

        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                _positionLabel.text = value.ToString();
                UpdateBackgroundColor();
            }
        }

        public Sprite Avatar
        {
            get { return _avatarImage.sprite; }
            set { _avatarImage.sprite = value; }
        }

        public string Nickname
        {
            get { return _nicknameLabel.text; }
            set { _nicknameLabel.text = value; }
        }

        public int Score
        {
            get { return _score; }
            set
            {
                _score = value;
                _scoresLabel.text = value.ToString();
            }
        }

        private void UpdateBackgroundColor()
        {
            // The user's row at position 4 gets _playerBackgroundColorEven; another row at
            // position 3 gets _defaultBackgroundColorOdd.
            _background.color = IsUserRecord
                ? _position % 2 == 0 ? _playerBackgroundColorEven : _playerBackgroundColorOdd
                : _position % 2 == 0 ? _defaultBackgroundColorEven : _defaultBackgroundColorOdd;
        }

        public void ApplyTranslation()
        {
            // Each call adds a further TextLocalizator component to the nickname label's object.
            _nicknameLabel.gameObject.AddComponent<TextLocalizator>();
        }
    }
}
