using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static PhotonNetwork;
using static UnityEngine.EngineLoop;
using A = PhotonServerController.MultiplayerActions;
using D = GameManager.GameDifficulies;

public class OnlineTests
{
	static LobbyController lc;

	static MenuManager Online(int mode, bool onDisk = true)
	{
		MenuManager m = World.Lobby();
		lc = m.lobbyController;
		// The panels start hidden so the tests can see which ones the flow opens.
		foreach (var g in new[] { lc.panel_GetReady, lc.panel_WaitingForPlayer, lc.buttonMusicSelection, m.menuUiController.panel_CharacterSelection })
			g.SetActive(false);
		GameManager.userEnemy = null;
		string c = World.Content(2);
		AppConfig.contentUrl = World.Serve(c);
		foreach (string f in Directory.GetFiles(c, "*", SearchOption.AllDirectories).Where(f => onDisk || f.EndsWith("json")))
		{
			string t = LocalStorage.GetLocalPath() + Path.GetRelativePath(c, f);
			Directory.CreateDirectory(Path.GetDirectoryName(t));
			File.Copy(f, t);
		}
		SongsManager.DecodeSongs();
		m.OpenMultiplayerGame();
		// Mode 0 leaves the mode-selection panel open.
		if (mode > 0)
			lc.SetOnlineGameMode(mode);
		return m;
	}

	static void Search()
	{
		lc.OpenMultiplayerGameModeDetails();
		RunUntil(() => room != null);
	}

	static string Scene => SceneManager.GetActiveScene().name;

	[Theory]
	[InlineData(1, A.Create, true)]
	[InlineData(2, A.JoinPrivate, false)]
	[InlineData(3, A.Random, false)]
	public void ModeButtonSetsModeAndMusicButtonAndDetailsOpenJoinPanelOrSearch(int mode, A action, bool music)
	{
		MenuManager m = Online(0);
		Assert.True(lc.panel_SelectOnlineMode.activeSelf);
		lc.buttonMusicSelection.SetActive(!music);
		lc.SetOnlineGameMode(mode);
		Assert.Equal(action, PhotonServerController.multiplayerAction);
		Assert.Equal(music, lc.buttonMusicSelection.activeSelf);
		Assert.False(lc.panel_SelectOnlineMode.activeSelf);
		Assert.True(m.menuUiController.panel_CharacterSelection.activeSelf);
		lc.OpenMultiplayerGameModeDetails();
		Assert.Equal(mode == 2, lc.panel_JoinPrivateMatch.activeSelf);
		Assert.Equal(mode == 3, connectionState == ConnectionState.Connected);
	}

