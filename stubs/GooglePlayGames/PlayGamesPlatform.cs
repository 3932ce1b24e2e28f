// Stand-in for Play Games (Google Play Games plugin for Unity): a sign-in service kept in memory. A silent
// sign-in succeeds only after the player has signed in interactively (until sign-out); the player's name
// comes from GAME_PLAYER_NAME. Achievement progress and leaderboard scores are kept as reported.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private class Score : IScore
        {
            public string leaderboardID;
            public string userID { get; set; }
            public long value { get; set; }
            public DateTime date;
        }

        private class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
        }

        private class UserProfile : IUserProfile
        {
            public string userName { get; set; }
            public string id { get; set; }
        }

        private static PlayGamesPlatform sInstance = null;

        private readonly PlayGamesLocalUser mLocalUser;
        // the signed-in player; a silent sign-in keeps it, so it succeeds only after an interactive one
        private string mPlayerId;
        // player id -> name, of the players who have signed in
        private readonly Dictionary<string, string> mPlayers = new Dictionary<string, string>();
        // player id -> (achievement id -> percent)
        private readonly Dictionary<string, Dictionary<string, double>> mAchievements = new Dictionary<string, Dictionary<string, double>>();
        private readonly List<Score> mScores = new List<Score>();

        private PlayGamesPlatform()
        {
            mLocalUser = new PlayGamesLocalUser(this);
        }

        public static PlayGamesPlatform Instance { get { return sInstance; } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            // The configuration is ignored here, whereas the plugin builds its client from it.
            sInstance = new PlayGamesPlatform();
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }

        internal bool IsAuthenticated() { return mPlayerId != null; }

        internal string PlayerId { get { return mPlayerId ?? ""; } }

        public ILocalUser localUser { get { return mLocalUser; } }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (!silent) {
                string name = Environment.GetEnvironmentVariable("GAME_PLAYER_NAME");
                if (string.IsNullOrEmpty(name)) {
                    name = "Player";
                }
                mPlayerId = "g:" + name;
                mPlayers[mPlayerId] = name;
            }
            Debug.Log("Play Games: " + (IsAuthenticated() ? "signed in as " + GetUserDisplayName() : "not signed in"));
            callback(IsAuthenticated());
        }

        public void SignOut()
        {
            mPlayerId = null;
            Debug.Log("Play Games: signed out");
        }

        public string GetUserDisplayName()
        {
            return IsAuthenticated() ? mPlayers[mPlayerId] : "";
        }

        public string GetUserImageUrl()
        {
            // This is always null here, while the plugin gives the signed-in player's avatar image
            // URL when there is one.
            return null;
        }

        private Dictionary<string, double> PlayerAchievements()
        {
            Dictionary<string, double> achievements;
            if (!mAchievements.TryGetValue(mPlayerId, out achievements)) {
                achievements = new Dictionary<string, double>();
                mAchievements[mPlayerId] = achievements;
            }
            return achievements;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!IsAuthenticated()) {
                callback(false);
                return;
            }
            Dictionary<string, double> achievements = PlayerAchievements();
            double old;
            achievements.TryGetValue(achievementID, out old);
            achievements[achievementID] = Math.Min(100.0, Math.Max(old, progress));
            callback(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (!IsAuthenticated()) {
                callback(new IAchievement[0]);
                return;
            }
            callback(PlayerAchievements().Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray());
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!IsAuthenticated()) {
                callback(false);
                return;
            }
            mScores.Add(new Score { leaderboardID = board, userID = mPlayerId, value = score, date = DateTime.Now });
            callback(true);
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new PlayGamesLeaderboard(this);
        }

        // Each player's best score on the board, lowest first (the game's boards hold times). There are
        // no friends here: the friends scope holds the local player alone.
        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            if (!IsAuthenticated()) {
                callback(false);
                return;
            }
            IEnumerable<Score> best = mScores
                .Where(s => s.leaderboardID == board.id && (board.userScope == UserScope.Global || s.userID == mPlayerId))
                .GroupBy(s => s.userID)
                .Select(g => g.OrderBy(s => s.value).First())
                .OrderBy(s => s.value).ThenBy(s => s.date);
            ((PlayGamesLeaderboard)board).SetScores(best.Skip(board.range.from - 1).Take(board.range.count).ToArray());
            callback(true);
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            if (!IsAuthenticated()) {
                callback(new IUserProfile[0]);
                return;
            }
            callback(userIDs.Where(mPlayers.ContainsKey).Select(id => (IUserProfile)new UserProfile { id = id, userName = mPlayers[id] }).ToArray());
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            if (!IsAuthenticated()) {
                callback(UIStatus.NotAuthorized);
                return;
            }
            // The achievements are only written to the log; the plugin opens the Play Games
            // achievements screen.
            Debug.Log("Play Games achievements: " + string.Join(", ", PlayerAchievements().Select(a => a.Key + " " + a.Value.ToString("0.#") + "%").ToArray()));
            callback(UIStatus.Valid);
        }

        public void ShowLeaderboardUI(string leaderboardId, Action<UIStatus> callback)
        {
            if (!IsAuthenticated()) {
                callback(UIStatus.NotAuthorized);
                return;
            }
            // The board is only named in the log; the plugin opens the Play Games leaderboard
            // screen.
            Debug.Log("Play Games leaderboard: " + (leaderboardId ?? "all"));
            callback(UIStatus.Valid);
        }
    }
}
