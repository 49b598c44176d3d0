/*
 * Shows the lobby user's name, currency, power-up counts and lives, and opens or closes lobby
 * panels. Initialize registers the instance as _main and fills the texts. Code elsewhere that
 * changes user data calls UpdateUserInfo or UpdateEnergyBar through _main to refresh them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's panels and the user's name, currency, power-ups and lives.
/// </summary>
public class MenuUIController : MonoBehaviour
{
    /// <summary>
    /// Null until Initialize runs, so callers such as GameAdsManager and PanelCollectReward check
    /// it before refreshing.
    /// </summary>
    public static MenuUIController _main;

    public Text textUserName;
    public Text textCurrency;
    public Text[] textPowerUps;
    public Text textLifes;

    public GameObject panel_StoryMode;
    public GameObject panel_CharacterSelection;
    public GameObject panel_UserName;
    public GameObject panel_NoEnergy;
    public GameObject panel_NoAuthenticated;

    public Text characterDetails_Name;
    public Text characterDetails_GamesPlayed;
    public Text characterDetails_GamesWin;
    public Text characterDetails_Level;

    public void Initialize()
    {
        _main = this;
        UpdateUserInfo();
        UpdateEnergyBar();
    }

    public void UpdateUserInfo()
    {
        textUserName.text = UserManager.user.name;
        textCurrency.text = Utils.GetIntFormated(UserManager.user.currency);
        // Each power-up text shows the same index of user.powerUps, so textPowerUps needs no more
        // entries than powerUps has (three for a new user).
        for (int i = 0; i < textPowerUps.Length; i++)
        {
            textPowerUps[i].text = UserManager.user.powerUps[i].ToString();
        }
    }

    public void UpdateEnergyBar()
    {
        // For example "3/5".
        textLifes.text = UserManager.user.lifes + "/" + AppConfig.numMaxLifes;
    }

    public void Open_PanelStoryMode()
    {
        panel_StoryMode.SetActive(true);
    }

    /// <summary>
    /// Shows or hides the panel and, through MenuManager._main, the character models together.
    /// </summary>
    public void Open_CharacterSelection(bool isActive)
    {
        panel_CharacterSelection.SetActive(isActive);
        if (isActive)
        {
            MenuManager._main.ShowCharacters();
        }
        else
        {
            MenuManager._main.HideCharacters();
        }
    }

    public void OpenPanelUserName()
    {
        panel_UserName.SetActive(true);
    }

    public void ClosePanelUserName()
    {
        panel_UserName.SetActive(false);
    }

    public void Open_PanelNoEnergy()
    {
        panel_NoEnergy.SetActive(true);
    }
}
