/*
 * Initializes every story level button once the user is loaded. When the static
 * forceToLoadStoryMode flag is set, it also opens the story panel and starts the next unplayed
 * level directly. The flag is then cleared, so the forced launch happens once.
 */
using UnityEngine;

public class StorymodeManager : MonoBehaviour 
{

    public static bool forceToLoadStoryMode = false;

    //this collection stores each story button set of assets and settings...
    public StorymodeButton[] storyLevels;
    
	[System.Serializable()]
    public class StoryClass
    {
        public GameManager.GameDifficulies difficulty;
        public int storyId = 1;
        public int songId = 1;
        public int enemyId = 1;
    }

    public void Initialize()
    {
        if(!UserManager.isInitialized)
        {
			// Returning here leaves forceToLoadStoryMode set, so a later call after the user is
			// loaded can still do the forced launch.
			return;
		}
		
		foreach(StorymodeButton storyLevel in storyLevels)
		{
			storyLevel.Initialize();
        }
        
        //forces to load storymode if came from notification...
        if(forceToLoadStoryMode)
        {
            Debug.Log("Try to relaunch game on story mode: "+UserManager.user.storyModeProgress);
            MenuManager._main.menuUiController.Open_PanelStoryMode();
            foreach(StorymodeButton storyLevel in storyLevels)
		    {
                // The next level is the one whose id is one past the saved progress. If no level
                // matches, no game starts, but the flag is still cleared below.
                if (storyLevel.story.storyId == (UserManager.user.storyModeProgress + 1))
                {
                    Debug.Log("Level founded!");
                    
                    GameManager.storyIn = storyLevel.story;
                    GameManager.gameDifficulty = storyLevel.story.difficulty;
                    Menu_MusicSelection.currentSong = storyLevel.story.songId;
                    GameManager.storyModeEnabled = true;
                    
                    LobbyController.CheckIfSondExistOrDownload();
                    MenuManager._main.StartGame(false);
                }
            }
        }

        forceToLoadStoryMode = false;
	}
}
