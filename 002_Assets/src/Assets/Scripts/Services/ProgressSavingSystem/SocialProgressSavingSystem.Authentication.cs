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

        /// <summary>
        /// Answers true at once when the player is signed in to the platform, otherwise asks the platform to sign him in
        /// and answers what it says (<paramref name="signInAnswered"/> hears it first).
        /// </summary>
        public static void Authenticate(Action<bool> callback, Action<bool> signInAnswered = null)
        {
            if (Social.localUser.authenticated)
            {
                callback.SafeInvoke(true);
            }
            else
            {
                Social.localUser.Authenticate(signInAnswered + callback);
            }
        }
    }
}
