// Stands in for the iOS Game Center plug-in: keeps each achievement's last percent.
using System.Collections.Generic;
using UnityEngine;

public static class GameCenterManager
{
    public static Dictionary<string, float> achievements = new Dictionary<string, float>();

    public static void SubmitAchievement(float percentComplete, string achievementId)
    {
        achievements[achievementId] = percentComplete;
    }

    public static void ShowAchievements()
    {
        foreach (KeyValuePair<string, float> a in achievements)
            Debug.Log("Achievement " + a.Key + ": " + a.Value + "%");
    }
}
