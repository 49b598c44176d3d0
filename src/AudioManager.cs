/*
 * Plays clips from Resources/Sounds through one shared AudioSource, made on the first call and
 * kept across scene loads; missing clips are skipped.
 */
using UnityEngine;

public static class AudioManager
{
	private static AudioSource source;

	public static void PlaySound(string name)
	{
		if (source == null)
		{
			GameObject go = new GameObject("AudioManager");
			Object.DontDestroyOnLoad(go);
			source = go.AddComponent<AudioSource>();
		}
		AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
		if (clip != null)
			source.PlayOneShot(clip);
	}
}
