/*
 * Moves the player to an authenticated identity in two phases: a local save of user data, then,
 * from the save-success callback, a switch through IdentityManager. A completed switch installs
 * the returned saved game and reloads purchases, songs and menus. Each phase subscribes its
 * handlers and removes them when a result arrives. A failure in either phase logs, reports an
 * analytics event and shows the error panel for the current platform.
 */
using UnityEngine;
using System.Collections;
using FenbeTec;
using System.IO;

public class SwitchToAuthenticatedManager : MonoBehaviour
{
    public void SwitchToAuthenticated()
    {
        // Removing before adding keeps repeated calls from stacking duplicate handlers.
        IdentityManager.Instance.OnGameSaveSuccess -= OnSaveSuccesfull;
        IdentityManager.Instance.OnGameSaveFail -= OnSaveFailed;
        IdentityManager.Instance.OnGameSaveSuccess += OnSaveSuccesfull;
        IdentityManager.Instance.OnGameSaveFail += OnSaveFailed;

        UserManager.SaveUserLocalData();
    }

    public void OnSaveSuccesfull()
    {
        IdentityManager.Instance.OnGameSaveSuccess -= OnSaveSuccesfull;
        IdentityManager.Instance.OnGameSaveFail -= OnSaveFailed;

        IdentityManager.Instance.OnSwitchFail += OnSwitchFailed;
        IdentityManager.Instance.OnSwitchComplete += OnSwitchCompleted;

        PlayerDataWorthCalculator worthCalculator = new PlayerDataWorthCalculator(UserManager.user);

        // Gives the identity layer a delegate computing the worth of the current local user data.
        IdentityManager.Instance.calculateGameValue = worthCalculator.CalculateWorth;
        IdentityManager.Instance.SwitchToAuthenticated(typeof(UserManager.User));
    }

    public void OnSaveFailed()
    {
        IdentityManager.Instance.OnGameSaveSuccess -= OnSaveSuccesfull;
        IdentityManager.Instance.OnGameSaveFail -= OnSaveFailed;

        Debug.Log("OnSwitchFailed");
        AnalyticsManager.ReportEvent("OnSwitchFailed");

        if (Application.platform == RuntimePlatform.IPhonePlayer)
            MenuManager._main.ShowErrorPanelIcloud();
        else
            MenuManager._main.ShowErrorPanelGooglePlay();
    }

    public void OnSwitchCompleted(object savedGame)
    {
        IdentityManager.Instance.OnSwitchFail -= OnSwitchFailed;
        IdentityManager.Instance.OnSwitchComplete -= OnSwitchCompleted;

        // The cast expects the saved game to be a UserManager.User, the type passed to
        // SwitchToAuthenticated.
        UserManager.SetUserFromSavedGame((UserManager.User)savedGame);

        // Stops any earlier load coroutine so only one LoadGame runs at a time.
        StopAllCoroutines();
        StartCoroutine(LoadGame());
    }

    public void OnSwitchFailed()
    {
        IdentityManager.Instance.OnSwitchFail -= OnSwitchFailed;
        IdentityManager.Instance.OnSwitchComplete -= OnSwitchCompleted;

        Debug.Log("OnSwitchFailed");
        AnalyticsManager.ReportEvent("OnSwitchFailed");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            MenuManager._main.ShowErrorPanelIcloud();
        else
            MenuManager._main.ShowErrorPanelGooglePlay();
    }

    IEnumerator LoadGame()
    {
        yield return new WaitForEndOfFrame();
        IAPManager.Initialize();
        // Waits for the songs list request to finish before checking for the local file.
        yield return SongsManager.GetSongsList();
        yield return new WaitForEndOfFrame();

        // Songs are decoded only if songs.json exists in the local storage path.
        if (File.Exists(LocalStorage.GetLocalPath() + "songs.json"))
        {
            SongsManager.DecodeSongs();
        }

        // The flag is stored only when the identity is no longer a guest.
        if (!IdentityManager.Instance.IsGuest)
        {
            PlayerPrefs.SetInt("PreviouslyAuthenticated", 1);
        }

        MenuManager._main.HideSwitchLoadingUserIdentity();
        MenuManager._main.ShowConnectedSuccesfull();
        MenuManager._main.InitializeAllControllers();
        MenuManager._main.LoadLastCharacter();
        Debug.Log("Game loaded");
    }
}
