/*
 * Drives a star-rating popup: TryShowPanel counts calls in PlayerPrefs and shows the panel on
 * every third call until a rating is sent. SetRateValue lights stars and shows the send button,
 * and SendRate records the rating and opens the Android store for four stars or more.
 */
using UnityEngine;
using UnityEngine.UI;


public class PanelRateUs : MonoBehaviour {

    public Image[] stars;
    public Sprite starOff;
    public Sprite starOn;

    public GameObject buttonSend;

    public int userRateValue;


    // Use this for initialization
    void Start () 
	{
        userRateValue   = 0;
        ResetAllStars();

        buttonSend.SetActive(false);
    }


    void ResetAllStars()
    {
        foreach (Image star in stars)
        {
            star.sprite = starOff;
        }
    }


    /// <summary>
    /// Clearing first lets a lower pick dim stars lit earlier; a value of 3 lights stars 0 to 2.
    /// </summary>
    public void SetRateValue(int value)
    {
        ResetAllStars();

        userRateValue = value;

        for(int i = 0; i<userRateValue; i++)
        {
            stars[i].sprite = starOn;
        }

        buttonSend.SetActive(true);
    }


    // Call it and we save the rate and handle 
    public void SendRate()
    {
        // Any rating sets this key, so TryShowPanel returns early from then on.
        PlayerPrefs.SetInt("AppRated", 1);

        if(userRateValue >= 4)
        {
            SendRateToStore();
        }

        HidePanel();
    }


    public void SendRateToStore()
    {
        Application.OpenURL(AppConfig.urlStore_Android);

        MenuManager._main.HideRateMeButton();
    }



    public void TryShowPanel()
    {
        // Check if the user rated already
        if(PlayerPrefs.HasKey("AppRated"))
            return;


        int tries = PlayerPrefs.GetInt("AppRateTries", 0);
        
        // Counts 0, then 1, then 2; at 2 the panel shows and the counter resets.
        if(tries>= 2)
        {
            // Clears any earlier selection and hides the send button again.
            Start();
            
            gameObject.SetActive(true);

            PlayerPrefs.SetInt("AppRateTries", 0);
        }
        else
        {
            tries++;
            PlayerPrefs.SetInt("AppRateTries", tries);
        }
    }
    

    public void HidePanel()
    {
        this.gameObject.SetActive(false);
    }
}