	[Fact]
	public void RandomSearchHostsWhenNoRoomIsListedThenHandshakesAndLoadsGameIn3s()
	{
		Online(3);
		Search();
		Assert.True(isMasterClient);
		Assert.Contains(room, GetRoomList());
		OtherPlayerJoins("Bob");
		Step();
		// Index 1 is this player's own data, sent after the first message. Field 0 is the name and
		// field 4 is the current song.
		string[] mine = (string[])sentToOthers[1].args;
		Assert.Equal(UserManager.user.name, mine[0]);
		Assert.Equal(Menu_MusicSelection.currentSong.ToString(), mine[4]);
		DeliverFromOther("ReceiveEnemyData", "Bob", "9", "4", "7", "1", "0", "60", "2");
		Step();
		Assert.Equal(new[] { "RPC_PreStartGame", "ReceiveEnemyData", "RPC_StartGame" }, sentToOthers.Select(s => s.method));
		Assert.True(lc.panel_GetReady.activeSelf);
		Assert.Equal(UserManager.user.name, lc.playerMine_text_name.text);
		Assert.Equal("Bob", lc.playerEnemy_text_name.text);
		// The Game scene loads between 2.9 and 3.1 seconds after the handshake.
		Step(2.9f);
		Assert.Equal("", Scene);
		Step(0.2f);
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void RandomSearchJoinsListedRoomTakesHostsSettingsAndLaunchesWhenSongIsDownloaded()
	{
		Online(3, false);
		AddOtherPlayersRoom("R");
		Search();
		Assert.Equal("R", room.Name);
		DeliverFromOther("RPC_PreStartGame", "PRESTART");
		// In enemy data, field 4 is the song, field 5 the difficulty and field 6 the bpm. The
		// joiner takes song 2, difficulty 0 (Easy) and 99 bpm from the host.
		DeliverFromOther("ReceiveEnemyData", "Ann", "9", "4", "7", "2", "0", "99", "2");
		DeliverFromOther("RPC_StartGame", "PRESTART");
		Step();
		// The joiner sends only its own data, with no start RPCs.
		Assert.Equal("ReceiveEnemyData", sentToOthers.Single().method);
		Assert.Equal(2, Menu_MusicSelection.currentSong);
		Assert.Equal(D.Easy, GameManager.gameDifficulty);
		Assert.Equal(99f, BaseRhythmGame.musicBpm);
		Assert.Equal("Ann", lc.playerEnemy_text_name.text);
		Assert.True(RunUntil(() => Scene == "Game"));
	}

	[Theory]
	[InlineData("Ann,9,4,7,2,0,99", false, false)]
	[InlineData("Ann,x,4,7,2,0,99,2", false, false)]
	[InlineData("Ann,9,4,7,3,0,99,2", false, false)]
	[InlineData("Ann,9,4,7,0,0,99,2", false, false)]
	[InlineData("Ann,9,4,7,2,3,99,2", false, false)]
	[InlineData("Ann,9,4,7,2,2,99,2", false, true)]
	[InlineData("Ann,9,4,7,9,9,99,2", true, true)]
	public void EnemyDataIsTakenOnlyWellFormedAndJoinerTakesSettingsOnlyInRange(string data, bool host, bool taken)
	{
		Online(3);
		if (!host)
			AddOtherPlayersRoom("R");
		Search();
		DeliverFromOther("ReceiveEnemyData", data.Split(','));
		Step();
		Assert.Equal(taken, GameManager.userEnemy?.name == "Ann");
		Assert.Equal(taken && !host ? 2 : 1, Menu_MusicSelection.currentSong);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void UnansweredSearchStartsAFakedHardGameAfter10sUnlessAPlayerJoins(bool joins)
	{
		Online(3);
		Search();
		Step(9.5f);
		if (joins)
			OtherPlayerJoins("Bob");
		Step(1f);
		Assert.Equal(!joins, GameManager.isFakedOnlineMode);
		Assert.Equal(joins, connectionState == ConnectionState.Connected);
		Assert.Equal(joins, MenuManager.gameMode == GameManager.GameModes.Online);
		if (!joins)
		{
			Assert.Equal(D.Hard, GameManager.gameDifficulty);
			Assert.Equal(GameManager.userEnemy.name, lc.playerEnemy_text_name.text);
		}
		Step(3f);
		Assert.Equal(!joins, Scene == "Game");
	}

	[Fact]
	public void OnlineStartWithNoModeCreatesAHiddenRoomAndSharesItsFourDigitId()
	{
		MenuManager m = Online(0);
		m.StartGame();
		RunUntil(() => room != null);
		string id = lc.text_CreateMatchId.text;
		// The room is named SMF_PrivateRoom_ plus a four-digit id, and it is kept out of the room
		// list.
		Assert.Matches("^[0-9]{4}$", id);
		Assert.True(lc.panel_CreatePrivateMatch.activeSelf);
		Assert.Equal("SMF_PrivateRoom_" + id, room.Name);
		Assert.Empty(GetRoomList());
		lc.ShareMatchId();
		Assert.Equal(LanguageManager.GetString("share-text") + id, NativeShare._sharer.lastShared);
	}

	[Fact]
	public void IdTypedOnTheNumberKeyboardJoinsThatPrivateRoom()
	{
		Online(2);
		AddOtherPlayersRoom("SMF_PrivateRoom_1234", false);
		lc.OpenMultiplayerGameModeDetails();
		lc.OpenKeyboardForSetMatchId();
		TouchScreenKeyboard.current.text = "1234";
		// One Step copies the keyboard text into the join input.
		Step();
		lc.TryJoinPrivateMatch();
		RunUntil(() => room != null);
		Assert.Equal("SMF_PrivateRoom_1234", room.Name);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WrongIdShowsNotFoundAndDisconnectsAndPanelResetsIn5sUnlessClosed(bool close)
	{
		Online(2);
		lc.OpenMultiplayerGameModeDetails();
		lc.input_JoinMatchId.text = "9999";
		lc.TryJoinPrivateMatch();
		Step(1f);
		Step(1f);
		string notFound = LanguageManager.GetString("match-not-found");
		Assert.Equal(notFound, lc.text_JoinMatchConsole.text);
		Assert.Equal(ConnectionState.Disconnected, connectionState);
		if (close)
			lc.CloseCreatePrivateMatch();
		lc.TryJoinPrivateMatch();
		Step(1f);
		Step(1f);
		Step(2f);
		Assert.Equal(close ? notFound : "", lc.text_JoinMatchConsole.text);
	}

	[Fact]
	public void CancelQueueStopsTheWaitDisconnectsAndClosesTheJoiningPanel()
	{
		MenuManager m = Online(3);
		Search();
		m.photonServerController.CancelQueueForMatch();
		// Eleven seconds pass the 10-second wait, yet no faked game starts after a cancel.
		Step(11f);
		Assert.False(lc.panel_JoiningMatch.activeSelf);
		Assert.Equal(ConnectionState.Disconnected, connectionState);
		Assert.Empty(GetRoomList());
		Assert.False(GameManager.isFakedOnlineMode);
	}
}
