/*
 * Declares the achievement operations that each platform-specific achievements component must
 * supply as a MonoBehaviour implementing IAchievements.
 */
using UnityEngine;

namespace FenbeTec
{
    public abstract class PlatformAchievements : MonoBehaviour, IAchievements
    {
      
        public abstract void UnlockAchievement(string achievementId);
        public abstract void UpdateAchievementProgress(string achievementId,int steps, int totalSteps);
        public abstract  void ShowAchievements();

    }

}
