/*
 * Posts JSON requests to the configured server and hands each response back on Unity's main thread
 * through ThreadRouter. Highscore calls report through events, while progress and version calls
 * take a callback. Each request leads to one routed callback carrying either the deserialized
 * response or null after an HTTP error, an exception or a timeout, with the failure logged.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services.ProgressSavingSystem;
using Newtonsoft.Json;
using ServerSharedCode.Highscores;
using ServerSharedCode.ProgressSaving;
using ServerSharedCode.Tracking;
using UnityEngine;

namespace Assets.Scripts.Services.ServerAPI
{
    public class Client : SingletonResourcesAsset<Client>
    {
        /// <summary>
        /// Sent with every version check to name the store.
        /// </summary>
        private const string StoreName = "GooglePlay";
        /// <summary>
        /// One client is shared by all requests; a request that runs past 15 seconds throws and is
        /// handled as a failure.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        [SerializeField]
        private string _serverUrl;
        /// <summary>
        /// Found or created on the first Post and reused afterwards.
        /// </summary>
        private ThreadRouter _threadRouter;

        public event Action<SetHighscoreResponseModel> ReceivedSetHighscoreResponse;
        public event Action<GetFacebookFriendsHighscoresResponseModel> ReceivedHighscores;

        public void SetHighscore(string id, int highscore, WorldName worldName)
        {
            Post<SetHighscoreResponseModel>("Highscores/SetHighscore",
                new SetHighscoreRequestModel { Id = id, Highscore = highscore, WorldName = worldName.ToString() },
                response => ReceivedSetHighscoreResponse.SafeInvoke(response));
        }

        public void RequestHighscores(string id, int highscore, List<string> friendsIds, WorldName worldName)
        {
            Post<GetFacebookFriendsHighscoresResponseModel>("Highscores/GetFacebookFriendsHighscores",
                new GetFacebookFriendsHighscoresRequestModel { Id = id, Highscore = highscore, FriendsIds = friendsIds, WorldName = worldName.ToString() },
                response => ReceivedHighscores.SafeInvoke(response));
        }

        public void SaveGameProgress(string userId, GameProgress progress, Action<SetGameProgressResponseModel> callback)
        {
            // Progress is sent as the bytes from ToByteArray, which Json.NET writes as a base64
            // string.
            Post("ProgressSaving/SetGameProgress", new SetGameProgressRequestModel { Id = userId, GameProgress = progress.ToByteArray() }, callback);
        }

        public void LoadGameProgress(string userId, Action<GetGameProgressResponseModel> callback)
        {
            Post("ProgressSaving/GetGameProgress", new GetGameProgressRequestModel { Id = userId }, callback);
        }

        public void CheckVersion(string gameVersion, Action<CheckVersionResponseModel> callback)
        {
            Post("Tracking/CheckVersion", new CheckVersionRequestModel { StoreName = StoreName, GameVersion = gameVersion }, callback);
        }

        /// <summary>
        /// async void returns nothing to wait on, so the callback is the only result; any exception
        /// inside the request is caught and turned into a null response.
        /// </summary>
        private async void Post<TResponse>(string route, object request, Action<TResponse> callback) where TResponse : class
        {
            // This lookup runs before the first await, still on the calling thread, where Unity
            // object calls such as FindObjectOfType are allowed.
            if (_threadRouter == null)
            {
                _threadRouter = FindObjectOfType<ThreadRouter>();
                if (_threadRouter == null)
                {
                    _threadRouter = new GameObject("ThreadRouter").AddComponent<ThreadRouter>();
                    // Kept across scene loads so that later responses still have a router.
                    DontDestroyOnLoad(_threadRouter.gameObject);
                }
            }

            TResponse response = null;
            string error = null;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                // TrimEnd avoids a double slash: a server URL ending in "/" plus
                // "Tracking/CheckVersion" still yields one "/" between them. ConfigureAwait(false)
                // lets the rest run off the main thread, which is why the callback is routed
                // below.
                using (var message = await HttpClient.PostAsync(_serverUrl.TrimEnd('/') + "/" + route, content).ConfigureAwait(false))
                {
                    if (message.IsSuccessStatusCode)
                    {
                        response = JsonConvert.DeserializeObject<TResponse>(await message.Content.ReadAsStringAsync().ConfigureAwait(false));
                    }
                    else
                    {
                        // For example, a 404 response gives "404 Not Found".
                        error = (int) message.StatusCode + " " + message.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }

            // The callback runs even on failure, with a null response.
            ThreadRouter.RouteCallbackToUnityThread(() =>
            {
                if (error != null)
                {
                    Debug.LogWarning(route + " failed: " + error);
                }
                callback.SafeInvoke(response);
            });
        }
    }
}
