/*
 * Describes a player profile with an id, a name, an avatar sprite, and a LoadAvatar call that
 * takes a completion callback.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Services.Facebook
{
    public interface IUserProfile
    {
        string Id { get; }
        string Username { get; }
        Sprite Avatar { get; }
        void LoadAvatar(Action onLoaded);
    }
}
