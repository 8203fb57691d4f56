/*
 * Builds and refreshes a ranked score table for one world from two sources: placeholder rows
 * authored as children of the records parent, and friends' scores fetched from a game server after
 * a Facebook login. Initialize turns the authored rows into fake profiles and assigns the player
 * profile, which every refresh dereferences. Each enable refreshes from the locally stored
 * highscore. A successful login then uploads that score, requests friends' scores and rebuilds the
 * rows from the response. Rows are pooled per slot and reused across rebuilds, with one extra slot
 * below the top list for a player ranked outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Facebook;
using Assets.Scripts.Services.RuntimePermissions;
using Assets.Scripts.Services.ServerAPI;
using Assets.Scripts.Services.SocialNetworking;
using Assets.Scripts.UI.Components;
using ServerSharedCode.Highscores;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Leaderboards
{
    public class Leaderboard : MonoBehaviour
    {
        [SerializeField] private WorldName _worldName;
        [SerializeField] private LeaderboardRecord _template;
        [SerializeField] private RectTransform _recordsParent;
        /// <summary>
        /// Number of top positions shown; the slot with this index holds the player when ranked
        /// below them.
        /// </summary>
        [SerializeField] private int _maxRecordsAmount;
        [SerializeField] private ButtonComponent _connectButton;
        [SerializeField] private TextMeshProUGUI _connectButtonLabel;
        [SerializeField] private ButtonComponent _closeButton;
        [SerializeField] private TextMeshProUGUI _connectionProblemLabel;
        [SerializeField] private Animator _windowAnimator;
        [SerializeField] private Sprite _defaultPlayerAvatar;
        [SerializeField] private string _defaultPlayerName;
        [Header("Native leaderboards")]
        [SerializeField] private ButtonComponent _nativeLeaderboardsButton;
        [SerializeField] private NativeLeaderboards _nativeLeaderboards;
        [SerializeField] private GameObject _googlePlayGamesView;
        [SerializeField] private GameObject _gameCenterView;
        [SerializeField] private BackButtonHandler _backButtonHandler;

        /// <summary>
        /// Keyed by zero-based slot index: positions 1..max map to slots 0..max-1, and any larger
        /// position maps to slot max.
        /// </summary>
        private readonly Dictionary<int, LeaderboardRecord> _records = new Dictionary<int, LeaderboardRecord>();
        /// <summary>
        /// Score of each placeholder player built by Initialize, inserted in descending score
        /// order.
        /// </summary>
        private readonly Dictionary<FakeUserProfile, int> _fakePlayersRecords = new Dictionary<FakeUserProfile, int>();
        /// <summary>
        /// Resolves ids returned by the server to profiles; holds fake ids "fake0", "fake1"… plus
        /// Facebook friend ids, and all its keys are sent with the highscore request.
        /// </summary>
        private readonly Dictionary<string, IUserProfile> _leaderboardUsers = new Dictionary<string, IUserProfile>();
        /// <summary>
        /// One-based rank of the player row from the last rebuild or shift.
        /// </summary>
        private int _currentPlayerPosition;
        private IUserProfile _playerProfile;

        /// <summary>
        /// Set after friends are first added, so later logins do not add the same ids again, which
        /// Dictionary.Add would reject with an exception.
        /// </summary>
        private bool _areFriendsProcessed;
        
        public WorldName WorldName => _worldName;

        private void Awake()
        {
            _nativeLeaderboardsButton.gameObject.SetActive(true);
            _googlePlayGamesView.SetActive(true);
            _gameCenterView.SetActive(false);
            // The hardware back button takes the same path as the close button.
            _backButtonHandler.CloseMethod = () => OnCloseButtonClick(_closeButton);
        }

        private void OnEnable()
        {
            // Refresh from local data first, so the table is filled before any server response
            // arrives.
            UpdateRecords();
            if (GameSettings.Instance.IsConnectedToFacebook)
            {
                // Already connected: log in again without the button, which leads to a fresh
                // server request.
                SocialNetworksManager.Instance.Authenticate(SocialNetworkType.Facebook, OnLoggedInToFacebook);
            }
            else
            {
                _connectButton.Click += OnConnectButtonClick;
            }

            _closeButton.Click += OnCloseButtonClick;
            _nativeLeaderboardsButton.Click += NativeLeaderboardsButtonOnClick;
        }

        private void OnDisable()
        {
            _closeButton.Click -= OnCloseButtonClick;
            _connectButton.Click -= OnConnectButtonClick;
            _nativeLeaderboardsButton.Click -= NativeLeaderboardsButtonOnClick;
            // Hidden on disable; UpdateRecords shows it again on the next enable if Facebook is
            // still not connected.
            _connectButton.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // The handlers below unsubscribe themselves after firing once, so these removals only
            // cover requests still pending when the object is destroyed.
            _connectButton.Click -= OnConnectButtonClick;
            FacebookManager.FriendsLoaded -= OnFacebookFriendsLoaded;
            SingletonResourcesAsset<Client>.Instance.ReceivedHighscores -= OnReceivedHighscores;
            SingletonResourcesAsset<Client>.Instance.ReceivedSetHighscoreResponse -= OnReceivedSetHighscoreResponse;
        }

        private void NativeLeaderboardsButtonOnClick(ButtonComponent buttonComponent)
        {
            _nativeLeaderboards.Show();
        }

        /// <summary>
        /// Ranks a score among the placeholder scores; ties go to the player. Example with 500, 300
        /// and 100: 300 finds index 1 and gives rank 2, 50 finds nothing and gives 3 + 1 = 4, and
        /// 600 gives rank 1.
        /// </summary>
        public int GetLeaderboardRankIndex(int score)
        {
            var index = _fakePlayersRecords.Values.OrderByDescending(v => v).ToList().FindIndex(elem => elem <= score);
            return (index == -1 ? _fakePlayersRecords.Count : index) + 1;
        }

        public void Initialize()
        {
            // Includes inactive children, so every authored row becomes a placeholder player.
            var records = _recordsParent.transform.GetComponentsInChildren<LeaderboardRecord>(true);
            foreach (var record in records)
            {
                record.Initialize();
            }
            // Sorted so ids and dictionary insertion follow rank, with "fake0" the highest score.
            records = records.OrderByDescending(r => r.Score).ToArray();
            var fakePlayerId = 0;
            foreach (var record in records)
            {
                var fakePlayerProfile = new FakeUserProfile($"fake{fakePlayerId++}", record.Nickname, record.Avatar);
                _leaderboardUsers.Add(fakePlayerProfile.Id, fakePlayerProfile);
                _fakePlayersRecords.Add(fakePlayerProfile, record.Score);
                // The authored rows only supply data; visible rows are later instantiated from the
                // template.
                Destroy(record.gameObject);
            }

            var facebookData = GameSettings.Instance.FacebookPlayerData;
            // The player id is "Player" either way; it is replaced by the Facebook profile once
            // friends load.
            _playerProfile = facebookData == null
                ? new FakeUserProfile("Player", _defaultPlayerName, _defaultPlayerAvatar)
                : new FakeUserProfile("Player", facebookData.Nickname, facebookData.Avatar ?? _defaultPlayerAvatar);

            UpdateRecords();
        }

        public void Show(bool flag, bool showCloseButton = true)
        {
            // Activating the object runs OnEnable, which refreshes the rows and subscribes the
            // buttons.
            gameObject.SetActive(flag);
            _closeButton.gameObject.SetActive(showCloseButton);

            if (flag)
            {
                _windowAnimator.Play("Appear");
            }
        }

        private void OnCloseButtonClick(ButtonComponent buttonComponent)
        {
            Show(false);
            GameController.Instance.UIController.GameOverScreen.TryToActivate();
        }

        private void OnConnectButtonClick(ButtonComponent buttonComponent)
        {
            if (RuntimePermissionsHandler.IsPermissionGranted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
            {
                // Disabled until the login callback, so repeated taps do not start several logins.
                _connectButton.IsInteractable = false;
                SocialNetworksManager.Instance.Authenticate(SocialNetworkType.Facebook, OnLoggedInToFacebook);
            }
            else
            {
                GameController.Instance.UIController.PermissionsExplanationWindow.Display(flag =>
                {
                    if (flag)
                    {
                        // If the permission was asked before, is still denied and no explanation
                        // can be shown, it is not requested again; the app settings are opened
                        // instead.
                        if (GameData.Permissions.WasPermissionRequested(AndroidPermission.WRITE_EXTERNAL_STORAGE) &&
                            !RuntimePermissionsHandler.IsPermissionGranted(AndroidPermission.WRITE_EXTERNAL_STORAGE) &&
                            !RuntimePermissionsHandler.ShowPermissionsExplanation(AndroidPermission
                                .WRITE_EXTERNAL_STORAGE))
                        {
                            RuntimePermissionsHandler.ShowAppSettings();
                        }
                        else
                        {
                            RuntimePermissionsHandler.GrantPermission(AndroidPermission.WRITE_EXTERNAL_STORAGE,
                                (permission, result) =>
                                {
                                    // The login only starts once this permission is reported as
                                    // granted.
                                    if (permission == AndroidPermission.WRITE_EXTERNAL_STORAGE && result)
                                    {
                                        _connectButton.IsInteractable = false;
                                        SocialNetworksManager.Instance.Authenticate(SocialNetworkType.Facebook,
                                            OnLoggedInToFacebook);
                                    }
                                });
                        }
                    }
                });
            }
        }

        private void OnLoggedInToFacebook(bool flag)
        {
            if (flag)
            {
                _connectButton.Click -= OnConnectButtonClick;
                _connectButton.gameObject.SetActive(false);
                // Friends may still be loading after login, so processing waits for the
                // FriendsLoaded event.
                if (FacebookManager.Friends == null)
                {
                    FacebookManager.FriendsLoaded += OnFacebookFriendsLoaded;
                    return;
                }

                OnFacebookFriendsLoaded();
            }
            // Also runs after a failed login, letting the user retry.
            _connectButton.IsInteractable = true;
        }

        private void OnFacebookFriendsLoaded()
        {
            // Unsubscribes first, so the handler runs once per login.
            FacebookManager.FriendsLoaded -= OnFacebookFriendsLoaded;
            if (_areFriendsProcessed == false)
            {
                foreach (var friend in FacebookManager.Friends)
                {
                    _leaderboardUsers.Add(friend.Id, friend);
                }

                _playerProfile = FacebookManager.PlayerProfile;
            }

            _areFriendsProcessed = true;
            SingletonResourcesAsset<Client>.Instance.ReceivedHighscores += OnReceivedHighscores;
            SingletonResourcesAsset<Client>.Instance.ReceivedSetHighscoreResponse += OnReceivedSetHighscoreResponse;
            // Uploads the locally stored world highscore, then requests friends' scores. Both
            // responses arrive through the events subscribed above.
            SingletonResourcesAsset<Client>.Instance.SetHighscore(FacebookManager.PlayerProfile.Id, GameData.GetWorldHighscore(WorldName), WorldName);
            SingletonResourcesAsset<Client>.Instance.RequestHighscores(FacebookManager.PlayerProfile.Id, GameData.GetWorldHighscore(WorldName), _leaderboardUsers.Keys.ToList(), WorldName);
        }

        private void OnReceivedSetHighscoreResponse(SetHighscoreResponseModel response)
        {
            SingletonResourcesAsset<Client>.Instance.ReceivedSetHighscoreResponse -= OnReceivedSetHighscoreResponse;
            
            if (response == null)
            {
                return;
            }

            try
            {
                // The server names the world as a string. An unknown name makes Enum.Parse throw,
                // and the catch logs it and leaves the stored highscore unchanged.
                var world = (WorldName) Enum.Parse(typeof(WorldName), response.WorldName);
                GameData.SetWorldHighscore(world, response.SetValue);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        private void OnReceivedHighscores(GetFacebookFriendsHighscoresResponseModel response)
        {
            SingletonResourcesAsset<Client>.Instance.ReceivedHighscores -= OnReceivedHighscores;
            // A null response leaves the current rows in place and shows the connection problem
            // label.
            _connectionProblemLabel.gameObject.SetActive(response == null);
            if (response == null)
            {
                return;
            }

            ProcessRecords(response.FriendsHighscores, response.PlayerPosition, response.PlayerHighscore);
        }

        private LeaderboardRecord SetLeaderboardRecord(int position, IUserProfile userProfile, int highscore, bool isUserRecord)
        {
            LeaderboardRecord record;
            // Example with max 10: position 3 uses slot 2, and position 15 uses slot 10, the extra
            // slot below the top list.
            var index = position > _maxRecordsAmount ? _maxRecordsAmount : position - 1;
            if (_records.ContainsKey(index))
            {
                record = _records[index];
                // Reused rows may have been hidden by an earlier rebuild with fewer entries.
                record.gameObject.SetActive(true);
            }
            else
            {
                record = _records[index] = Instantiate(_template);
            }

            record.Id = userProfile.Id;
            record.Position = position;
            record.Nickname = userProfile.Username;
            record.Score = highscore;
            record.IsUserRecord = isUserRecord;
            if (userProfile is FakeUserProfile)
            {
                // Placeholder names are passed through translation; real profiles keep their
                // names.
                record.ApplyTranslation();
            }

            if (userProfile.Avatar == null)
            {
                // The avatar loads asynchronously; the callback writes to the row captured here.
                userProfile.LoadAvatar(() =>
                {
                    record.Avatar = userProfile.Avatar;
                });
            }
            else
            {
                record.Avatar = userProfile.Avatar;
            }
            
            // false keeps the row's local layout instead of preserving its world position.
            record.transform.SetParent(_recordsParent, false);
            // Sibling order follows the slot index, so rows appear in rank order.
            record.transform.SetSiblingIndex(index);

            return record;
        }
        
        private void ProcessRecords(ICollection<HighscoreTableRecord> records, int playerPosition, int playerHighscore)
        {
            _currentPlayerPosition = playerPosition;
            // Next one-based position to fill. The player's position is skipped so the player row
            // can take it after the loop.
            var counter = 1;
            foreach (var record in records)
            {
                if (counter > _maxRecordsAmount)
                {
                    break;
                }
                
                IUserProfile userProfile = null;
                if (_leaderboardUsers.ContainsKey(record.Id))
                {
                    userProfile = _leaderboardUsers[record.Id];
                }
                
                var highscore = record.Highscore;
                
                if (counter == playerPosition)
                {
                    counter++;
                }
                
                if (userProfile == null)
                {
                    Debug.LogError("Unable to get UserProfile for " + record.Id);
                    // An unknown id is skipped without advancing the counter, so the next record
                    // takes that position.
                    continue;
                }

                // Example with max 3 and the player at 2: friend A gets 1, the counter skips 2,
                // friend B gets 3, and the loop stops at 4.
                SetLeaderboardRecord(counter++, userProfile, highscore, false);
            }

            SetLeaderboardRecord(playerPosition, _playerProfile, playerHighscore, true);

            // Rows beyond the records plus the player row belong to an earlier, longer table and
            // are hidden.
            if (records.Count + 1 < _records.Count)
            {
                counter = records.Count + 1;
                do
                {
                    _records[counter++].gameObject.SetActive(false);
                } while (counter < _records.Count);
            }
        }
                
        private void UpdateRecords()
        {
            _connectionProblemLabel.gameObject.SetActive(false);
            _connectButton.gameObject.SetActive(!GameSettings.Instance.IsConnectedToFacebook);
            _connectButton.IsInteractable = true;

            var playerHighscore = GameData.GetWorldHighscore(WorldName);

            // Fewer slots than placeholders means no table has been built yet, so it is built from
            // the placeholder scores.
            if (_records.Count < _fakePlayersRecords.Count)
            {
                // First placeholder score not above the player's score gives the player's rank; if
                // none qualifies, the player ranks last, at count + 1.
                var index = _fakePlayersRecords.Values.ToList().FindIndex(elem => elem <= playerHighscore) + 1;
                index = index > 0 ? index : _fakePlayersRecords.Count + 1;

                ProcessRecords(_fakePlayersRecords.Select(pair => new HighscoreTableRecord
                {
                    Id = pair.Key.Id,
                    Highscore = pair.Value
                }).ToList(), index, playerHighscore);
                return;
            }
            
            // When the player is inside the top list, the rank is recomputed against the shown
            // rows, and rows are shifted when it changes.
            if (_currentPlayerPosition <= _maxRecordsAmount)
            {
                var index = _records.OrderBy(pair => pair.Key).ToList().FindIndex(pair => pair.Value.Score <= playerHighscore) + 1;
                index = index > 0 ? index : _records.Count + 1;

                if (index != _currentPlayerPosition)
                {
                    // Moves each row down one slot, from the old player slot up to the new rank.
                    // Example: from position 5 to 2, slots 4, 3 and 2 copy from slots 3, 2 and 1,
                    // and slot 1 then takes the player.
                    for (var i = _currentPlayerPosition - 1; i >= index; i--)
                    {
                        _records[i].Nickname = _records[i - 1].Nickname;
                        _records[i].Score = _records[i - 1].Score;
                        _records[i].Position = i + 1;
                        _records[i].Avatar = _records[i - 1].Avatar;
                        _records[i].IsUserRecord = _records[i - 1].IsUserRecord;
                    }
                    
                    _currentPlayerPosition = index;
                }
            }

            // Outside the top list the player stays in the extra slot, and only the score is
            // rewritten.
            SetLeaderboardRecord(_currentPlayerPosition, _playerProfile, playerHighscore, true);
        }
    }
}
