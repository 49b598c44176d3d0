using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The round's state. The lobby makes a bare instance through GameManager.Instance (kept across
/// scenes); the Game scene holds its own instance, with rhythmGame set, that loads and runs the round.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public enum GameModes { Single, Online, Arcade }
    public enum GameDifficulies { Easy, Normal, Hard }

    public static GameModes gameMode;
    public static GameDifficulies gameDifficulty;
    public static StorymodeManager.StoryClass storyIn;
    public static bool storyModeEnabled;
    public static bool isFakedOnlineMode;
    public static bool imGameWinner;
    public static int currencyEarned;
    public static UserManager.User userEnemy;
    public static Player player_Mine;
    public static GameManager instanceRef;
    public static int consecutiveMistakes;

    public bool showedNoAuthorized;
    public bool musicLoaded;
    public bool midiLoaded;
    public BaseRhythmGame rhythmGame;
    public MidiParser midiParser;
    public GameView gameView;
    public GameEffectsManager gameEffectsManager;

    // Online start handshake: the song plays once both players are ready.
    bool imReady;
    bool enemyReady;

    void Start()
    {
        // Only the Game scene's instance has its scene references set.
        if (rhythmGame == null)
        {
            return;
        }
        instanceRef = this;
        player_Mine = new Player { user = UserManager.user, characterModel = MenuManager.currentCharacterModelId };
        // The chart's timing uses the bpm of the song about to play.
        SongsManager.Song song = Menu_MusicSelection.CurrentSong();
        if (song != null)
        {
            BaseRhythmGame.musicBpm = song.bpm;
        }
        StartCoroutine(MusicMidiLoader.LoadMusicAndMidi(Menu_MusicSelection.currentSong));
    }

    public void GoToLobby()
    {
        RestartGameFromError();
    }

    public static void RestartGameFromError()
    {
        if (PhotonNetwork.connectionState == ConnectionState.Connected)
        {
            PhotonNetwork.LeaveRoom();
        }
        // The match is over; the lobby sets Online again for the next match.
        gameMode = GameModes.Single;
        SceneManager.LoadScene("Lobby");
    }

    public static void AddScoreToMe(int points)
    {
        player_Mine.score += points;
        instanceRef.gameView.UpdatePlayersLife();
    }

    public static void MakeMistake()
    {
        consecutiveMistakes++;
    }

    public static void RestartConsecutiveMistakes()
    {
        consecutiveMistakes = 0;
    }

    /// <summary>Called when the song and its chart are loaded.</summary>
    public void OnlineModeSendImReady()
    {
        if (gameMode != GameModes.Online || isFakedOnlineMode)
        {
            BaseRhythmGame.musicSource.Play();
            return;
        }
        imReady = true;
        GetComponent<PhotonView>().RPC("RPC_ImReady", PhotonTargets.Others);
        TryStartOnlineSong();
    }

    [PunRPC]
    public void RPC_ImReady()
    {
        enemyReady = true;
        TryStartOnlineSong();
    }

    void TryStartOnlineSong()
    {
        if (imReady && enemyReady)
        {
            BaseRhythmGame.musicSource.Play();
        }
    }
}
