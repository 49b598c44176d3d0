/*
 * Coroutine that loads a song's audio clip from a local asset bundle and hands it to rhythmGame.
 * It then loads the MIDI chart for the current difficulty and passes it to midiParser.Initialize.
 * If either load fails, it calls GameManager.RestartGameFromError.
 */
using System;
using System.Collections;
using System.IO;
using NAudio.Midi;
using UnityEngine;

public class MusicMidiLoader
{
	public static AssetBundleCreateRequest bundleRequest;

	public static IEnumerator LoadMusicAndMidi(int selectedSong)
	{
		Resources.UnloadUnusedAssets();
		if (bundleRequest != null && bundleRequest.assetBundle != null)
		{
			// Unload(true) also frees assets taken from the previous song's bundle before a new
			// one is opened.
			bundleRequest.assetBundle.Unload(true);
			bundleRequest = null;
		}
		string bundleUrl = Path.Combine(LocalStorage.GetLocalPath(), "song_" + selectedSong + "/songs");
		bundleRequest = AssetBundle.LoadFromFileAsync(bundleUrl);
		yield return bundleRequest;
		if (bundleRequest == null || bundleRequest.assetBundle == null)
		{
			Debug.Log("Loading Bundle from local: Null!");
			GameManager.RestartGameFromError();
		}
		else
		{
			// The asset name is the song number plus the lower-cased difficulty, while the MIDI
			// path below keeps the difficulty's own case.
			string wavFile = selectedSong + "_" + GameManager.gameDifficulty.ToString().ToLower();
			Debug.Log("Bundle loaded, loading WAV: " + wavFile);
			AudioClip clip = bundleRequest.assetBundle.LoadAsset(wavFile) as AudioClip;
			yield return clip;
			Debug.Log("Music loaded from local :D");
			GameManager.instanceRef.musicLoaded = true;
			GameManager.instanceRef.rhythmGame.SetAudioClip(clip);
			clip = null;
		}
		if (bundleRequest != null && bundleRequest.assetBundle != null)
		{
			// Unload(false) releases the bundle but keeps the already loaded clip alive.
			bundleRequest.assetBundle.Unload(false);
		}
		GC.Collect();
		Resources.UnloadUnusedAssets();
		string midiFile = Path.Combine(LocalStorage.GetLocalPath(), "song_" + selectedSong + "/" + GameManager.gameDifficulty + ".mid");
		Debug.Log("Start downloading MIDI: " + midiFile);
		// The MIDI file is read synchronously by the constructor; a file it cannot read leaves no
		// chart. The WWW is used only for its error text.
		try
		{
			GameManager.instanceRef.midiParser.midi = new MidiFile(midiFile);
		}
		catch (Exception)
		{
			GameManager.instanceRef.midiParser.midi = null;
		}
		WWW www = new WWW(midiFile);
		// Yielding a plain object waits one frame before the result is checked.
		yield return GameManager.instanceRef.midiParser.midi;
		if (GameManager.instanceRef.midiParser.midi == null)
		{
			Debug.Log("Getting midi: " + www.error);
			GameManager.RestartGameFromError();
		}
		else
		{
			Debug.Log("Getting midi OK: " + midiFile);
			GameManager.instanceRef.midiParser.Initialize();
		}
		www.Dispose();
	}
}
