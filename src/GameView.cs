using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Game scene's view: trail colours, the score and the end screen.
/// </summary>
public class GameView : MonoBehaviour
{
    [Serializable]
    public class Trail
    {
        public GameObject trailGO;
        public GameObject targetPoint;
    }

    // One per note key (fist, jump).
    public Color[] noteKeyColors;
    public Color colorTrailHolded;
    public Color colorTrailCanceled;

    public Text textScore;
    public GameObject panelEndScreen;
    public PanelPlayerStats playerStatsMine;
    public Text textCurrencyEarned;
    public int background;

    void Start()
    {
        // An online match shows the background its master chose.
        background = EnvironmentManager.forceToLoadBackground ? EnvironmentManager.randomBackground : EnvironmentManager.GenerateBackgrondForMultiplayer();
    }

    public void UpdatePlayersLife()
    {
        textScore.text = Utils.GetIntFormated(GameManager.player_Mine.score);
    }

    public void Open_EndScreen()
    {
        panelEndScreen.SetActive(true);
        playerStatsMine.Initialize(GameManager.player_Mine);
        textCurrencyEarned.text = Utils.GetIntFormated(GameManager.currencyEarned);
        if (TutorialManager.tutorialIsActive)
        {
            UserManager.user.tutorialWasPlayed = 1;
            UserManager.SaveUserLocalData();
        }
    }
}
