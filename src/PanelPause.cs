/*
 * Pauses time and music while the panel is shown, only in Arcade mode; other modes keep playing
 * underneath.
 */
using UnityEngine;

public class PanelPause : MonoBehaviour
{
	private void OnEnable()
	{
		if (GameManager.gameMode == GameManager.GameModes.Arcade)
		{
			Time.timeScale = 0f;
			BaseRhythmGame.musicSource.Pause();
		}
	}

	public void ResumeGame()
	{
		if (GameManager.gameMode == GameManager.GameModes.Arcade)
		{
			Time.timeScale = 1f;
			BaseRhythmGame.musicSource.Play();
		}
		base.gameObject.SetActive(false);
	}

	public void ExitGame()
	{
		GameManager.instanceRef.GoToLobby();
	}
}
