/*
 * Shows story-mode progress out of 30, gives each zone button (five levels per zone) a completed,
 * current or locked sprite, and keeps one zone panel open at a time, starting with zone 1.
 */
using UnityEngine; using System.Collections; 
using UnityEngine.UI;

public class PanelStorymode : MonoBehaviour 
{

    public Text textCurrentProgress;
    public Sprite[] spritesButtons;
    public Image[] zonesButtons;
	public GameObject[] zonePanels;
	public int currentZone = 0;

    void Start()
    {  
		textCurrentProgress.text = UserManager.user.storyModeProgress+"/30";
		for(int i = 0;i < zonesButtons.Length;i++)
		{
			// Zone i covers progress 5i to 5i+5. For example, progress 7 makes zone 0 completed (7
			// >= 5), zone 1 current (5 <= 7 < 10), and zone 2 onward locked.
			if(UserManager.user.storyModeProgress >= (i * 5) + 5)
			{
				zonesButtons[i].sprite = spritesButtons[1];//completed
			}
			else if(UserManager.user.storyModeProgress >= (i * 5) && UserManager.user.storyModeProgress <= (i * 5) + 5)
			{
				zonesButtons[i].sprite = spritesButtons[0];//current
			}
			else
			{
				zonesButtons[i].sprite = spritesButtons[2];//locked
			}
		}
		OpenZone(1);
    }

    private void CloseZones()
	{
		for(int i = 0; i < zonePanels.Length;i++)
		{
			zonePanels[i].SetActive(false);
		}
    }

	public void OpenZone(int zoneToOpen)
	{
		AudioManager.PlaySound("button1");
		CloseZones();
		// zoneToOpen is 1-based while the panel and button arrays are 0-based, so zone 1 maps to
		// index 0.
		zonePanels[zoneToOpen -1].SetActive(true);
		currentZone = zoneToOpen;

		//disable animation for others...
		Animator animatorTryed;
		for(int i = 0; i < zonesButtons.Length;i++)
		{
			animatorTryed = zonesButtons[i].gameObject.GetComponent<Animator>();
			if(animatorTryed!=null)
			{
				animatorTryed.enabled=false;
			}
		}
		zonesButtons[currentZone - 1].gameObject.GetComponent<Animator>().enabled = true;
	}
}
