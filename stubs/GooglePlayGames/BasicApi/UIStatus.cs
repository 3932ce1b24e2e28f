// Stand-in for Play Games (Google Play Games plugin for Unity): how a Play Games screen ended.
namespace GooglePlayGames.BasicApi
{
    public enum UIStatus
    {
        Valid = 1,
        NotAuthorized = -3,
    }
}
