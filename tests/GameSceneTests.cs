/*
 * Drives the Game scene for song 2 at 120 bpm on Hard through the game's own classes. Game resets
 * the world, writes a songs.json and, unless told not to, the song_2 bundle into local storage,
 * then builds a GameManager with a PhotonView and a music source and waits until the chart is
 * parsed. Key turns single chart events into note keys, and EndScreen opens the end panel. The
 * static gm and trail are rebuilt by every Game call, so each test calls Game before Key or
 * EndScreen.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using M = GameManager.GameModes;
using T = NoteKeyClass.NoteTypes;

public class GameSceneTests
{
	/// <summary>
	/// Set by Game; Key reads its parsed events and EndScreen its game view, so both need Game
	/// first.
	/// </summary>
	static GameManager gm;
	/// <summary>
	/// Holds the trail from the last HOLD key that Key made, and is cleared by Game. A later key
	/// with a trailId above zero gets whatever it holds, so a hold's start has to be made before
	/// its end for the two to share one trail.
	/// </summary>
	static NoteKeyHoldTrail trail;
	static AudioSource Music => BaseRhythmGame.musicSource;
	static string Scene => SceneManager.GetActiveScene().name;

	// The Game scene on song 2 (120 bpm), Hard.
	static void Game(M mode = 0, bool bundle = true)
	{
		World.Reset();
		World.User();
		trail = null;
		GameManager.gameMode = mode;
		GameManager.gameDifficulty = GameManager.GameDifficulies.Hard;
		Menu_MusicSelection.currentSong = 2;
		// The second fields 480, 960, 1440 and 1920 come out at 0.5, 1, 1.5 and 2 seconds in the
		// first test, and the entries with a third field of 480 become a HOLD plus a NOTE_OFF half
		// a second later. The note 60 entry at 1200 does not appear among the parsed events.
		string from = World.Content(2, (62, 480, 240), (77, 960, 480), (60, 1200, 99), (65, 1440, 240), (74, 1920, 480)), to = LocalStorage.GetLocalPath();
		File.Copy(from + "/songs.json", to + "songs.json");
		SongsManager.DecodeSongs();
		Directory.CreateDirectory(to + "song_2");
		// With bundle false the song_2 folder stays empty, so the chart cannot load.
		foreach (string f in bundle ? Directory.GetFiles(from + "/song_2") : new string[0])
			File.Copy(f, to + "song_2/" + Path.GetFileName(f));
		gm = World.Make<GameManager>();
		gm.gameObject.AddComponent<PhotonView>();
		// Music reads BaseRhythmGame.musicSource, and its AudioSource sits on this GameObject.
		gm.rhythmGame = new GameObject("Music", typeof(AudioSource)).AddComponent<BaseRhythmGame>();
		// The trail test picks a color by side - 1, so side 1 gets red and side 2 gets blue.
		gm.gameView.noteKeyColors = new[] { new Color(1, 0, 0), new Color(0, 0, 1) };
		gm.gameView.colorTrailCanceled = Color.black;
		// Without a bundle midiLoaded would never become true, so the wait is skipped.
		if (bundle)
			Assert.True(EngineLoop.RunUntil(() => gm.midiLoaded));
	}

	// A key for chart event ev; a hold's start and end share a trail.
	static NoteKeyClass Key(int ev, int side = 1)
	{
		// The Animator is needed because the destroy test reads animator.currentState.
		NoteKeyClass key = new GameObject("Key", typeof(Animator)).AddComponent<NoteKeyClass>();
		key.keyIcon = key.gameObject.AddComponent<Image>();
		key.particleEmiter = new GameObject();
		key.Initialize(new GameView.Trail { trailGO = new GameObject() }, (NoteKeyClass.NoteKeys)side, 0f, gm.midiParser.midiKeyEvents[ev]);
		// Only a HOLD start builds a new trail. Its NOTE_OFF end reuses the one stored in the
		// static field.
		if (key.keyEvent.noteType == T.HOLD)
		{
			trail = World.Make<NoteKeyHoldTrail>();
			trail.gameObject.AddComponent<RectTransform>();
			trail.ringGOTint.gameObject.AddComponent<Image>();
			trail.InitializeTrail(key.transform, key.keyEvent.trailId, side, key.trail);
		}
		// This covers both the HOLD start and its NOTE_OFF end, because events that are not part
		// of a hold carry trailId 0.
		if (key.keyEvent.trailId > 0)
			key.holdTrail = trail;
		return key;
	}

	/// <summary>
	/// The panel is made inactive before it is handed to the game view. One Step then lets
	/// Open_EndScreen take effect.
	/// </summary>
	static PanelEndScreen EndScreen()
	{
		PanelEndScreen end = World.Make<PanelEndScreen>();
		end.gameObject.SetActive(false);
		gm.gameView.panelEndScreen = end.gameObject;
		gm.gameView.Open_EndScreen();
		EngineLoop.Step();
		return end;
	}

	[Fact]
	public void GameStartLoadsSongAndChartThenPlays()
	{
		Game();
		Assert.True(gm.musicLoaded);
		Assert.Equal("2_hard", Music.clip.name);
		Assert.True(Music.isPlaying);
		// The events expected from the chart written by Game.
		Assert.Equal(new[] { "0.5 D5 NORMAL 0", "1 F6 HOLD 1", "1.5 F6 NOTE_OFF 1", "1.5 F5 NORMAL 0", "2 D6 HOLD 2", "2.5 D6 NOTE_OFF 2" },
			gm.midiParser.midiKeyEvents.Select(e => $"{e.time} {e.note} {e.noteType} {e.trailId}"));
		// Four playable keys are counted: both NORMAL notes and both HOLD starts, with no
		// NOTE_OFF.
		Assert.Equal(4, MidiParser.numKeys);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void AMissingBundleOrChartReturnsToTheLobby(bool bundle)
	{
		// Game runs without the bundle. When the parameter is true, only the songs file is added
		// afterwards, so in both cases part of song_2 is still missing.
		Game(bundle: false);
		if (bundle)
			File.Copy(World.Content(2) + "/song_2/songs", LocalStorage.GetLocalPath() + "song_2/songs");
		Assert.True(EngineLoop.RunUntil(() => Scene == "Lobby"));
	}

	[Fact]
	public void AMistakeCostsPointsExceptAtAHoldEnd()
	{
		Game();
		// Event 0 is a plain tap. Event 2 is the NOTE_OFF end of the first hold, and its icon
		// starts fully transparent.
		NoteKeyClass tap = Key(0), end = Key(2);
		Assert.Equal("b_fist", tap.keyIcon.sprite.name);
		Assert.Equal("HoldKeyEnd", end.keyIcon.sprite.name);
		Assert.Equal(0f, end.keyIcon.color.a);
		end.DestroyFromMistake();
		tap.DestroyFromMistake();
		// Only the tap counts: one mistake, -500 points.
		Assert.Equal("-500", gm.gameView.textScore.text);
		Assert.Equal(1, GameManager.player_Mine.keysWrong);
		Assert.Equal(1, GameManager.consecutiveMistakes);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void DestroyingAHoldEndTurnsItsTrailOff(bool animated)
	{
		Game();
		NoteKeyClass start = Key(1), end = Key(2);
		start.DestroyKey();
		Assert.True(trail.gameObject.activeSelf);
		if (animated) end.DestroyKeyWithAnimation(); else end.DestroyKey();
		Assert.False(trail.gameObject.activeSelf);
		// The animated path moves the key into the Destroy state. The plain path leaves it in
		// Spawn.
		Assert.Equal(animated ? "Destroy" : "Spawn", end.animator.currentState);
	}

	[Theory, InlineData(1), InlineData(2)]
	public void AHeldTrailScoresEachFrameUntilReleased(int side)
	{
		Game();
		NoteKeyClass start = Key(1, side);
		GameObject effect = side == 1 ? gm.gameEffectsManager.effectHoldLeft : gm.gameEffectsManager.effectHoldRight;
		effect.SetActive(false);
		Image ring = trail.ringGOTint.GetComponent<Image>();
		Assert.Equal(gm.gameView.noteKeyColors[side - 1], ring.color);
		// The button flag must be set before StartHoldingTrail. The two Steps that follow are held
		// frames, and the third Step sees the release.
		TouchManager.isButtonHolded[side - 1] = true;
		start.StartHoldingTrail();
		Assert.True(effect.activeSelf);
		EngineLoop.Step();
		EngineLoop.Step();
		TouchManager.isButtonHolded[side - 1] = false;
		EngineLoop.Step();
		// One point per held frame, so 2.
		Assert.Equal("2", gm.gameView.textScore.text);
		Assert.Equal(Color.black, ring.color);
		Assert.False(effect.activeSelf);
	}

	[Theory, InlineData(M.Arcade, 0f), InlineData(M.Single, 1f)]
	public void PauseStopsTimeAndMusicOnlyInArcade(M mode, float scale)
	{
		Game(mode);
		EngineLoop.Step(1f);
		PanelPause pause = World.Make<PanelPause>();
		EngineLoop.Step(1f);
		Assert.Equal(scale, Time.timeScale);
		// Arcade: time scale 0, so music stays at 1 while paused and reaches 2 after resume.
		// Single: the clock keeps running, giving 2 and then 3.
		Assert.Equal(1 + scale, Music.time);
		pause.ResumeGame();
		EngineLoop.Step(1f);
		Assert.Equal(2 + scale, Music.time);
		pause.ExitGame();
		EngineLoop.Step();
		Assert.Equal("Lobby", Scene);
	}

	[Fact]
	public void TheRewardedVideoQuadruplesTheCurrencyOnce()
	{
		Game();
		GameManager.storyModeEnabled = true;
		GameManager.currencyEarned = 100;
		PanelEndScreen end = EndScreen();
		Assert.Equal(0, UserManager.user.currency);
		end.WatchVideoAndDoubleCurrency();
		// 100 earned: the video credits 300 and the total shown is 400. The later TryToShowVideo
		// call adds nothing.
		Assert.Equal(300, UserManager.user.currency);
		Assert.Contains("\"currency\":300", File.ReadAllText(LocalStorage.GetLocalPath() + "user.json"));
		Assert.Equal("400", gm.gameView.textCurrencyEarned.text);
		Assert.True(MenuManager.avoidShowAds);
		GameAdsManager.TryToShowVideo(GameAdsManager.AdsModes.Simple);
		Assert.Equal(300, UserManager.user.currency);
		end.QuitToMenu();
		EngineLoop.Step();
		Assert.Equal("Lobby", Scene);
	}

	[Theory]
	[InlineData(1, false, false, false, 0, true, false)]
	[InlineData(1, true, false, false, 0, false, false)]
	[InlineData(1, false, true, true, 29, true, true)]
	[InlineData(1, false, true, true, 30, true, false)]
	[InlineData(0, false, true, false, 0, false, false)]
	public void EndScreenButtonsFollowLivesModeAndStory(int lifes, bool online, bool story, bool winner, int progress, bool restart, bool next)
	{
		Game();
		UserManager.user.lifes = lifes;
		UserManager.user.storyModeProgress = progress;
		GameManager.isFakedOnlineMode = online;
		GameManager.storyModeEnabled = story;
		GameManager.imGameWinner = winner;
		PanelEndScreen end = EndScreen();
		Assert.Equal(restart, end.buttonRestart.activeSelf);
		Assert.Equal(next, end.buttonNextStoryLevel.activeSelf);
		Assert.Equal(story, end.buttonDoubleCurrency.activeSelf);
		Assert.Equal(story ? "interstitial" : "video", Singleton<FenbeTec.AdsManager>.Instance.lastShown);
		if (restart) end.RestartLevel();
		EngineLoop.Step();
		// With no restart no scene is loaded, so the name is empty.
		Assert.Equal(restart ? "Game" : "", Scene);
	}

	[Theory, InlineData(true, "Victory"), InlineData(false, "Defeated")]
	public void EndScreenCardShowsResultAndClampsKeys(bool winner, string result)
	{
		Game();
		TutorialManager.tutorialIsActive = true;
		UserManager.user.tutorialWasPlayed = 0;
		Player me = GameManager.player_Mine;
		me.isWinner = winner;
		me.score = 12345;
		me.keysCorrect = 9;
		PanelPlayerStats card = gm.gameView.playerStatsMine;
		gm.gameView.Open_EndScreen();
		Assert.Equal(result, card.textWinLoose.text);
		Assert.Same(winner ? null : card.spriteBgLoose, card.bgPanel.sprite);
		// The score gets a thousands separator. Nine correct keys are shown as 4/4 because the
		// chart has only four keys.
		Assert.Equal("12,345", card.textStat1.text);
		Assert.Equal("Correct keys: 4/4\nWrong keys: 0", card.textStat2.text);
		// With the tutorial active, ending the game marks it as played.
		Assert.Equal(1, UserManager.user.tutorialWasPlayed);
	}

	[Fact]
	public void OnlineSongStartsOnceTheOtherIsReady()
	{
		Game(M.Online);
		Assert.Equal("RPC_ImReady", PhotonNetwork.sentToOthers.Single().method);
		PhotonNetwork.DeliverFromOther("RPC_ImReady");
		// The other player's ready does not start the music at once. It starts on the next Step.
		Assert.False(Music.isPlaying);
		EngineLoop.Step();
		Assert.True(Music.isPlaying);
	}
}
