using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Progress (0 to 1) per achievement, with the part the social platform already has; ReportAll
/// sends only what changed since.
/// </summary>
public static class Achievements
{
    private static float[] progress = new float[Enum.GetValues(typeof(AchievmentId)).Length];
    private static float[] reported = new float[progress.Length];

    public static void SetProgress(AchievmentId id, float value)
    {
        progress[(int)id] = value;
    }

    public static float GetProgress(AchievmentId id)
    {
        return progress[(int)id];
    }

    public static void ReportAll()
    {
        for (int i = 0; i < progress.Length; ++i) {
            if (progress[i] == reported[i]) {
                continue;
            }
            int index = i;
            float value = progress[i];
            // The platform takes a percentage.
            Social.ReportProgress(((AchievmentId)i).ToString(), value * 100.0, (success) => {
                if (success) {
                    reported[index] = value;
                }
            });
        }
    }

    // After sign-in: take up the progress the platform holds.
    public static void Refresh()
    {
        Social.LoadAchievements((IAchievement[] achievements) => {
            Array.Clear(reported, 0, reported.Length);
            foreach (IAchievement achievement in achievements) {
                AchievmentId id;
                if (!Enum.TryParse(achievement.id, out id)) {
                    continue;
                }
                float value = (float)(achievement.percentCompleted / 100.0);
                reported[(int)id] = value;
                progress[(int)id] = Mathf.Max(progress[(int)id], value);
            }
        });
    }
}
