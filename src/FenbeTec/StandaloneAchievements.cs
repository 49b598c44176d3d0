/*
 * Satisfies the PlatformAchievements contract with methods that only log warnings, so achievement
 * calls run harmlessly where no platform service exists.
 */
using UnityEngine;
using UnityEngine.UI;
namespace FenbeTec
{
    //This is just a mockup implementation to enable multi-platform build in Standalone Unity platform
    public class StandaloneAchievements : PlatformAchievements
    {
        public StandaloneAchievements()
        {
          
        }

        /// <summary>
        /// All arguments are ignored and nothing is stored, so progress reported here is discarded.
        /// </summary>
        public override void UpdateAchievementProgress(string achievementId, int steps, int totalSteps)
        {
            Debug.LogWarning("UpdateAchievementProgress not implemented");
            
        }

        public override void ShowAchievements()
        {
            Debug.LogWarning("ShowAchievements not implemented");
        }

        public override void UnlockAchievement(string achievementId)
        {
            Debug.LogWarning("UnlockAchievement not implemented");
        }
    }
}
