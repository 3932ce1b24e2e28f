// Stand-in for Unity's engine: a leaderboard query (which scores to load) and the scores it loaded.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope
    {
        Global,
        FriendsOnly,
    }

    public enum TimeScope
    {
        AllTime = 2,
    }

    // Ranks from `from` (1 is the top), `count` of them.
    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        TimeScope timeScope { get; set; }
        Range range { get; set; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }
}
