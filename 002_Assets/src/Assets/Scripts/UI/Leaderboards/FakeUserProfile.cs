/*
 * An IUserProfile whose id and avatar are fixed by the constructor, while Username can still be
 * set afterwards.
 */
using System;
using Assets.Scripts.Services.Facebook;
using UnityEngine;

namespace Assets.Scripts.UI.Leaderboards
{
    public class FakeUserProfile : IUserProfile
    {
        private readonly string  _id;
        private readonly Sprite _avatar;

        public FakeUserProfile(string id, string username, Sprite avatar)
        {
            _id       = id;
            Username  = username;
            _avatar   = avatar;
        }

        public string Id => _id;

        public string Username { get; set; }

        public Sprite Avatar => _avatar;

        /// <summary>
        /// Does nothing and never invokes the callback; the avatar is already supplied at
        /// construction.
        /// </summary>
        void IUserProfile.LoadAvatar(Action action)
        {
        }
    }
}
