/*
 * Persistent data path with a trailing slash, ready for relative file names to be appended.
 */
using UnityEngine;

public static class LocalStorage
{
	public static string GetLocalPath()
	{
		return Application.persistentDataPath + "/";
	}
}
