/*
 * Sets up the lobby scene and holds menu state that other classes read. Start sends the player to
 * Login when no user is initialized, resets the per-match statics, initializes the sub-controllers
 * in a fixed order and restores the last character. It then decides about the interstitial ad, the
 * tutorial, the name panel and the account-switch button. StartGame is the gate to a match: it
 * checks online setup, energy and the song bundle, then hands off to LobbyController or requests a
 * download. Character ids are 1-based, while the model and character arrays and UserManager use
 * 0-based indices. Update watches the back key and the guest state every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start before the user check, so other classes can reach it even on a frame that
    /// redirects to Login.
    /// </summary>
    public static MenuManager _main;
    public LobbyController lobbyController;
    public PhotonServerController photonServerController;
    public MenuUIController menuUiController;
    public Menu_MusicSelection menuMusicSelection;
    public CharactersManager charactersManager;
    public EnergyTimeGenerator energyTimeGenerator;
    public StorymodeManager storymodeManager;
    public PanelRateUs panelRateUs;
    public DailyRewardManager dailyRewardManager;
    public AssetsBundleManager assetsBundleManager;
    public SwitchToAuthenticatedManager switchToAuthenticatedManager;

    public GameObject buttonDailyReward;
    public GameObject buttonRateMe;

    ////Previews characters
    public GameObject characterPreviewParentPoint;
    public GameObject characterPreview;

    /// <summary>
    /// 1-based. For example, id 1 selects charactersModels[0] and UserManager index 0.
    /// </summary>
    public static int currentCharacterModelId = 1;
    public InputField inputSetUserName;
    public AudioSource audioSource;
    public AudioSource menuAudioSource;
    /// <summary>
    /// Written only by CheckIfCharacterIsUnlocked. LoadCharacter reads it right after calling that
    /// method.
    /// </summary>
    public static bool characterIsUnlocked;
    public GameObject bBuy;
    public GameObject iconLocker;
    public GameObject bStartGame;
    public Button bStartGameStory;
    public Button bContinueToMusic;
    public Button bSelectMusic;////Go to select song
    public GameObject[] charactersModels;

    /// <summary>
    /// Menu-side mode, separate from GameManager.gameMode. LaunchTutorial and the faked-online path
    /// set both.
    /// </summary>
    public static GameManager.GameModes gameMode;

    /// <summary>
    /// One-shot flag: when true, the next Start skips the interstitial, then Start resets it to
    /// false.
    /// </summary>
    public static bool avoidShowAds = false;

    /// <summary>
    /// The name panel opens only when this flag is set and the FIRST_TIME key is absent.
    /// SetUserName writes that key.
    /// </summary>
    public static bool forceShowSetNamePanel;

    #region MyRegion
    public Image iconLoginAuthenticated;
    public Sprite[] spritesCloudPlatforms;
    public Text cross;
    public Button loginButton;
    /// <summary>
    /// Last guest state seen, so Update calls SetSwitchButton only when the state changes.
    /// </summary>
    private bool previousIsGuest;
    #endregion

    public GameObject buttonGuest;

    #region ErrorPanel
    public GameObject panelError;
    public GameObject panelConnected;
    public Text textLoginGuest;
    public Text textError;
    public Text textRestart;
    #endregion

    #region ChangeLanguage

    /// <summary>
    /// Start clears it, and SetNewLanguage sets it just before reloading Login.
    /// </summary>
    public static bool languageWasChanged;
    public Text textCurrentLanguage;

    public Transform[] languageButtons;

    #endregion

    void Start()
    {
        // Scaled time runs at normal speed in the lobby, whatever value the previous scene left.
        Time.timeScale = 1;

        _main = this;

        if (!UserManager.isInitialized)
        {
            // LoadScene does not end this method, so the return stops the rest of Start from
            // reading UserManager.user.
            SceneManager.LoadScene("Login");
            return;
        }

        // Every lobby load resets difficulty, mode and the faked online flag, because a finished
        // match may have changed them; before the controllers, where a story relaunch sets its own.
        GameManager.gameDifficulty = GameManager.GameDifficulies.Easy;
        gameMode = GameManager.GameModes.Single;
        GameManager.isFakedOnlineMode = false;

        // Must come before LaunchTutorial, whose StartGame path relies on LobbyController._main
        // being set by lobbyController.Initialize.
        InitializeAllControllers();

        ///Show rate button
        panelRateUs.TryShowPanel();

        languageWasChanged = false;

        // LoadLastCharacter shows the preview and then hides it again, so the character stays
        // hidden until LoadCharacter or ShowCharacters runs.
        LoadLastCharacter();

        /////Show ads
        if (!avoidShowAds)
        {
            GameAdsManager.TryToShowInterstitial(GameAdsManager.AdsModes.Simple);
        }
        avoidShowAds = false;

        // A value of 0 means the tutorial has not been played, so it launches at once.
        if (UserManager.user.tutorialWasPlayed == 0)/////TUTORIAL
        {
            LaunchTutorial();
        }
        else
        {
            TutorialManager.tutorialIsActive = false;
        }

        /////First time
        if (forceShowSetNamePanel)
        {
            if (!PlayerPrefs.HasKey("FIRST_TIME"))
            {
                inputSetUserName.text = UserManager.user.name;
                menuUiController.OpenPanelUserName();
            }
        }

        ///Set Platform Icon
        if (Application.platform == RuntimePlatform.Android)
        {
            iconLoginAuthenticated.sprite = spritesCloudPlatforms[0];
        }
        else
        {
            iconLoginAuthenticated.sprite = spritesCloudPlatforms[1];
        }
        iconLoginAuthenticated.gameObject.SetActive(true);

        #region MyRegion
        ///////Switch accounts guest & authenticated
        SetSwitchButton(FenbeTec.IdentityManager.Instance.IsGuest);
        previousIsGuest = FenbeTec.IdentityManager.Instance.IsGuest; ////Save initial state
        #endregion

        // Shows the daily reward button in place of the rate-me button.
        HideRateMeButton();

        /////Notify not authenticated to player
        if (!TutorialManager.tutorialIsActive && !GameManager.Instance.showedNoAuthorized && FenbeTec.IdentityManager.Instance.IsGuest)
        {
            menuUiController.panel_NoAuthenticated.SetActive(true);
            GameManager.Instance.showedNoAuthorized = true;
        }
    }

    /// <summary>
    /// lobbyController.Initialize sets LobbyController._main, which the static start and download
    /// paths need.
    /// </summary>
    public void InitializeAllControllers()
    {
        assetsBundleManager.Initialize();
        lobbyController.Initialize();
        menuUiController.Initialize();
        charactersManager.Initialize();
        energyTimeGenerator.Initialize();
        storymodeManager.Initialize();
        dailyRewardManager.Initialize();
    }

    public void LoadLastCharacter()
    {
        // Falls back to character 1 when no character was saved.
        currentCharacterModelId = PlayerPrefs.GetInt("LAST_CHARACTER", 1);
        LoadCharacter(currentCharacterModelId);
        HideCharacters();
        CheckIfCharacterIsUnlocked();
    }

    /////////Rate me
    public void ShowRateMeButton()
    {
        buttonRateMe.SetActive(true);
        buttonDailyReward.SetActive(false);
    }

    public void HideRateMeButton()
    {
        buttonRateMe.SetActive(false);
        buttonDailyReward.SetActive(true);
    }

    ////////AUDIO////////

    public void LaunchTutorial()
    {
        // panelDownloading serves as a loading overlay while the tutorial song is prepared.
        lobbyController.panelDownloading.SetActive(true);
        GameManager.gameMode = GameManager.GameModes.Single;
        gameMode = GameManager.GameModes.Single;
        GameManager.gameDifficulty = GameManager.GameDifficulies.Easy;
        TutorialManager.tutorialIsActive = true;
        Menu_MusicSelection.currentSong = 1;
        menuMusicSelection.PreLoadSong();
        // Because tutorialIsActive is already true, StartGame skips the energy check.
        StartGame(false);
        UserManager.user.tutorialWasPlayed = 0;
    }

    //////Resume background music
    public void ResumeMenuMusic()
    {
        if (!menuAudioSource.isPlaying)
        {
            menuAudioSource.Play();
        }
    }

    public void StopMenuMusic()
    {
        menuAudioSource.Pause();
    }

    public void StopGameMusic()
    {
        audioSource.Stop();
    }

    ////////ACTIONS/////

    ///PREVIEWS CHARACTERS
    public void CheckIfCharacterIsUnlocked()
    {
        // The 1-based id is turned into UserManager's 0-based index; for example, id 2 checks
        // index 1. The story button changes only when story mode is enabled; otherwise it keeps
        // its state.
        if (UserManager.CheckIfHaveCharacter(currentCharacterModelId - 1) == true)
        {
            characterIsUnlocked = true;
            bBuy.SetActive(false);
            bStartGame.SetActive(true);
            iconLocker.SetActive(false);
            bContinueToMusic.interactable = true;
            bSelectMusic.interactable = true;

            if (GameManager.storyModeEnabled)
            {
                bStartGameStory.interactable = true;
            }
        }
        else
        {
            characterIsUnlocked = false;
            bBuy.SetActive(true);
            bStartGame.SetActive(false);
            iconLocker.SetActive(true);
            bContinueToMusic.interactable = false;
            bSelectMusic.interactable = false;

            if (GameManager.storyModeEnabled)
            {
                bStartGameStory.interactable = false;
            }
        }
    }

    public void BuyCharacter()
    {
        // On success the character is unlocked, then the preview, buttons, stats and user info
        // refresh before the data is saved. On failure only a sound plays.
        if (UserManager.SpendCurrency(AppConfig.characterPrice))
        {
            UserManager.UnlockCharacter(currentCharacterModelId - 1);
            LoadCharacter(currentCharacterModelId);
            MenuUIController._main.UpdateUserInfo();
            UserManager.SaveUserLocalData();
        }
        else
        {
            AudioManager.PlaySound("powerup1");
        }
    }

    public void HideAllCharacters()
    {
        foreach (GameObject charModel in charactersModels)
        {
            charModel.SetActive(false);
        }
    }

    /// <summary>
    /// Expects characterId from 1 to charactersModels.Length. Unlock state is refreshed before the
    /// branch below reads it, and the preview rotation returns to zero. The level text is cleared
    /// only for locked characters. The id is also stored as LAST_CHARACTER.
    /// </summary>
    public void LoadCharacter(int characterId)
    {
        currentCharacterModelId = characterId;
        HideAllCharacters();
        CheckIfCharacterIsUnlocked();

        charactersModels[characterId - 1].SetActive(true);
        characterPreviewParentPoint.transform.localEulerAngles = Vector3.zero;

        menuUiController.characterDetails_Name.text = charactersManager.characters[characterId - 1].name;

        if (characterIsUnlocked)
        {
            menuUiController.characterDetails_GamesPlayed.text = LanguageManager.GetString("games-played") + ": " + charactersManager.characters[characterId - 1].gamesPlayed;
            menuUiController.characterDetails_GamesWin.text = LanguageManager.GetString("games-win") + ": " + charactersManager.characters[characterId - 1].gamesWin;
        }
        else
        {
            menuUiController.characterDetails_GamesPlayed.text = string.Empty;
            menuUiController.characterDetails_GamesWin.text = string.Empty;
            menuUiController.characterDetails_Level.text = string.Empty;
        }
        ShowCharacters();

        PlayerPrefs.SetInt("LAST_CHARACTER", currentCharacterModelId);
    }

    #region Naming 
    ////////NAMING//////

    public void LimitUserNameLength()
    {
        // Caps the name at 12 characters, so a 15-character name keeps its first 12.
        if (inputSetUserName.text.Length > 12)
        {
            inputSetUserName.text = inputSetUserName.text.Substring(0, 12);
        }
    }

    public void SecurizeUserName()
    {
        var userName = inputSetUserName.text;

        // Keeps only ASCII letters, digits, spaces and underscores, then drops the spaces. For
        // example, "Ana María_7 !" becomes "AnaMara_7".
        userName = System.Text.RegularExpressions.Regex.Replace(userName, @"[^A-Za-z0-9 _]", string.Empty);
        userName = userName.Replace(" ", string.Empty);

        inputSetUserName.text = userName;
    }

    public void SetUserName()
    {
        // Sanitizing comes first so the 12-character cap counts only kept characters. An empty
        // result returns early, leaving the panel open and FIRST_TIME unset.
        SecurizeUserName();

        if (inputSetUserName.text.Length > 12)
        {
            inputSetUserName.text = inputSetUserName.text.Substring(0, 12);
        }
        if (inputSetUserName.text == string.Empty)
        {
            return;
        }
        UserManager.SaveUserName(inputSetUserName.text);
        menuUiController.UpdateUserInfo();
        PlayerPrefs.SetInt("FIRST_TIME", 1);
        menuUiController.ClosePanelUserName();
    }

    #endregion
    ////////EXTRAWORK///

    public void HideCharacters()
    {
        characterPreviewParentPoint.SetActive(false);
    }

    public void ShowCharacters()
    {
        characterPreviewParentPoint.SetActive(true);
    }


    ////////////////////ACTIONS/////////////////////

    public void OpenSingleGame()
    {
        // Choosing single mode here makes StartGame go to LobbyController.StartSingleGame.
        GameManager.storyModeEnabled = false;
        gameMode = GameManager.GameModes.Single; ////From storymode to online game
        menuUiController.Open_CharacterSelection(true);
    }

    public void OpenMultiplayerGame()
    {
        GameManager.storyModeEnabled = false;
        gameMode = GameManager.GameModes.Online; ////From storymode to online game
        lobbyController.OpenSelectOnlineMode();
    }

    public void OpenStorymodeGame()
    {
        GameManager.storyModeEnabled = true;
        gameMode = GameManager.GameModes.Single; ////From storymode to online game
        menuUiController.Open_CharacterSelection(true);
        lobbyController.HideOrShowMusicSelectionButton(true);
    }

    /// <summary>
    /// Checks run in order. First, online mode with no multiplayer action opens private match
    /// creation and stops. Next, the previous song bundle is unloaded along with its loaded
    /// objects. Then, outside the tutorial, zero lives opens the no-energy panel. Last, a local
    /// song leads to online mode selection, unless hideUI is set, or to a single game; a missing
    /// song triggers a download.
    /// </summary>
    public void StartGame(bool hideUI = false)
    {
        if (LobbyController._main != null)
        {
            LobbyController._main.CloseAll();
        }
        if (gameMode == GameManager.GameModes.Online && PhotonServerController.multiplayerAction == PhotonServerController.MultiplayerActions.None)
        {
            lobbyController.OpenCreatePrivateMatch();
            return;
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        if (Menu_MusicSelection.bundleRequest != null)
        {
            // bundleRequest is cleared only when its assetBundle was non-null.
            if (Menu_MusicSelection.bundleRequest.assetBundle != null)
            {
                Menu_MusicSelection.bundleRequest.assetBundle.Unload(true);
                Menu_MusicSelection.bundleRequest = null;
            }
        }

        if (!TutorialManager.tutorialIsActive)
        {
            if (!CheckForEnoughtEnergy())
            {
                menuUiController.Open_PanelNoEnergy();
                return;
            }
        }

        ///////CHECK FOR BUNDLE OF SELECTED SONG
        if (Menu_MusicSelection.CheckIfWeHaveCurrentSongDownloaded())
        {

            if (gameMode == GameManager.GameModes.Online)
            {
                ////Online will start game after character selection
                if (hideUI == false)
                {
                    lobbyController.OpenSelectOnlineMode();
                }
            }
            else
            {
                lobbyController.StartSingleGame();
            }
        }
        else
        {
            menuMusicSelection.TryDownloadSong(true);
        }
    }

    /////////Check if user have lifes enought
    public static bool CheckForEnoughtEnergy()
    {
        // Returns false at zero or fewer lives, so 0 blocks a match and 1 allows it.
        Debug.Log("Checking for lifes: " + UserManager.user.lifes);
        bool isOk = true;
        if (UserManager.user.lifes <= 0)
        {
            isOk = false;
        }
        return isOk;
    }

    /// <summary>
    /// A value of 1 selects Spanish and enlarges languageButtons[0]; any other value selects
    /// English and enlarges languageButtons[1], so at least two buttons are needed. Login then
    /// reloads with languageWasChanged set.
    /// </summary>
    public void SetNewLanguage(int lang)
    {
        ///Reset all transforms
        foreach (var item in languageButtons)
        {
            item.localScale = new Vector3(1f, 1f, 1f);
        }
        if (lang == 1)
        {
            LanguageManager.SetLanguage(LanguageManager.Languages.Spanish);
            languageButtons[0].localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else
        {
            LanguageManager.SetLanguage(LanguageManager.Languages.English);
            languageButtons[1].localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }

        languageWasChanged = true;
        SceneManager.LoadScene("Login");
    }

    #region My_Region ASPA
    public void TryToSwitchUserIdentity()
    {
        switchToAuthenticatedManager.SwitchToAuthenticated();
        // The download panel serves as a loading overlay until HideSwitchLoadingUserIdentity hides
        // it.
        lobbyController.panelDownloading.SetActive(true);
    }

    public void HideSwitchLoadingUserIdentity()
    {
        lobbyController.panelDownloading.SetActive(false);
        HideErrorPanel();
    }

    public void ShowConnectedSuccesfull()
    {
        panelConnected.SetActive(true);
    }

    public void HideConnectedSuccesfull()
    {
        panelConnected.SetActive(false);
    }

    public void OpenPrivacity()
    {
        Application.OpenURL(AppConfig.urlPrivacity);
    }

    /////////Update
    private void Update()
    {
        // Unity reports the Android back key as Escape, so the back key minimizes the app.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Utils.MinimizeApp();
        }

        if(previousIsGuest != FenbeTec.IdentityManager.Instance.IsGuest)
        {
            ////Update button accordibletly to
            SetSwitchButton(FenbeTec.IdentityManager.Instance.IsGuest);
            previousIsGuest = FenbeTec.IdentityManager.Instance.IsGuest; ////Save last state for next update call
        }
    }

    private void SetSwitchButton(bool IsGuest)
    {
        // Guests see the cross and can press the login button; authenticated players see neither.
        if(IsGuest) //show switch to changer
        {
            cross.enabled = true;
            loginButton.interactable = true;
        }
        else
        {
            cross.enabled = false;
            loginButton.interactable = false;
        }
    }

    #endregion

    public void ShowErrorPanelIcloud()
    {
        textLoginGuest.text = LanguageManager.GetString("login_guest");
        textError.text = LanguageManager.GetString("error-icloud");
        textRestart.text = LanguageManager.GetString("try-again");
        panelError.gameObject.SetActive(true);
        buttonGuest.SetActive(true);
    }

    /// <summary>
    /// Same as ShowErrorPanelIcloud except for the error message key.
    /// </summary>
    public void ShowErrorPanelGooglePlay()
    {
        textLoginGuest.text = LanguageManager.GetString("login_guest");
        textError.text = LanguageManager.GetString("error-googleplay");
        textRestart.text = LanguageManager.GetString("try-again");
        panelError.gameObject.SetActive(true);
        buttonGuest.SetActive(true);
    }

    public void HideErrorPanel()
    {
        panelError.gameObject.SetActive(false);
    }
}
