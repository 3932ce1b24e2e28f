/// <summary>
/// One leaderboard entry; value is the time in milliseconds.
/// </summary>
public class LeaderboardScore
{
    public class Player
    {
        public string displayName;
    }

    public Player player;
    public long value;
}
