/*
 * Sets up one story level button from the user's saved progress. It marks the level locked,
 * completed or next to play, stores the unlock state in PlayerPrefs, and styles the thumbnail and
 * buttons to match. Clicking an unlocked level hands its story, song and difficulty to the game
 * before opening it.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorymodeButton : MonoBehaviour 
{

	public StorymodeManager.StoryClass story;
	private bool isCompleted = false;
	private bool isLocked = false;
	public Image thumb;
	public GameObject bPlay, bReplay, bLocked;
	public Image imageButton;
	
	public void Initialize()
	{
		string key = "Song_"+story.songId+"_"+story.difficulty;

		// Levels are unlocked up to one past the progress. With progress 3, levels 1 to 3 are
		// completed, level 4 is the one to play, and level 5 onward is locked.
		if(story.storyId <= UserManager.user.storyModeProgress + 1)
		{
			isLocked = false;
			PlayerPrefs.SetInt(key,1);

			isCompleted = true;
			if(story.storyId == UserManager.user.storyModeProgress + 1)
			{
				isCompleted = false;
			}
		}
		else
		{
			PlayerPrefs.DeleteKey(key);
			isLocked = true;
		}
		
		thumb.sprite = Resources.Load<Sprite>("StoryThumbs/"+story.enemyId);
		
		UpdateUIStyle();
	}
	
	private void UpdateUIStyle()
	{
		// All three buttons are hidden first so that only the one matching the current state is
		// shown.
		bPlay.SetActive(false);
		bReplay.SetActive(false);
		bLocked.SetActive(false);
		
		Color32 thumbColor = new Color32(255,255,255,150);
		
		if(isLocked)
		{
			thumbColor = new Color32(255,160,160,150);
			bLocked.SetActive(true);
			imageButton.sprite = Resources.Load<Sprite>("UI/Storymode/bg_red");
		}
		else if(isCompleted)
		{
			thumbColor = new Color32(160,255,160,150);
			bReplay.SetActive(true);
			imageButton.sprite = Resources.Load<Sprite>("UI/Storymode/bg_green");
		}
		else
		{
			thumbColor = new Color32(160,160,255,150);
			bPlay.SetActive(true);
			imageButton.sprite = Resources.Load<Sprite>("UI/Storymode/bg_blue");
		}
		
		thumb.color = thumbColor;
	}

	public void OnClick()
	{
		AudioManager.PlaySound("button1");
		if(!isLocked)
		{
			GameManager.storyIn = story;
			GameManager.gameDifficulty = story.difficulty;
			Menu_MusicSelection.currentSong = story.songId;
			MenuManager._main.OpenStorymodeGame();
			MenuManager._main.lobbyController.HideOrShowMusicSelectionButton(false);
		}
		else
		{
			Debug.Log("Ooops! Locked!");
		}
	}
}
