public enum GKLeaderboardTimeScope
{
    Today,
    Week,
    AllTime,
}
