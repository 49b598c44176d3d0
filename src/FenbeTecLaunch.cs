using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Launch scene component that immediately loads the "Login" scene.
/// </summary>
public class FenbeTecLaunch : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		SceneManager.LoadScene ("Login");
	}
}
