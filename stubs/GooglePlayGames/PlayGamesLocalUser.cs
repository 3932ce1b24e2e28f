// Stand-in for Play Games (Google Play Games plugin for Unity): the signed-in player as the engine's local user.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform mPlatform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            mPlatform = platform;
        }

        public bool authenticated { get { return mPlatform.IsAuthenticated(); } }

        public string userName { get { return mPlatform.GetUserDisplayName(); } }

        public string id { get { return mPlatform.PlayerId; } }

        public void Authenticate(Action<bool> callback)
        {
            mPlatform.Authenticate(callback, false);
        }
    }
}
