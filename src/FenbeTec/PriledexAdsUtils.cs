using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace FenbeTec {
    public static class PriledexAdsUtils {
        public static IEnumerator DownloadAdsInfo(string url, Action<bool, GameAdvertisementInfo> onDownloaded) {
            WWWForm downloadForm = new WWWForm();
            downloadForm.AddField("gameBundle", Application.bundleIdentifier);
            downloadForm.AddField("hash", GetMd5Hash(MD5.Create(), Application.bundleIdentifier + "PriledexSoft"));
            // The random query value makes each request URL differ, so a cached response is not
            // reused.
            WWW dl = new WWW(url + "?" + UnityEngine.Random.value, downloadForm);
            float timeOut = 0;
            while (!dl.isDone) {
                yield return null;
                // The limit counts scaled frame time from Time.deltaTime, not wall-clock time.
                timeOut += Time.deltaTime;
                if (timeOut >= 5) {
                    break;
                }
            }

            // A timeout with no error counts as a failed download.
            if (dl.isDone && dl.error == null) {
                Debug.Log(dl.text);
                var gameAd = JsonUtility.FromJson<GameAdvertisementInfo>(dl.text);
                onDownloaded.Invoke(true, gameAd);
            }
            else {
                onDownloaded.Invoke(false, null);
            }
            dl.Dispose();
        }
        public static string GetMd5Hash(MD5 md5Hash, string input) {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++) {
                // "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 becomes 32
                // characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
    }
}
