/*
 * Reports level times to the social platform and reads them back. GetScores loads one page of a
 * level's board, then looks up the players' names in a second request before it hands
 * LeaderboardScore entries to the callback.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// One leaderboard per level (LevelData.gpgLeaderboardIds); times are kept in milliseconds.
/// </summary>
public static class Leaderboards
{
    public static void ReportTime(int level, float time, bool firstTime, System.Action<bool> callback)
    {
        // Seconds become rounded milliseconds, so a time of 12.3456 s is reported as 12346.
        Social.ReportScore((long)System.Math.Round(time * 1000.0), LevelData.gpgLeaderboardIds[level], callback);
    }

    public static void GetScores(int level, bool friendsOnly, GKLeaderboardTimeScope timeScope, int start, int count, System.Action<LeaderboardScore[]> callback)
    {
        ILeaderboard board = Social.CreateLeaderboard();
        board.id = LevelData.gpgLeaderboardIds[level];
        board.userScope = friendsOnly ? UserScope.FriendsOnly : UserScope.Global;
        // The cast keeps the numeric value, so each GKLeaderboardTimeScope member maps to the
        // TimeScope member with the same number.
        board.timeScope = (TimeScope)timeScope;
        // Ranges count from rank 1.
        board.range = new Range(start + 1, count);
        board.LoadScores((success) => {
            IScore[] scores = board.scores;
            string[] userIds = new string[scores.Length];
            for (int i = 0; i < scores.Length; ++i) {
                userIds[i] = scores[i].userID;
            }
            Social.LoadUsers(userIds, (IUserProfile[] users) => {
                Dictionary<string, string> names = new Dictionary<string, string>();
                foreach (IUserProfile user in users) {
                    names[user.id] = user.userName;
                }
                LeaderboardScore[] result = new LeaderboardScore[scores.Length];
                for (int i = 0; i < scores.Length; ++i) {
                    string name;
                    // A score whose user is missing from the loaded profiles keeps a null display
                    // name.
                    names.TryGetValue(scores[i].userID, out name);
                    result[i] = new LeaderboardScore();
                    result[i].player = new LeaderboardScore.Player();
                    result[i].player.displayName = name;
                    result[i].value = scores[i].value;
                }
                callback(result);
            });
        });
    }

    public static void Show(int level)
    {
        // A negative level passes no id to the Play Games UI.
        string id = (level >= 0) ? LevelData.gpgLeaderboardIds[level] : null;
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(id, (GooglePlayGames.BasicApi.UIStatus status) => {
            // A NotAuthorized answer signs the player out through Global.
            if (status == GooglePlayGames.BasicApi.UIStatus.NotAuthorized) {
                Global.SignOut();
            }
        });
    }
}
