using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's song choice. currentSong is 1-based: song N is SongsManager.songs[N - 1].
/// </summary>
public class Menu_MusicSelection : MonoBehaviour
{
    public static int currentSong = 1;
    public static AssetBundleCreateRequest bundleRequest;

    public Text textSongName;
    public GameObject iconDownloaded;

    public static bool CheckIfWeHaveCurrentSongDownloaded()
    {
        return AssetsBundleManager.CheckIfExistsOnLocal("song_" + currentSong + "/songs");
    }

    // Null while the list lacks the current song (e.g. songs.json could not be had).
    public static SongsManager.Song CurrentSong()
    {
        return currentSong >= 1 && currentSong <= SongsManager.songs.Count ? SongsManager.songs[currentSong - 1] : null;
    }

    public void SelectRandomSong()
    {
        if (SongsManager.songs.Count > 0)
        {
            currentSong = Random.Range(1, SongsManager.songs.Count + 1);
        }
        // The match settings sent to the rival read musicBpm right after this.
        PreLoadSong();
    }

    public void PreLoadSong()
    {
        SongsManager.Song song = CurrentSong();
        if (song != null)
        {
            SongsManager.selectedSong = song;
            BaseRhythmGame.musicBpm = song.bpm;
        }
        ReloadSong();
    }

    public void ReloadSong()
    {
        SongsManager.Song song = CurrentSong();
        textSongName.text = song != null ? song.name : string.Empty;
        iconDownloaded.SetActive(CheckIfWeHaveCurrentSongDownloaded());
    }

    /// <summary>Downloads the current song when download is set and the song is not on disk.</summary>
    public void TryDownloadSong(bool download)
    {
        if (download)
        {
            LobbyController.CheckIfSondExistOrDownload();
        }
    }
}
