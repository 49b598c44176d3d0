/*
 * Achievement calls: unlock by id, report progress as steps of a total, and show the list.
 */
namespace FenbeTec
{
    public interface IAchievements
    {
        void UnlockAchievement(string achievementId);
        void UpdateAchievementProgress(string achievementId, int steps, int totalSteps);
        void ShowAchievements();
    }
}
