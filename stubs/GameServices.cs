// Stand-in for the game-services plug-in (SA_Singleton, UM_GameServiceManager): no sign-in; achievements
// and leaderboards are kept in memory for the run.
using System;
using System.Collections.Generic;

public class SA_Singleton<T> where T : new()
{
    public static T Instance { get; set; } = new T();
}

public class UM_GameServiceManager
{
    readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
    readonly Dictionary<string, long> scores = new Dictionary<string, long>();

    /// <summary>Progress is a percentage, at most 100.</summary>
    public void IncrementAchievement(string id, float percentages) => achievements[id] = Math.Min(100, GetAchievementProgress(id) + percentages);

    public float GetAchievementProgress(string id) => achievements.TryGetValue(id, out float p) ? p : 0;

    /// <summary>Each leaderboard keeps its best score.</summary>
    public void SubmitScore(string leaderboardId, long score) => scores[leaderboardId] = Math.Max(score, GetScore(leaderboardId));

    public long GetScore(string leaderboardId) => scores.TryGetValue(leaderboardId, out long s) ? s : 0;
}
