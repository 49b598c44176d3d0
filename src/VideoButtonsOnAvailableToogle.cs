/*
 * Keeps the given buttons interactable only while a rewarded video ad is available, re-checking
 * every 3 seconds from when the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoButtonsOnAvailableToogle : MonoBehaviour {

	public Button[] buttons;
	int secondsToReInvoke = 3;

	void OnEnable()
	{
		// Cancelling first stops re-enabling from starting a second polling chain.
		CancelInvoke ("CheckForVideoAvailabilty");
		CheckForVideoAvailabilty ();
	}

	void CheckForVideoAvailabilty()
	{
		if (Singleton<FenbeTec.AdsManager>.Instance.IsRewardedVideoAdAvailable ())
		{
			foreach (var item in buttons) {
				item.interactable = true;
			}
		}
		else
		{
			foreach (var item in buttons) {
				item.interactable = false;
			}
		}

		Invoke ("CheckForVideoAvailabilty", secondsToReInvoke);
	}
}
