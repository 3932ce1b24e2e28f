// Stand-in for Play Games (Google Play Games plugin for Unity): a leaderboard query, loaded by the platform.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// A leaderboard query, range 1 to 10 at first, that LoadScores hands to the platform;
    /// SetScores replaces scores.
    /// </summary>
    public class PlayGamesLeaderboard : ILeaderboard
    {
        private readonly PlayGamesPlatform mPlatform;
        private IScore[] mScores = new IScore[0];

        internal PlayGamesLeaderboard(PlayGamesPlatform platform)
        {
            mPlatform = platform;
            range = new Range(1, 10);
        }

        public string id { get; set; }
        public UserScope userScope { get; set; }
        public TimeScope timeScope { get; set; }
        public Range range { get; set; }
        public IScore[] scores { get { return mScores; } }

        internal void SetScores(IScore[] scores)
        {
            mScores = scores;
        }

        public void LoadScores(System.Action<bool> callback)
        {
            mPlatform.LoadScores(this, callback);
        }
    }
}
