using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The Login scene script: loads the user data, then the Lobby.
public class LoginManager : MonoBehaviour
{
	void Start()
	{
		StartCoroutine(LoadGame());
	}

	IEnumerator LoadGame()
	{
		UserManager.LoadUser();
		IAPManager.Initialize();
		yield return SongsManager.GetSongsList();
		// Songs are decoded only when the list file exists on disk.
		if (File.Exists(LocalStorage.GetLocalPath() + "songs.json"))
		{
			SongsManager.DecodeSongs();
		}
		SceneManager.LoadScene("Lobby");
	}
}
