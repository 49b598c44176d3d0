/*
 * Converts achievement step counts to a percentage and submits it to GameCenterManager. Progress
 * is capped at 100, and unlocking submits 100 directly.
 */
using UnityEngine;

namespace FenbeTec
{
    public class NativeGameCenterAchievements : PlatformAchievements
    {
        public NativeGameCenterAchievements()
        {

        }
        public override void UpdateAchievementProgress (string achievementId, int currentSteps, int totalSteps)
        {
            // Converts steps to a percentage; for example, 3 of 12 steps gives (100 / 12) * 3 =
            // 25.
            float finalSteps = (100f / totalSteps) * currentSteps;
            if (finalSteps > 100)
            {
                Debug.Log("the steps can´t be more than the totalSteps. Reducing to the max");
                finalSteps = 100;
            }
           
            GameCenterManager.SubmitAchievement(finalSteps, achievementId);
        }

        public override void ShowAchievements ()
        {
            
            GameCenterManager.ShowAchievements ();
        }

        public override void UnlockAchievement (string achievementId)
        {
            // 100 is the full percentage, the same ceiling the clamp in UpdateAchievementProgress
            // enforces.
            GameCenterManager.SubmitAchievement (100, achievementId);
        }
    }
}
