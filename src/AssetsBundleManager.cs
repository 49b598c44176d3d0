using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads a song's bundle and charts from the content server into local storage, which mirrors
/// the server's layout (song_&lt;id&gt;/songs, song_&lt;id&gt;/Easy.mid, ...).
/// </summary>
public class AssetsBundleManager : MonoBehaviour
{
    public static event Action OnStartDownloading;
    public static event Action OnFinishDownloading;

    // The bundle comes last: its file marks the song as downloaded (CheckIfExistsOnLocal).
    static readonly string[] trackFiles = { "Easy.mid", "Normal.mid", "Hard.mid", "songs" };

    public void Initialize()
    {
        // Nothing to prepare: downloads run through the static DownloadTrack.
    }

    public static bool CheckIfExistsOnLocal(string relativePath)
    {
        return File.Exists(LocalStorage.GetLocalPath() + relativePath);
    }

    public static IEnumerator DownloadTrack(int songId)
    {
        if (OnStartDownloading != null) OnStartDownloading();
        foreach (string file in trackFiles)
        {
            string path = "song_" + songId + "/" + file;
            WWW www = new WWW(AppConfig.contentUrl + path);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Downloading " + path + ": " + www.error);
                break;
            }
            string localPath = LocalStorage.GetLocalPath() + path;
            Directory.CreateDirectory(Path.GetDirectoryName(localPath));
            File.WriteAllBytes(localPath, www.bytes);
        }
        if (OnFinishDownloading != null) OnFinishDownloading();
    }

    public static void DeleteAllLocalContent()
    {
        foreach (string dir in Directory.GetDirectories(LocalStorage.GetLocalPath(), "song_*"))
        {
            Directory.Delete(dir, true);
        }
    }
}
