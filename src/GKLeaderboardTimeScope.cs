/// <summary>
/// The time span of a leaderboard query, with the social platform's value for it.
/// </summary>
public enum GKLeaderboardTimeScope
{
    AllTime = (int)UnityEngine.SocialPlatforms.TimeScope.AllTime,
}
