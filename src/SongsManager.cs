/*
 * Keeps the song list from the content server's songs.json. GetSongsList downloads it into local
 * storage, and DecodeSongs then reads that file into songs, whose index is the song id minus one.
 * LoginManager runs them in that order and decodes only when the file exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The song list of the content server: songs.json is downloaded into local storage, then decoded.
/// </summary>
public static class SongsManager
{
    [Serializable]
    public class Song
    {
        public string name;
        public float bpm;
    }

    /// <summary>songs.json: {"songs":[{"name":...,"bpm":...}]}</summary>
    [Serializable]
    public class SongList
    {
        public List<Song> songs;
    }

    // Index = song id - 1.
    public static List<Song> songs = new List<Song>();
    public static Song selectedSong;

    public static IEnumerator GetSongsList()
    {
        WWW www = new WWW(AppConfig.contentUrl + "songs.json");
        yield return www;
        // On error nothing is written, so a songs.json from an earlier run stays for DecodeSongs.
        if (string.IsNullOrEmpty(www.error))
        {
            File.WriteAllBytes(LocalStorage.GetLocalPath() + "songs.json", www.bytes);
        }
        else
        {
            Debug.Log("Getting songs list: " + www.error);
        }
    }

    public static void DecodeSongs()
    {
        SongList list = JsonUtility.FromJson<SongList>(File.ReadAllText(LocalStorage.GetLocalPath() + "songs.json"));
        // A missing songs array gives an empty list, so songs.Count stays usable.
        songs = list.songs ?? new List<Song>();
    }
}
