/*
 * Covers account switching with cloud saves, platform achievements, downloading ad info over HTTP,
 * MultiKeyDictionary and saved-game listing. Log captures Console output while an action runs.
 * Lobby loads a local user named Local with 5 games played and serves song content. Download runs
 * the ad-info coroutine on a bare Host until its callback fires.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using FenbeTec;
using UnityEngine;
using Xunit;

public class PlatformTests
{
	/// <summary>
	/// An empty component used only to run coroutines.
	/// </summary>
	class Host : MonoBehaviour { }

	static string Log(Action act)
	{
		// Console output is redirected for the length of act and then handed back to the old
		// writer.
		TextWriter old = Console.Out, w = new StringWriter();
		Console.SetOut(w);
		act();
		Console.SetOut(old);
		return w + "";
	}

	static MenuManager Lobby()
	{
		var lobby = World.Lobby(u => { u.name = "Local"; u.games_played = 5; });
		AppConfig.contentUrl = World.Serve(World.Content(2));
		foreach (var panel in new[] { lobby.panelConnected, lobby.panelError, lobby.lobbyController.panelDownloading })
			panel.SetActive(false);
		return lobby;
	}

	[Fact]
	public void SwitchingToAnAccountLoadsTheCloudSaveAndReloadsTheLobby()
	{
		var lobby = Lobby();
		// A JSON round trip makes a separate copy of the user, so changing it leaves the local
		// user as it was.
		var cloud = JsonUtility.FromJson<UserManager.User>(JsonUtility.ToJson(UserManager.user));
		cloud.name = "Cloud";
		cloud.storyModeProgress = 2;
		SavedGamesStore.Write(JsonUtility.ToJson(cloud));
		lobby.TryToSwitchUserIdentity();
		Assert.True(lobby.lobbyController.panelDownloading.activeSelf);
		EngineLoop.RunUntil(() => lobby.panelConnected.activeSelf);
		EngineLoop.Step();
		Assert.Equal("Cloud", lobby.menuUiController.textUserName.text);
		// Two songs are listed after the switch, which counts the songs served by Lobby.
		Assert.Equal(2, SongsManager.songs.Count);
		Assert.Equal(1, PlayerPrefs.GetInt("PreviouslyAuthenticated"));
		Assert.False(lobby.lobbyController.panelDownloading.activeSelf);
		Assert.False(lobby.loginButton.interactable);
	}

	[Theory]
	[InlineData(-1, "Local")]
	[InlineData(5, "Local")]
	[InlineData(6, "Cloud")]
	public void TheSwitchCompletesWithTheSaveWorthMore(int cloudGames, string kept)
	{
		var lobby = Lobby();
		if (cloudGames >= 0)
			SavedGamesStore.Write(JsonUtility.ToJson(new UserManager.User { name = "Cloud", games_played = cloudGames }));
		lobby.TryToSwitchUserIdentity();
		Assert.Equal(kept, UserManager.user.name);
	}

	[Theory]
	[InlineData(true, RuntimePlatform.Android, "Google Play")]
	[InlineData(true, RuntimePlatform.IPhonePlayer, "iCloud")]
	[InlineData(false, RuntimePlatform.Android, "Google Play")]
	[InlineData(false, RuntimePlatform.IPhonePlayer, "iCloud")]
	public void AFailedLoginOrSaveShowsThePlatformsErrorPanel(bool loginFails, RuntimePlatform platform, string error)
	{
		var lobby = Lobby();
		// When login works, a first switch succeeds so that the second one fails on the save write
		// instead.
		if (!loginFails)
		{
			lobby.TryToSwitchUserIdentity();
			EngineLoop.RunUntil(() => lobby.panelConnected.activeSelf);
		}
		LocalPlatformLogin.failLogIn = loginFails;
		SavedGamesStore.failWrite = !loginFails;
		Application.platform = platform;
		lobby.TryToSwitchUserIdentity();
		Assert.True(lobby.panelError.activeSelf);
		Assert.Equal("Could not connect to " + error, lobby.textError.text);
	}

	[Theory]
	[InlineData(3, 4, 75f)]
	[InlineData(5, 4, 100f)]
	public void GameCenterGetsProgressAsAPercentAtMost100AndAnUnlockAs100(int steps, int total, float percent)
	{
		World.Reset();
		var a = new GameObject().AddComponent<NativeGameCenterAchievements>();
		a.UpdateAchievementProgress("p", steps, total);
		a.UnlockAchievement("u");
		Assert.Equal(percent, GameCenterManager.achievements["p"]);
		Assert.Equal(100f, GameCenterManager.achievements["u"]);
		Assert.Contains("p: " + percent + "%", Log(a.ShowAchievements));
	}

	[Fact]
	public void StandaloneAchievementsOnlyWarn()
	{
		World.Reset();
		GameCenterManager.achievements.Clear();
		var a = new GameObject().AddComponent<StandaloneAchievements>();
		string log = Log(() => { a.UnlockAchievement("u"); a.UpdateAchievementProgress("p", 1, 2); a.ShowAchievements(); });
		Assert.Empty(GameCenterManager.achievements);
		// Each of the three calls logs one warning and records nothing.
		Assert.Equal(3, log.Split("Warning").Length - 1);
	}

	static (bool?, GameAdvertisementInfo) Download(string url)
	{
		(bool?, GameAdvertisementInfo) r = (null, null);
		// The callback fills r, and the engine loop runs until it has.
		new GameObject().AddComponent<Host>().StartCoroutine(PriledexAdsUtils.DownloadAdsInfo(url, (ok, info) => r = (ok, info)));
		EngineLoop.RunUntil(() => r.Item1 != null);
		return r;
	}

	[Fact]
	public void DownloadAdsInfoPostsTheBundleAndItsHashAndReadsThePlatforms()
	{
		World.Reset();
		var folder = World.Content(0);
		File.WriteAllText(Path.Combine(folder, "ads"), "{\"platforms\":[{\"idAdsPlatform\":\"3\",\"name\":\"Net\",\"android_video_priority\":\"2\",\"android_video_code\":\"v\"}]}");
		var (ok, info) = Download(World.Serve(folder) + "ads");
		var bundle = Application.bundleIdentifier;
		Assert.True(ok);
		Assert.Equal(bundle, World.posted["gameBundle"]);
		// The hash is the lowercase hex MD5 of the bundle id plus a fixed suffix.
		Assert.Equal(Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(bundle + "PriledexSoft"))), World.posted["hash"]);
		var p = info.platforms[0];
		// The platform fields arrive as strings but are read as numbers.
		Assert.Equal((3, "Net", 2, "v"), (p.IdAdsPlatform, p.Name, p.VideoPriority, p.VideoCode));
	}

	[Theory, InlineData(false), InlineData(true)]
	public void DownloadAdsInfoGivesFalseOnAServerErrorOrNoAnswerIn5s(bool silent)
	{
		World.Reset();
		var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		server.Start();
		// The silent listener accepts connections but never answers, so the 5-second limit
		// applies. The served folder has no ads file, which gives an error answer.
		string url = silent ? "http://localhost:" + ((System.Net.IPEndPoint)server.LocalEndpoint).Port + "/" : World.Serve(World.Content(0));
		Assert.Equal((false, null), Download(url + "ads"));
		server.Stop();
	}

	[Fact]
	public void MultiKeyDictionaryHoldsTwoKeyValuesAndOnlyItsIndexerAdds()
	{
		var d = new MultiKeyDictionary<string, int, string>();
		d["a"][1] = "x";
		Assert.Equal("x", d["a"][1]);
		Assert.True(d.ContainsKey("a", 1));
		// ContainsKey only looks, so "b" is still absent.
		Assert.False(d.ContainsKey("a", 2) || d.ContainsKey("b", 1) || d.ContainsKey("b"));
		Assert.Empty(d["b"]);
		// Reading the indexer with a new key adds an empty inner dictionary.
		Assert.True(d.ContainsKey("b"));
	}

	[Fact]
	public void DebugShowGamesListsTheStoresSavedGame()
	{
		var lobby = World.Lobby();
		Assert.Contains("No saved games", Log(lobby.lobbyController.DebugShowGames));
		SavedGamesStore.Write("{}");
		Assert.Contains("Saved game: {}", Log(lobby.lobbyController.DebugShowGames));
	}
}
