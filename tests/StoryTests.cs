/*
 * Covers story mode in the lobby: how each level button shows from the user's progress and saved
 * prefs, clicking only unlocked levels, the story panel's progress and zones, and moving from a
 * game's end screen to the next level. Scene builds the lobby with three story levels, and Lobby
 * loads a user first so the levels set themselves up on the engine step.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using D = GameManager.GameDifficulies;

public class StoryTests
{
	// The Lobby scene's objects, with story levels 1-3 on Easy, Normal, Hard (song i, enemy i).
	static MenuManager Scene()
	{
		MenuManager m = World.Make<MenuManager>();
		Array.Resize(ref m.menuUiController.textPowerUps, 3);
		m.menuUiController.panel_StoryMode.SetActive(false);
		m.menuUiController.panel_CharacterSelection.SetActive(false);
		m.storymodeManager.storyLevels = new[] { 1, 2, 3 }.Select(i =>
		{
			StorymodeButton b = World.Make<StorymodeButton>();
			// Level i uses song i and enemy i on difficulty i - 1, so level 2 is song 2 on Normal.
			b.story = new StorymodeManager.StoryClass { storyId = i, songId = i, enemyId = i, difficulty = (D)(i - 1) };
			return b;
		}).ToArray();
		return m;
	}

	static MenuManager Lobby(Action<UserManager.User> set)
	{
		World.Reset();
		World.User(set);
		MenuManager m = Scene();
		EngineLoop.Step();
		return m;
	}

	[Fact]
	public void LobbyStartSetsLevelsCompletedCurrentAndLockedFromProgress()
	{
		// Progress 1 marks level 1 completed, level 2 current and level 3 locked. The locked
		// level's key is set beforehand and ends up absent, while levels 1 and 2 end with their
		// keys present.
		MenuManager m = Lobby(u => { u.storyModeProgress = 1; PlayerPrefs.SetInt("Song_3_Hard", 1); });
		StorymodeButton[] l = m.storymodeManager.storyLevels;
		Assert.Equal(new[] { "TrueFalseFalse bg_green 1 True", "FalseTrueFalse bg_blue 2 True", "FalseFalseTrue bg_red 3 False" },
			l.Select(b => $"{b.bReplay.activeSelf}{b.bPlay.activeSelf}{b.bLocked.activeSelf} {b.imageButton.sprite.name} {b.thumb.sprite.name} {PlayerPrefs.HasKey("Song_" + b.story.songId + "_" + b.story.difficulty)}"));
		// Completed, current and locked thumbs are tinted green, blue and red, each with alpha
		// 150.
		Assert.Equal(new Color[] { new Color32(160, 255, 160, 150), new Color32(160, 160, 255, 150), new Color32(255, 160, 160, 150) }, l.Select(b => b.thumb.color));
	}

	[Fact]
	public void StoryLevelsAreLeftAloneUntilTheUserIsLoaded()
	{
		World.Reset();
		World.Make<StorymodeManager>().Initialize();
		// With no user loaded, Initialize writes no song keys.
		Assert.False(PlayerPrefs.HasKey("Song_1_Easy"));
	}

	[Theory]
	[InlineData(2, true)]
	[InlineData(3, false)]
	public void ClickingALevelOpensItsStoryGameOnlyWhenUnlocked(int level, bool unlocked)
	{
		MenuManager m = Lobby(u => u.storyModeProgress = 1);
		StorymodeButton b = m.storymodeManager.storyLevels[level - 1];
		AudioSource.lastOneShot = null;
		b.OnClick();
		Assert.Equal("button1", AudioSource.lastOneShot?.name);
		// With progress 1, level 2 is unlocked and level 3 is not. A locked click only plays the
		// button sound, leaving Easy and song 1 from World.Reset.
		Assert.Equal(unlocked, GameManager.storyIn == b.story);
		Assert.Equal(unlocked ? D.Normal : D.Easy, GameManager.gameDifficulty);
		Assert.Equal(unlocked ? 2 : 1, Menu_MusicSelection.currentSong);
		Assert.Equal(unlocked, GameManager.storyModeEnabled && m.menuUiController.panel_CharacterSelection.activeSelf);
	}

	[Fact]
	public void StoryPanelShowsProgressAndZonesAndOpensOneZone()
	{
		World.Reset();
		World.User(u => u.storyModeProgress = 10);
		PanelStorymode p = World.Make<PanelStorymode>();
		// Six zones, each button given an Animator so its enabled state can be read.
		Array.Resize(ref p.zonesButtons, 6);
		Array.Resize(ref p.zonePanels, 6);
		foreach (Image z in p.zonesButtons)
		{
			z.gameObject.AddComponent<Animator>();
		}
		// The first six digits are the zone panels shown, the last six the button animators
		// enabled.
		Func<string> open = () => string.Concat(p.zonePanels.Select(z => z.activeSelf ? 1 : 0)) + string.Concat(p.zonesButtons.Select(z => z.GetComponent<Animator>().enabled ? 1 : 0));
		EngineLoop.Step();
		Assert.Equal("10/30", p.textCurrentProgress.text);
		// Index of each zone button's sprite in spritesButtons, traced for progress 10 out of 30.
		Assert.Equal("110222", string.Concat(p.zonesButtons.Select(z => Array.IndexOf(p.spritesButtons, z.sprite))));
		Assert.Equal("100000100000", open());
		// OpenZone(3) opens the third zone, so the argument counts from 1 and every other zone
		// closes.
		p.OpenZone(3);
		Assert.Equal("001000001000", open());
	}

	[Fact]
	public void NextLevelReturnsToTheLobbyThatStartsLevelProgressPlusOneOnItsDifficulty()
	{
		World.Reset();
		World.User(u => u.storyModeProgress = 1);
		string l = LocalStorage.GetLocalPath() + "song_2";
		Directory.CreateDirectory(l);
		// Song 2 is put on disk so the next level starts without a download.
		File.Copy(World.Content(2) + "/song_2/songs", l + "/songs");
		MenuManager m = null;
		// Builds the lobby's objects whenever Lobby loads, as that scene would hold them.
		SceneManager.onSceneLoaded = s => m = s == "Lobby" ? Scene() : m;
		World.Make<PanelEndScreen>().NextLevelOnStoryMode();
		// Lobby loads on the first step, and its start then moves on to Game for level progress +
		// 1 = 2 on its Normal difficulty.
		EngineLoop.Step();
		EngineLoop.Step();
		SceneManager.onSceneLoaded = null;
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.True(m.menuUiController.panel_StoryMode.activeSelf);
		Assert.Same(m.storymodeManager.storyLevels[1].story, GameManager.storyIn);
		Assert.Equal(2, Menu_MusicSelection.currentSong);
		Assert.Equal(D.Normal, GameManager.gameDifficulty);
		Assert.False(StorymodeManager.forceToLoadStoryMode);
	}
}
