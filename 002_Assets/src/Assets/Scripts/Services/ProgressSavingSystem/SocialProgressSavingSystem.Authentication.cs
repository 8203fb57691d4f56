/*
 * Signs in the Unity Social local user, or calls back true at once when already signed in; the
 * base authentication check routes here.
 */
using System;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Services.ProgressSavingSystem
{
    public partial class SocialProgressSavingSystem
    {
        protected override void CheckAuthentication(Action<bool> callback)
        {
            Authenticate(callback);
        }

        public static void Authenticate(Action<bool> callback, Action<bool> signInAnswered = null)
        {
            if (Social.localUser.authenticated)
            {
                callback.SafeInvoke(true);
            }
            else
            {
                // The combined delegate calls signInAnswered first and then callback; a null
                // signInAnswered leaves only callback.
                Social.localUser.Authenticate(signInAnswered + callback);
            }
        }
    }
}
