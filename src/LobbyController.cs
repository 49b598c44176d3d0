/*
 * Runs the online side of the lobby and the last step before the Game scene loads.
 * SetOnlineGameMode stores the chosen action in PhotonServerController.multiplayerAction and opens
 * character selection. OpenMultiplayerGameModeDetails later reads that action to open the
 * join-random or join-private panel. PreLaunchGame fills the get-ready cards and then either
 * starts a countdown or requests the song download. When the download ends, FinishDownloading
 * resumes the launch through isPlayerWaitingForDownloadAndPlayOnline. Initialize must run first,
 * because the static StartGame path reaches this instance through _main.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LobbyController : MonoBehaviour
{
    /// <summary>
    /// Set only in Initialize, not in Awake. Static CheckIfSondExistOrDownload starts downloads
    /// through it, so Initialize must run before any static StartGame call whose song is missing.
    /// </summary>
    public static LobbyController _main;

    public GameObject panel_SelectOnlineMode;

    public GameObject panel_JoiningMatch;
    public GameObject panelDownloading;
    public GameObject buttonMusicSelection;

    public GameObject panel_WaitingForPlayer;

    public GameObject panel_ValidatingPurchase;

    public GameObject panel_GetReady;
    public Image playerMine_thumb;
    public Text playerMine_text_name;
    public Text playerMine_text_stats;

    public Image playerEnemy_thumb;
    public Text playerEnemy_text_name;
    public Text playerEnemy_text_stats;

    public GameObject panel_CreatePrivateMatch;

    public GameObject panel_JoinPrivateMatch;
    public Image buttonDifficulty;
    public Sprite[] spriteButtonsDifficulties;
    public Text textButtonDifficulty;
    public Text text_CreateMatchId;

    public Text input_JoinMatchId;
    public Text text_JoinMatchConsole;

    public GameObject buttonJoin;

    public GameObject buttonContinueFromCharacter;
    public GameObject buttonStartMatchFromCharacter;

    /// <summary>
    /// Set by PreLaunchGame when an online match needs a song that is not stored locally.
    /// FinishDownloading reads it to relaunch after one second, then clears it.
    /// </summary>
    public bool isPlayerWaitingForDownloadAndPlayOnline = false;

    /// <summary>
    /// Kept so Update can copy the on-screen number pad's text into input_JoinMatchId every frame
    /// while the pad is open.
    /// </summary>
    public TouchScreenKeyboard keyboard;

    /// <summary>
    /// MenuManager.InitializeAllControllers calls this on each lobby start. panel_WaitingForPlayer,
    /// panel_GetReady and panelDownloading keep whatever state they had.
    /// </summary>
    public void Initialize()
    {
        _main = this;
        panel_SelectOnlineMode.SetActive(false);
        panel_JoiningMatch.SetActive(false);
        panel_CreatePrivateMatch.SetActive(false);
        panel_JoinPrivateMatch.SetActive(false);
        text_JoinMatchConsole.text = string.Empty;
        isPlayerWaitingForDownloadAndPlayOnline = false;
    }

    /// <summary>
    /// Paired with OnDisable, so the static download events stop calling into this object once it
    /// is disabled or destroyed.
    /// </summary>
    private void OnEnable()
    {
        AssetsBundleManager.OnStartDownloading += StartDownloading;
        AssetsBundleManager.OnFinishDownloading += FinishDownloading;
    }

    private void OnDisable()
    {
        AssetsBundleManager.OnStartDownloading -= StartDownloading;
        AssetsBundleManager.OnFinishDownloading -= FinishDownloading;
    }

    /// <summary>
    /// Hides only these three panels. panel_JoiningMatch, panel_WaitingForPlayer and panel_GetReady
    /// are left for callers to set.
    /// </summary>
    public void CloseAll()
    {
        panel_SelectOnlineMode.SetActive(false);
        panel_CreatePrivateMatch.SetActive(false);
        panel_JoinPrivateMatch.SetActive(false);
    }

    /// <summary>
    /// The waiting panels are shown before the join request, and the outcome of the join is handled
    /// outside this class.
    /// </summary>
    public void OpenJoinRandomGame()
    {
        CloseAll();
        panel_JoiningMatch.SetActive(true);
        panel_WaitingForPlayer.SetActive(true);

        PhotonServerController.TryToJoinRandomGame();
    }

    /// <summary>
    /// CloseCreatePrivateMatch also cancels a pending join timeout and clears the join console, so
    /// mode selection reopens from a clean state.
    /// </summary>
    public void OpenSelectOnlineMode()
    {
        CloseAll();
        CloseCreatePrivateMatch();
        panel_JoiningMatch.SetActive(true);
        panel_SelectOnlineMode.SetActive(true);
    }

    /// <summary>
    /// The explicit call on panel_JoiningMatch is the part CloseAll does not cover; it hides the
    /// container behind all online panels.
    /// </summary>
    public void CloseSelectOnlineMode()
    {
        CloseAll();
        panel_JoiningMatch.SetActive(false);
        panel_SelectOnlineMode.SetActive(false);
    }

    public void OpenJoinPrivateMatch()
    {
        CloseAll();
        panel_JoiningMatch.SetActive(true);
        panel_JoinPrivateMatch.SetActive(true);
    }

    public void CloseJoinPrivateMatch()
    {
        panel_JoinPrivateMatch.SetActive(false);
        CloseSelectOnlineMode();
    }

    /// <summary>
    /// Brings back the join button that TryJoinPrivateMatch hid, so the player can retry with
    /// another id.
    /// </summary>
    public void JoinMatchNotFound()
    {
        text_JoinMatchConsole.text = LanguageManager.GetString("match-not-found");
        buttonJoin.SetActive(true);
    }

    public void ResetJoinPrivateMatch()
    {
        text_JoinMatchConsole.text = string.Empty;
        buttonJoin.SetActive(true);
    }

    /// <summary>
    /// The pad opens with empty text, and the typed text reaches the join field only through the
    /// polling in Update.
    /// </summary>
    public void OpenKeyboardForSetMatchId()
    {
        Debug.Log("Opening custom keyboard");
        keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumberPad);
    }

    /// <summary>
    /// Copies only while the pad is active; after it closes, the last copied text stays in the
    /// field.
    /// </summary>
    private void Update()
    {
        if (keyboard != null)
        {
            if (keyboard.active == true)
            {
                input_JoinMatchId.text = keyboard.text;
            }
        }
    }

    /// <summary>
    /// 1 means create a private match and keeps the music button; 2 means join private and 3 means
    /// random, and both hide it. Any other value leaves multiplayerAction unchanged but still
    /// closes mode selection and opens character selection. For example, 2 stores JoinPrivate, so
    /// OpenMultiplayerGameModeDetails later opens the join panel.
    /// </summary>
    public void SetOnlineGameMode(int gameMode)
    {
        if (gameMode == 1)
        {
            PhotonServerController.multiplayerAction = PhotonServerController.MultiplayerActions.Create;
            HideOrShowMusicSelectionButton(true);
        }
        else if (gameMode == 2)
        {
            PhotonServerController.multiplayerAction = PhotonServerController.MultiplayerActions.JoinPrivate;
            HideOrShowMusicSelectionButton(false);
        }
        else if (gameMode == 3)
        {
            PhotonServerController.multiplayerAction = PhotonServerController.MultiplayerActions.Random;
            HideOrShowMusicSelectionButton(false);
        }
        CloseSelectOnlineMode();
        MenuManager._main.menuUiController.Open_CharacterSelection(true);
    }

    /// <summary>
    /// None and Create open nothing here. Only JoinPrivate and Random lead to a panel.
    /// </summary>
    public void OpenMultiplayerGameModeDetails()
    {
        if (PhotonServerController.multiplayerAction == PhotonServerController.MultiplayerActions.None)
        {
        }
        else if (PhotonServerController.multiplayerAction == PhotonServerController.MultiplayerActions.JoinPrivate)
        {
            OpenJoinPrivateMatch();
        }
        else if (PhotonServerController.multiplayerAction == PhotonServerController.MultiplayerActions.Random)
        {
            OpenJoinRandomGame();
        }
    }

    /// <summary>
    /// Hides the join button and schedules TryJoinPrivateMatchError by name after 5 seconds. Unless
    /// CloseCreatePrivateMatch cancels it first, the console is cleared and the button returns, so
    /// a join that never answers can be retried.
    /// </summary>
    public void TryJoinPrivateMatch()
    {
        PhotonServerController.TryToJoinPrivateMatch(input_JoinMatchId.text);
        text_JoinMatchConsole.text = LanguageManager.GetString("searching") + "...";
        buttonJoin.SetActive(false);
        Invoke("TryJoinPrivateMatchError", 5f);
    }

    public void TryJoinPrivateMatchError()
    {
        ResetJoinPrivateMatch();
    }

    /// <summary>
    /// text_CreateMatchId shows whatever PhotonServerController.roomId holds right after
    /// TryToCreatePrivateMatch returns.
    /// </summary>
    public void OpenCreatePrivateMatch()
    {
        CloseAll();
        panel_JoiningMatch.SetActive(true);
        panel_WaitingForPlayer.SetActive(true);
        panel_CreatePrivateMatch.SetActive(true);
        PhotonServerController.TryToCreatePrivateMatch();
        text_CreateMatchId.text = PhotonServerController.roomId;
    }

    public void CloseCreatePrivateMatch()
    {
        // Cancelled before the reset so a pending timeout cannot fire later and change a panel the
        // player has already left.
        CancelInvoke("TryJoinPrivateMatchError");
        ResetJoinPrivateMatch();
        panel_WaitingForPlayer.SetActive(false);
        panel_CreatePrivateMatch.SetActive(false);
        CloseSelectOnlineMode();
    }

    private void StartDownloading()
    {
        panelDownloading.SetActive(true);
    }

    /// <summary>
    /// If an online launch was waiting, PreLaunchGame runs again with a one second delay and no
    /// faked-online switch. The song thumbnail is reloaded because the download changes its state.
    /// </summary>
    private void FinishDownloading()
    {
        Debug.Log("FinishDownloading");
        if (isPlayerWaitingForDownloadAndPlayOnline)
        {
            PreLaunchGame(1f, false);
            isPlayerWaitingForDownloadAndPlayOnline = false;
        }
        AudioManager.PlaySound("song_downloaded");
        panelDownloading.SetActive(false);
        MenuManager._main.menuMusicSelection.ReloadSong(); ////Reload thumb icon
    }

    /// <summary>
    /// The static StartGame loads the Game scene only if the current song's bundle is found
    /// locally.
    /// </summary>
    public void StartSingleGame()
    {
        MenuManager.gameMode = GameManager.GameModes.Single;
        StartGame();
    }

    public void HideOrShowMusicSelectionButton(bool isActive = true)
    {
        buttonMusicSelection.SetActive(isActive);
    }

    /// <summary>
    /// Cycles Easy to Normal to Hard and back to Easy. Sprite indices 0, 1 and 2 match those
    /// levels, so spriteButtonsDifficulties needs at least three entries.
    /// </summary>
    public void ToogleDifficulty()
    {
        if (GameManager.gameDifficulty == GameManager.GameDifficulies.Easy)
        {
            GameManager.gameDifficulty = GameManager.GameDifficulies.Normal;
            buttonDifficulty.sprite = spriteButtonsDifficulties[1];
            textButtonDifficulty.text = LanguageManager.GetString("normal");
        }
        else if (GameManager.gameDifficulty == GameManager.GameDifficulies.Normal)
        {
            GameManager.gameDifficulty = GameManager.GameDifficulies.Hard;
            buttonDifficulty.sprite = spriteButtonsDifficulties[2];
            textButtonDifficulty.text = LanguageManager.GetString("hard");
        }
        else if (GameManager.gameDifficulty == GameManager.GameDifficulies.Hard)
        {
            GameManager.gameDifficulty = GameManager.GameDifficulies.Easy;
            buttonDifficulty.sprite = spriteButtonsDifficulties[0];
            textButtonDifficulty.text = LanguageManager.GetString("easy");
        }

        MenuManager._main.menuMusicSelection.PreLoadSong();////We need to download a new song
    }

    /// <summary>
    /// Applies only to online mode, where it fills both player cards, shows the get-ready panel and
    /// launches after launchDelay seconds or after a download. A mode other than Online calls
    /// StartGame at once and ignores both arguments. With isFakedOnline, both mode statics switch
    /// to Single before the delayed launch runs, so the Game scene loads in single mode.
    /// </summary>
    public void PreLaunchGame(float launchDelay = 3f, bool isFakedOnline = false)
    {
        CloseAll();
        if (MenuManager.gameMode == GameManager.GameModes.Online)
        {
            ////1 FILL UP DATA TO SHOW
            ///Mine
            playerMine_thumb.sprite = Resources.Load<Sprite>("CharactersThumbs/" + MenuManager.currentCharacterModelId);
            // The thumbnail loads from Resources by character id; for example, id 3 reads
            // "CharactersThumbs/3".
            playerMine_text_name.text = UserManager.user.name;
            playerMine_text_stats.text = LanguageManager.GetString("games-win") + ": " + UserManager.user.games_win + "\n" + LanguageManager.GetString("games-played") + ": " + UserManager.user.games_played;

            ///Rival
            playerEnemy_thumb.sprite = Resources.Load<Sprite>("CharactersThumbs/" + GameManager.userEnemy.characterSelectedId);
            playerEnemy_text_name.text = GameManager.userEnemy.name;
            playerEnemy_text_stats.text = LanguageManager.GetString("games-win") + ": " + GameManager.userEnemy.games_win + "\n" + LanguageManager.GetString("games-played") + ": " + GameManager.userEnemy.games_played;

            /////2 SHOW CONTROLERS
            panel_WaitingForPlayer.SetActive(false);
            panel_SelectOnlineMode.SetActive(false);
            panel_GetReady.SetActive(true);
            ////3 CHECK FOR SONG SAVED  & LAUNCH
            if (Menu_MusicSelection.CheckIfWeHaveCurrentSongDownloaded())
            {
                ////3 LAUNCH GAME
                Invoke("StartGameFromCountDown", launchDelay);
            }
            else////Start Download & Start
            {
                Debug.Log("User dont have song dowloaded... start download");
                isPlayerWaitingForDownloadAndPlayOnline = true;
                MenuManager._main.menuMusicSelection.TryDownloadSong(true);
            }

            if (isFakedOnline)
            {
                MenuManager.gameMode = GameManager.GameModes.Single;
                GameManager.gameMode = GameManager.GameModes.Single;
            }
        }
        else
        {
            StartGame();
        }
    }

    /// <summary>
    /// Invoked by name from PreLaunchGame, so renaming it breaks the countdown launch.
    /// </summary>
    public void StartGameFromCountDown()
    {
        panel_SelectOnlineMode.SetActive(false);
        StartGame();
    }

    /// <summary>
    /// Checks the bundle path "song_" + currentSong + "/songs"; song 4 gives "song_4/songs". If the
    /// bundle is missing, it starts the download through _main and returns false.
    /// </summary>
    public static bool CheckIfSondExistOrDownload()
    {
        bool isOk = true;
        Debug.Log("Check or download: " + Menu_MusicSelection.currentSong);
        if (AssetsBundleManager.CheckIfExistsOnLocal("song_" + Menu_MusicSelection.currentSong + "/songs") == false)
        {
            _main.DownloadSong(Menu_MusicSelection.currentSong);
            isOk = false;
        }
        return isOk;
    }

    /// <summary>
    /// When the song is missing, nothing loads now. The scene loads after the download only if
    /// FinishDownloading finds isPlayerWaitingForDownloadAndPlayOnline set.
    /// </summary>
    public static void StartGame()
    {
        if (CheckIfSondExistOrDownload())
        {
            Debug.Log("Launching game...");
            SceneManager.LoadScene("Game");
        }
    }

    /// <summary>
    /// The same text, a localized prefix followed by the displayed room id, is passed as both the
    /// first and the last share argument.
    /// </summary>
    public void ShareMatchId()
    {
        string shareText = LanguageManager.GetString("share-text") + text_CreateMatchId.text;
        NativeShare._sharer.Share(shareText, string.Empty, string.Empty, shareText);
    }

    ////Begin Download
    public void DownloadSong(int songId)
    {
        // The coroutine runs on this MonoBehaviour, so Unity stops it if this object is
        // deactivated or destroyed.
        StartCoroutine(AssetsBundleManager.DownloadTrack(songId));
    }

    ////////Remove
    public void RemoveAllLocalContent()
    {
        AssetsBundleManager.DeleteAllLocalContent();
    }

    public void RemoveCache()
    {
        // Erases every PlayerPrefs key, including LAST_CHARACTER, FIRST_TIME and the per-song
        // unlock flags.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    public void DebugAddCurrency()
    {
        // Adds 5000 currency, refreshes the displayed user info and saves the user data locally.
        UserManager.AddCurrency(5000);
        MenuUIController._main.UpdateUserInfo();
        UserManager.SaveUserLocalData();
    }

    public void RemoveAllLifes()
    {
        // Lives are set to zero and saved before the Lobby reloads, so the energy check in
        // MenuManager.StartGame fails on the next try.
        UserManager.user.lifes = 0;
        UserManager.SaveUserLocalData();
        SceneManager.LoadScene("Lobby");
    }

    public void DebugFreeSongs()
    {
        // Writes unlock flags for song ids 0 to 19 at every difficulty, for example "Song_0_Easy".
        // Save then flushes them.
        for (var i = 0; i < 20; i++)
        {
            PlayerPrefs.SetInt("Song_" + i + "_Easy", 1);
            PlayerPrefs.SetInt("Song_" + i + "_Normal", 1);
            PlayerPrefs.SetInt("Song_" + i + "_Hard", 1);
        }
        PlayerPrefs.Save();
    }

    public void DebugShowGames()
    {
        FenbeTec.IdentityManager.Instance.ShowSavedGames();
    }
}
