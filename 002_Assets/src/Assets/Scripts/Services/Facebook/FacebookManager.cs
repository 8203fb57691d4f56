/*
 * Wraps the Facebook SDK. Constructing an instance initializes the SDK if needed. LogIn asks for
 * profile and friend permissions, then fetches the player's id and name, and the friend list is
 * requested after that succeeds. Results live in static properties shared by all instances, and
 * FriendsLoaded fires once the friend list is set. FacebookUserProfile reads id and name from a
 * Graph response dictionary and loads an avatar on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using Facebook.Unity;
using UnityEngine;

namespace Assets.Scripts.Services.Facebook
{
    public class FacebookManager
    {
        private static readonly string[] ReadPermissions = { "public_profile", "user_friends" };

        public static event Action FriendsLoaded;

        public static bool IsLoggedIn
        {
            // PlayerProfile must be set as well, so an SDK session counts only after LogIn has
            // fetched /me.
            get { return FB.IsInitialized && FB.IsLoggedIn && PlayerProfile != null; }
        }

        public static IUserProfile PlayerProfile { get; private set; }

        public static IEnumerable<IUserProfile> Friends { get; private set; }

        public FacebookManager()
        {
            if (!FB.IsInitialized)
            {
                // FB.ActivateApp is passed as the init callback, so it runs once the SDK is ready.
                FB.Init(FB.ActivateApp);
            }
        }

        public void LogIn(Action<bool> callback)
        {
            // When already logged in, success is reported at once, with no new request and no
            // friend reload.
            if (IsLoggedIn)
            {
                callback.SafeInvoke(true);
                return;
            }

            FB.LogInWithReadPermissions(ReadPermissions, loginResult =>
            {
                // A cancel with no error still counts as failure, and the logged error is empty in
                // that case.
                if (!string.IsNullOrEmpty(loginResult.Error) || loginResult.Cancelled)
                {
                    Debug.LogWarning("Facebook login failed: " + loginResult.Error);
                    callback.SafeInvoke(false);
                    return;
                }

                FB.API("/me?fields=id,name", HttpMethod.GET, meResult =>
                {
                    if (!string.IsNullOrEmpty(meResult.Error))
                    {
                        callback.SafeInvoke(false);
                        return;
                    }

                    // The callback runs before friends are requested, so Friends may still be null
                    // or out of date when it reports true.
                    PlayerProfile = new FacebookUserProfile(meResult.ResultDictionary);
                    callback.SafeInvoke(true);
                    LoadFriends();
                });
            });
        }

        private static void LoadFriends()
        {
            FB.API("/me/friends?fields=id,name", HttpMethod.GET, friendsResult =>
            {
                if (!string.IsNullOrEmpty(friendsResult.Error))
                {
                    Debug.LogWarning("Facebook friends are not loaded: " + friendsResult.Error);
                }

                // On error Friends becomes an empty list rather than null, and FriendsLoaded still
                // fires, so listeners hear once per request either way. Each entry under "data" is
                // read as a dictionary holding id and name.
                Friends = string.IsNullOrEmpty(friendsResult.Error)
                    ? ((IEnumerable<object>) friendsResult.ResultDictionary["data"])
                        .Select(friend => (IUserProfile) new FacebookUserProfile((IDictionary<string, object>) friend))
                        .ToList()
                    : new List<IUserProfile>();
                FriendsLoaded.SafeInvoke();
            });
        }

        public void LogAppEvent(string name)
        {
            FB.LogAppEvent(name);
        }

        private class FacebookUserProfile : IUserProfile
        {
            public FacebookUserProfile(IDictionary<string, object> data)
            {
                Id = (string) data["id"];
                Username = (string) data["name"];
            }

            public string Id { get; private set; }

            public string Username { get; private set; }

            public Sprite Avatar { get; private set; }

            public void LoadAvatar(Action onLoaded)
            {
                FB.API("/" + Id + "/picture?type=square", HttpMethod.GET, result =>
                {
                    // With no texture returned, Avatar keeps its previous value, and onLoaded runs
                    // either way.
                    if (result.Texture != null)
                    {
                        Avatar = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f));
                    }
                    onLoaded.SafeInvoke();
                });
            }
        }
    }
}
