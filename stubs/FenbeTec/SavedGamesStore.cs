// Stands in for the platform's saved games (Google Play Games saved games / iCloud): one saved game as JSON in a file.
using System;
using System.IO;
using UnityEngine;

namespace FenbeTec
{
    public static class SavedGamesStore
    {
        public static bool failWrite;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "cloud_savedgame.json"); } }

        public static bool Write(string json)
        {
            if (failWrite)
                return false;
            try
            {
                File.WriteAllText(FilePath, json);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string Read()
        {
            return File.Exists(FilePath) ? File.ReadAllText(FilePath) : null;
        }
    }
}
