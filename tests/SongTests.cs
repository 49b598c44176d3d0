/*
 * Drives the lobby's song flow against content served from a temporary folder: fetching and
 * decoding the songs list, downloading a song's bundle and charts, starting a game, cycling
 * difficulty and the local-content debug tools. Each test builds a fresh lobby through Lobby,
 * which also serves a three-song folder and points AppConfig.contentUrl at it. Asynchronous work
 * is then awaited by stepping the engine until a file appears on disk or the downloading panel
 * hides.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SongTests
{
	/// <summary>
	/// Folder served by the latest Lobby call; deleting a file in it makes the server answer 404
	/// for that request.
	/// </summary>
	static string content;

	/// <summary>
	/// lifes is set on the user before the lobby's Start runs; 0 reaches the no-energy path.
	/// </summary>
	static MenuManager Lobby(int lifes = 5)
	{
		MenuManager m = World.Lobby(u => u.lifes = lifes);
		// Three songs are served, so ids 1 to 3 exist with bpm 60, 120 and 180.
		AppConfig.contentUrl = World.Serve(content = World.Content(3));
		// Starts hidden, so the panel's state reflects only downloads the test starts later.
		m.lobbyController.panelDownloading.SetActive(false);
		return m;
	}

	/// <summary>
	/// The file name is appended to the local path with no separator added.
	/// </summary>
	static bool OnDisk(string file) => File.Exists(LocalStorage.GetLocalPath() + file);

	static void GetSongs(MenuManager m)
	{
		// The coroutine is awaited only until songs.json lands on disk; decoding is then called
		// here, so SongsManager.songs holds the list afterwards.
		m.StartCoroutine(SongsManager.GetSongsList());
		EngineLoop.RunUntil(() => OnDisk("songs.json"));
		SongsManager.DecodeSongs();
	}

	static bool Download(MenuManager m, int song)
	{
		// Returns the check's immediate answer, false when a download had to start and true when
		// the song was already on disk; either way the wait ends once the panel is hidden.
		Menu_MusicSelection.currentSong = song;
		bool ok = LobbyController.CheckIfSondExistOrDownload();
		EngineLoop.RunUntil(() => !m.lobbyController.panelDownloading.activeSelf);
		return ok;
	}

	[Fact]
	public void SongsListIsDownloadedAndTheChosenSongShownWithItsBpm()
	{
		MenuManager m = Lobby();
		GetSongs(m);
		// Song ids start at 1 while songs is indexed from 0, so song 2 is songs[1], with bpm 60 *
		// 2 = 120.
		Menu_MusicSelection.currentSong = 2;
		m.menuMusicSelection.PreLoadSong();
		Assert.Equal("Song 2", m.menuMusicSelection.textSongName.text);
		Assert.Same(SongsManager.songs[1], SongsManager.selectedSong);
		Assert.Equal(120f, BaseRhythmGame.musicBpm);
		Assert.False(m.menuMusicSelection.iconDownloaded.activeSelf);
		// The random pick must be one of the three songs, with matching name and bpm; for example
		// 3 gives "Song 3" and 180.
		m.menuMusicSelection.SelectRandomSong();
		int n = Menu_MusicSelection.currentSong;
		Assert.InRange(n, 1, 3);
		Assert.Equal("Song " + n, m.menuMusicSelection.textSongName.text);
		Assert.Equal(60f * n, BaseRhythmGame.musicBpm);
	}

	[Fact]
	public void MissingSongDownloadsWithThePanelShownThenShowsAsDownloaded()
	{
		MenuManager m = Lobby();
		GameObject panel = m.lobbyController.panelDownloading;
		Menu_MusicSelection.currentSong = 2;
		// The fresh data folder has no song 2, so the check answers false and shows the panel
		// while downloading.
		Assert.False(LobbyController.CheckIfSondExistOrDownload());
		Assert.True(panel.activeSelf);
		EngineLoop.RunUntil(() => !panel.activeSelf);
		foreach (string f in new[] { "songs", "Easy.mid", "Normal.mid", "Hard.mid" })
			Assert.True(OnDisk("song_2/" + f));
		Assert.Equal("song_downloaded", AudioSource.lastOneShot?.name);
		Assert.True(m.menuMusicSelection.iconDownloaded.activeSelf);
		// Cleared so the second check can be shown to play no sound.
		AudioSource.lastOneShot = null;
		// With the song now on disk, the check answers true without showing the panel or playing
		// the downloaded sound.
		Assert.True(LobbyController.CheckIfSondExistOrDownload());
		EngineLoop.Step();
		Assert.False(panel.activeSelf);
		Assert.Null(AudioSource.lastOneShot);
	}

	[Fact]
	public void DownloadMissingAChartHidesThePanelAndLeavesTheSongMissing()
	{
		MenuManager m = Lobby();
		// With one of the three charts missing, the download as a whole fails: the panel still
		// hides, but the song is not counted as downloaded.
		File.Delete(content + "/song_2/Hard.mid");
		Assert.False(Download(m, 2));
		Assert.False(Menu_MusicSelection.CheckIfWeHaveCurrentSongDownloaded());
		Assert.False(m.menuMusicSelection.iconDownloaded.activeSelf);
	}

	[Fact]
	public void StartGameLoadsTheGameSceneOnlyWithTheSongOnDisk()
	{
		MenuManager m = Lobby();
		Menu_MusicSelection.currentSong = 2;
		// The first StartGame only downloads the missing song and stays in the current scene,
		// whose name is empty; the second, with the song on disk, loads Game after one step.
		m.StartGame();
		EngineLoop.RunUntil(() => !m.lobbyController.panelDownloading.activeSelf);
		Assert.True(OnDisk("song_2/songs"));
		Assert.Equal("", SceneManager.GetActiveScene().name);
		m.StartGame();
		EngineLoop.Step();
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void StartGameWithoutLivesOpensNoEnergyAndDownloadsNothing()
	{
		MenuManager m = Lobby(0);
		// Hidden first, so seeing it active proves StartGame opened it.
		m.menuUiController.panel_NoEnergy.SetActive(false);
		m.StartGame();
		EngineLoop.Step();
		Assert.True(m.menuUiController.panel_NoEnergy.activeSelf);
		Assert.False(m.lobbyController.panelDownloading.activeSelf);
		Assert.Equal("", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ToogleDifficultyCyclesSpriteAndTextAndReselectsTheSong()
	{
		MenuManager m = Lobby();
		GetSongs(m);
		LobbyController lc = m.lobbyController;
		// Each toggle advances difficulty by one from Easy, set by World.Reset, giving 1, 2, 0, 1.
		// The current song changes each round to show the toggle reselects it.
		foreach (int d in new[] { 1, 2, 0, 1 })
		{
			Menu_MusicSelection.currentSong = d + 1;
			lc.ToogleDifficulty();
			Assert.Equal((GameManager.GameDifficulies)d, GameManager.gameDifficulty);
			Assert.Same(lc.spriteButtonsDifficulties[d], lc.buttonDifficulty.sprite);
			Assert.Equal(new[] { "Easy", "Normal", "Hard" }[d], lc.textButtonDifficulty.text);
			Assert.Equal("Song " + (d + 1), m.menuMusicSelection.textSongName.text);
		}
	}

	[Fact]
	public void LocalContentToolsClearSongsAndPrefsAndChangeTheSavedUser()
	{
		MenuManager m = Lobby();
		LobbyController lc = m.lobbyController;
		Download(m, 1);
		Assert.True(OnDisk("song_1/songs"));
		// Downloaded song folders are removed, but user.json stays.
		lc.RemoveAllLocalContent();
		Assert.False(Directory.Exists(LocalStorage.GetLocalPath() + "song_1"));
		Assert.True(OnDisk("user.json"));
		lc.DebugFreeSongs();
		Assert.Equal(1, PlayerPrefs.GetInt("Song_19_Hard"));
		// RemoveCache is checked by a key of the same Song_<id>_<difficulty> pattern being absent.
		lc.RemoveCache();
		Assert.False(PlayerPrefs.HasKey("Song_0_Easy"));
		lc.DebugAddCurrency();
		// Reloading from disk shows the added currency was saved, not only held in memory.
		UserManager.LoadUser();
		Assert.Equal(5000, UserManager.user.currency);
		// RemoveAllLifes loads Lobby once the engine steps and saves zero lives.
		lc.RemoveAllLifes();
		EngineLoop.Step();
		Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
		UserManager.LoadUser();
		Assert.Equal(0, UserManager.user.lifes);
	}
}
