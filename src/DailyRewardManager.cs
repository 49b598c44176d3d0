/*
 * Runs a reward timer whose due time is stored as text in UserManager.user.nextDailyReward.
 * Initialize must be called first: it sets up a due time if none exists, then polls CheckTime once
 * per second. CheckTime shows a countdown until the due time passes, then stops polling and
 * switches the UI to the ready state. TryToClaim acts only in that state: it shows the reward
 * panel, schedules the next reward six hours ahead and restarts polling.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class DailyRewardManager : MonoBehaviour
{
    public bool isReadyToCollect;
    public Image buttonBg;
    public GameObject[] panels;
    public Sprite[] buttonsBgs;
    public Text textTime;
    public PanelCollectReward panelCollectReward;

    public void Initialize()
    {
        panelCollectReward.gameObject.SetActive(false);
        // Without a stored time, the first reward is scheduled six hours from now, so a new player
        // must wait before the first claim.
        if (UserManager.user.nextDailyReward == String.Empty || UserManager.user.nextDailyReward == null)
        {   // Player never picked up a chest before
            GenerateNextRewardTime();
            isReadyToCollect = false;
        }

        // With a stored time, isReadyToCollect keeps its current value until the first CheckTime,
        // one second later, sets it.
        UpdateUI();
        InvokeRepeating("CheckTime", 1.0f, 1.0f);
    }

    public void ShowPanel()
    {
        gameObject.SetActive(true);
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Index 0 of panels and buttonsBgs is the ready state and index 1 the waiting state; the
    /// Animator, if present, runs only when ready.
    /// </summary>
    void UpdateUI()
    {
        Animator anim = gameObject.GetComponent<Animator>();
        if (isReadyToCollect)
        {
            if(anim != null)
                anim.enabled = true;
            buttonBg.sprite = buttonsBgs[0];
            panels[0].SetActive(true);
            panels[1].SetActive(false);
        }
        else
        {
            if (anim != null)
                anim.enabled = false;
            buttonBg.sprite = buttonsBgs[1];
            panels[1].SetActive(true);
            panels[0].SetActive(false);
        }
    }

    void CheckTime()
    {
        DateTime now = DateTime.Now;
        // Parses the text written by GenerateNextRewardTime's ToString.
        DateTime nextReward = DateTime.Parse(UserManager.user.nextDailyReward);

        TimeSpan t = nextReward - now;

        if (now >= nextReward)
        {
            // Polling stops once the reward is ready; TryToClaim restarts it.
            CancelInvoke("CheckTime");
            isReadyToCollect = true;
            UpdateUI();
        }
        else
        {
            isReadyToCollect = false;
            // The remaining span is shown as a clock time: 5h 3m 9s left shows 05:03:09.
            textTime.text = (new DateTime(t.Ticks).ToString("HH:mm:ss"));
        }
    }

    void GenerateNextRewardTime()
    {
        DateTime now = DateTime.Now;
        now = now.AddHours(6);
        // The due time is stored as text and saved right away.
        UserManager.user.nextDailyReward = now.ToString();
        Debug.Log("Next reward: " + now);

        UserManager.SaveUserLocalData();
    }

    public void TryToClaim()
    {       
        Debug.Log("Trying to claim: " + isReadyToCollect);
        if (isReadyToCollect)
        {
            panelCollectReward.InitializeWithReward();
            GenerateNextRewardTime();
            isReadyToCollect = false;
            UpdateUI();
            // A zero delay refreshes the countdown text immediately after the claim.
            InvokeRepeating("CheckTime", 0.0f, 1.0f);    
           
            // The rate-me button is shown only while the AppRated key is absent.
            if(!PlayerPrefs.HasKey("AppRated"))
            {
                MenuManager._main.ShowRateMeButton();
            }
        }
    }
}
