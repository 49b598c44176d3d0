using UnityEngine;

public static class AppConfig
{
	public static int numMaxLifes = 5;
	public static int characterPrice = 2000;
	// Octaves of NAudio's note names: "D5" is MIDI note 62.
	public static int noteOctaveNormal = 5;
	public static int noteOctaveHold = 6;
	public static string urlStore_Android { get { return "market://details?id=" + Application.bundleIdentifier; } }
	public static string urlPrivacity = "https://example.com/privacy";
	// Base URL of the song content server, ending in '/'.
	public static string contentUrl = "http://localhost:8080/";
}
