// Stand-in for Unity's engine: an achievement's progress as the social platform holds it.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }
}
