/*
 * Saves and loads a user's game progress through the server client, first asking the subclass
 * whether the user is authenticated. An unauthenticated call reports failure at once. Save and
 * Load each keep their in-flight response handler in a field, and the handler returns early when
 * that field is null, which lets Abort cancel delivery of pending results. Load turns the returned
 * bytes into a GameProgress, and subclasses supply the user id sent with each request.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services.ServerAPI;
using ServerSharedCode.ProgressSaving;
using UnityEngine;

namespace Assets.Scripts.Services.ProgressSavingSystem
{
    public abstract class ProgressSavingSystem
    {
        /// <summary>
        /// Set while a save request is pending and cleared when its response is handled or by
        /// Abort.
        /// </summary>
        private Action<SetGameProgressResponseModel> _saveGameProgressCallback;
        private Action<GetGameProgressResponseModel> _loadGameProgressCallback;

        public abstract string UserId { get; }
        public abstract string Username { get; }

        protected abstract void CheckAuthentication(Action<bool> callback);

        public void Save(GameProgress cloudGameProgress, Action<bool> callback)
        {
            CheckAuthentication(result =>
            {
                if (result)
                {
                    if (_saveGameProgressCallback != null)
                        Debug.LogError("SaveGameProgress is still in use!");

                    // The handler clears the field before notifying, so a repeated delivery is
                    // ignored; success needs a non-null response that reports IsSucceeded.
                    _saveGameProgressCallback = response =>
                    {
                        if (_saveGameProgressCallback == null)
                            return;

                        _saveGameProgressCallback = null;
                        callback.SafeInvoke(response != null && response.IsSucceeded);
                    };

                    Client.Instance.SaveGameProgress(UserId, cloudGameProgress, _saveGameProgressCallback);
                }
                else
                {
                    callback.SafeInvoke(false);
                }
            });
        }

        public void Load(Action<bool, GameProgress> callback)
        {
            CheckAuthentication(result =>
            {
                if (result)
                {
                    if (_loadGameProgressCallback != null)
                        Debug.LogError("LoadGameProgress is still in use!");

                    _loadGameProgressCallback = response =>
                    {
                        if (_loadGameProgressCallback == null)
                            return;

                        _loadGameProgressCallback = null;

                        if (response == null)
                        {
                            callback.SafeInvoke(false, null);
                        }
                        else
                        {
                            // Missing or zero-length bytes count as a successful load of empty
                            // progress, such as for a user with nothing saved yet.
                            if (response.GameProgress == null || response.GameProgress.Length == 0)
                            {
                                callback.SafeInvoke(true, GameProgress.Empty);
                            }
                            else
                            {
                                GameProgress gp = GameProgress.FromByteArray(response.GameProgress);
                                // Success is reported only when deserialization yields an object.
                                callback.SafeInvoke(gp != null, gp);
                            }
                        }
                    };
                    Client.Instance.LoadGameProgress(UserId, _loadGameProgressCallback);
                }
                else
                {
                    callback.SafeInvoke(false, null);
                }
            });
        }

        /// <summary>
        /// After this, any later server response returns without calling the caller's callback.
        /// </summary>
        public void Abort()
        {
            _saveGameProgressCallback = null;
            _loadGameProgressCallback = null;
        }
    }
}
