using System.Globalization;
using UnityEngine;

public static class Utils
{
	// 12345 -> "12,345"
	public static string GetIntFormated(int value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	// Sends the app to the background on Android; elsewhere it does nothing.
	public static void MinimizeApp()
	{
#if UNITY_ANDROID && !UNITY_EDITOR
		new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call<bool>("moveTaskToBack", true);
#endif
	}
}
