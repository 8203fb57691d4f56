/*
 * Takes the user id and name from Unity's Social local user, giving null for both when there is
 * none.
 */
using UnityEngine;

namespace Assets.Scripts.Services.ProgressSavingSystem
{
    public partial class SocialProgressSavingSystem : ProgressSavingSystem
    {
        public override string UserId => Social.localUser != null ? Social.localUser.id : null;
        public override string Username => Social.localUser != null ? Social.localUser.userName : null;
    }
}
